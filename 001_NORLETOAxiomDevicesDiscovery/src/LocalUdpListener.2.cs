namespace NORLETO.Axiom.Devices.Discovery
{
    using System;
    using System.Configuration;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Windows.Forms;
    public delegate void DeviceDetectedDelegate(IPDevice ipDevice);
    /// <summary>
    /// Listens on one local address and port for discovery replies and sends queries from the same
    /// socket, so replies come back to the listener.
    /// </summary>
    public class LocalUdpListener
	{
		private UdpClient mUdpListener;
		private bool mbAbort;
        IPEndPoint groupEP;
        int miPort;

		public event DeviceDetectedDelegate OnDeviceDetected;

        public string LocalIP { get; set; }

        public void Start()
        {
            // A second Start while a socket is open does nothing, so only one listening thread
            // runs per instance.
            if (mUdpListener == null)
            {
                this.groupEP = new IPEndPoint(IPAddress.Parse(LocalIP), miPort);
                this.mUdpListener = new UdpClient(this.groupEP);
                
                mUdpListener.EnableBroadcast = true;

                var t = new Thread(new ThreadStart(this.Listen));
                t.IsBackground = true;
                t.Start();
            }
        }
         public LocalUdpListener(string ip, int port)
         {
             this.LocalIP = ip;
             this.miPort = port;
         }

		public void Stop()
		{
			try
			{
				// Stop only sets a flag; the loop sees it on its next pass and the finally block
				// closes the socket.
				this.mbAbort = true;
			}
			catch
			{
			}
		}

		private void Listen()
		{
			byte[] message = null;

			// Resetting here means a Stop issued before the thread starts is ignored.
			this.mbAbort = false;
            int available;
            DateTime dt = DateTime.Now;
            // The loop ends on its own once this many milliseconds pass, even without Stop; the
            // socket is then closed and the next Send reopens it.
            var timeout = GetBroadcatTimeout();
			try
			{
                while (!this.mbAbort)
                {
                    if((DateTime.Now-dt).TotalMilliseconds > timeout)
                        break;
                    
                    // Called from a background thread; it pumps whichever message queue that
                    // thread has.
                    Application.DoEvents();
                    available = this.mUdpListener.Available;
                    if (available > 0)
                    {
                        try
                        {
                            message = mUdpListener.Receive(ref groupEP);
                        }
                        catch { }
                        // Receive errors are ignored, and message keeps the previous datagram, so
                        // a failed receive can report the last device again.
                        if (message != null && message.Length == 512 && OnDeviceDetected != null)
                        {
                            // groupEP is overwritten by Receive with the sender's address, so each
                            // device carries the endpoint it replied from.
                            var device = new IPDevice(this.groupEP, message, this.LocalIP);
                            OnDeviceDetected(device);
                            Application.DoEvents();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
			finally
			{
                this.mUdpListener.Close();
                this.mUdpListener = null;
			}
		}

         public void Send(string ip, byte[] bytesToSend)
         {
             IPEndPoint broadCastEP = null;
             try
             {
                 // Null or empty ip sends to the limited broadcast address; replies are expected
                 // on the same port the listener uses.
                 broadCastEP = new IPEndPoint(string.IsNullOrEmpty(ip) ? IPAddress.Broadcast : IPAddress.Parse(ip), this.miPort);
                 if (this.mUdpListener == null)
                 {
                     this.Start();
                 }
                 this.mUdpListener.Send(bytesToSend, bytesToSend.Length, broadCastEP);
             }
             catch 
             {
                 if (System.Diagnostics.Debugger.IsAttached)
                     System.Diagnostics.Debugger.Break();
                 throw;
             }
         }

        /// <summary>
        /// Reads "broadcasttimeout" from app settings; a missing or non-numeric value gives 3000
        /// ms.
        /// </summary>
        public static int GetBroadcatTimeout() 
        {
            try
            {
                return int.Parse(ConfigurationManager.AppSettings["broadcasttimeout"]);
            }
            catch 
            { 
            }
            return 3000;
        }
	}
}
