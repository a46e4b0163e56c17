/*
 * Binds one UDP socket to the given local address and port, sends discovery probes from it and
 * collects the replies. Send starts the listener on demand, then broadcasts or unicasts the probe;
 * Start opens the socket and runs Listen on a background thread. Listen polls the socket until the
 * configured timeout or Stop, turns each 512-byte datagram into an IPDevice and raises
 * OnDeviceDetected. When it ends, it closes and clears the socket so a later Start opens a new
 * one.
 */
namespace NORLETO.Axiom.Devices.Discovery
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;

    public delegate void DeviceDetectedDelegate(IPDevice ipDevice);

    public class LocalUdpListener
    {
        #region Fields

        private UdpClient mUdpListener;

        private bool mbAbort;

        private IPEndPoint groupEP;

        private int miPort;

        private readonly object mLock = new object();

        #endregion

        #region Events

        public event DeviceDetectedDelegate OnDeviceDetected;

        #endregion

        #region Public Properties

        public string LocalIP { get; set; }

        #endregion

        #region Public Methods and Operators

        public void Start()
        {
            // Start does nothing while a socket exists. Listen sets mUdpListener back to null when
            // it ends, which is what lets the next scan start.
            if (this.mUdpListener == null)
            {
                this.groupEP = new IPEndPoint(IPAddress.Parse(this.LocalIP), miPort);
                this.mUdpListener = new UdpClient(groupEP);
                this.mUdpListener.EnableBroadcast = true;

                // Clears any abort flag left from a previous scan, before the thread runs, so a
                // Stop that follows at once is kept.
                this.mbAbort = false;

                // A background thread does not keep the process alive when the application exits.
                var listenThread = new Thread(this.Listen);
                listenThread.IsBackground = true;
                listenThread.Start();
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalUdpListener"/> class.
        /// </summary>
        /// <param name="ip">
        /// The local ip.
        /// </param>
        /// <param name="port">
        /// The port.
        /// </param>
        public LocalUdpListener(string ip, int port)
        {
            this.LocalIP = ip;
            this.miPort = port;
        }


        #region Public Methods and Operators

        public void Stop()
        {
            try
            {
                // Only raises the flag. The loop in Listen sees it on its next pass, and its
                // finally block closes the socket.
                this.mbAbort = true;
            }
            catch
            {
            }
        }

        #endregion

        #region Methods

        private void Listen()
        {

            byte[] arr = null;

            int bytesLengthAvailable;
            var startTime = DateTime.Now;

            // The timeout counts from the start of listening, not from the last reply, so replies
            // arriving after it are not read. It is 3000 ms unless configured.
            var timeout = GetBroadcastTimeout();
            try
            {
                while (!this.mbAbort)
                {
                    if ((DateTime.Now - startTime).TotalMilliseconds > timeout)
                    {
                        break;
                    }

                    // Pumps Windows messages on this thread while polling. The loop checks
                    // Available before calling Receive, so it does not wait on an empty socket.
                    Application.DoEvents();
                    bytesLengthAvailable = this.mUdpListener.Available;
                    if (bytesLengthAvailable > 0)
                    {
                        try
                        {
                            // Receive also overwrites groupEP with the sender's address, which the
                            // new IPDevice records as its EndPoint.
                            arr = this.mUdpListener.Receive(ref groupEP);

                        }
                        catch (Exception ex1)
                        {
                            arr = null;
                            Console.WriteLine("{0}.{1}:{2}", this.GetType().FullName, MethodBase.GetCurrentMethod().Name, ex1.Message);
                        }

                        // Only 512-byte datagrams become devices here, and nothing is built when
                        // no handler is subscribed. The handler runs on this listener thread.
                        if (arr != null && arr.Length == 512 && this.OnDeviceDetected != null)
                        {
                            var device = new IPDevice(groupEP, arr, this.LocalIP);

                            this.OnDeviceDetected(device);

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
                // Closing and nulling here, whatever ended the loop, lets Start bind the port
                // again. The lock keeps it from happening in the middle of a Send.
                lock (this.mLock)
                {
                    this.mUdpListener.Close();
                    this.mUdpListener = null;
                }
            }
        }

        public void Send(string ip, byte[] bytesToSend)
        {
            var portsToScan = new List<IPEndPoint>();
            IPEndPoint endPoint = null;

            // Held to the end, so Listen cannot close the socket between the sends.
            Monitor.Enter(this.mLock);
            try
            {
                endPoint = new IPEndPoint(string.IsNullOrEmpty(ip) ? IPAddress.Broadcast : IPAddress.Parse(ip), this.miPort);

                // The probe goes out from the listening socket, so starting it first means replies
                // to this send reach Listen.
                if (this.mUdpListener == null)
                {
                    this.Start();
                }

                this.mUdpListener.Send(bytesToSend, bytesToSend.Length, endPoint);

                // For a four-part dotted address, the same bytes are resent to the next three
                // ports, with the configured delay (100 ms by default) before each. With port
                // 5000, the sends go to 5000, 5001, 5002 and 5003.
                if (!String.IsNullOrEmpty(ip) && ip.Split(new[] { '.' }).Length == 4)
                {
                    Console.WriteLine("2015.07.02 - port forwarding in the network switch");

                    for (var i = 1; i < 4; i++)
                    {
                        var portForwardingTimeout = GetPortForwardingTimeout();
                        Console.WriteLine("2015.07.04 - portForwardingTimeout from app.config file: {0}", portForwardingTimeout);
                        Thread.Sleep(portForwardingTimeout);
                        endPoint = new IPEndPoint(string.IsNullOrEmpty(ip) ? IPAddress.Broadcast : IPAddress.Parse(ip), this.miPort + i);
                        this.mUdpListener.Send(bytesToSend, bytesToSend.Length, endPoint);
                       
                    }
                }
            }
            catch
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }

                throw;
            }
            finally
            {
                Monitor.Exit(this.mLock);
            }
        }

        #endregion


        /// <summary>
        /// A missing key or a non-numeric value makes int.Parse throw; either way the fallback of
        /// 3000 ms is used.
        /// </summary>
        public static int GetBroadcastTimeout()
        {
            int startTimeout;
            try
            {
                startTimeout = int.Parse(ConfigurationManager.AppSettings["broadcasttimeout"]);
            }
            catch
            {
                startTimeout = 3000;
            }

            return startTimeout;
        }

        /// <summary>
        /// Same fallback rule with a default of 100 ms. Send reads it again before each of the
        /// three resends.
        /// </summary>
        public static int GetPortForwardingTimeout()
        {
            int portForwardingTimeout;
            try
            {
                portForwardingTimeout = int.Parse(ConfigurationManager.AppSettings["portForwardingTimeout"]);
            }
            catch
            {
                portForwardingTimeout = 100;
            }

            return portForwardingTimeout;
        }
    }
}
