/*
 * Holds one discovered network device. A 512-byte discovery reply is matched on its 20-byte ASCII
 * header to one of four protocol classes, which then read each setting into the properties. The
 * same DeviceType later picks the protocol that turns the properties back into a command buffer
 * through GenerateCommandData. Static helpers build the 19-byte broadcast probes whose text
 * matches those headers, and convert between IP strings, big-endian byte arrays and integers. Copy
 * and ToArray give a shallow copy of a device and a display row for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace NORLETO.Axiom.Devices.Discovery
{
    using Protocols;
    public class IPDevice
    {
        public IPDevice()
        {
        }
        /// <summary>
        /// EndPoint and SourceIp are set before parsing, so they are kept even when the buffer
        /// fails to parse; Parse catches its own errors, so parsing never makes construction throw.
        /// </summary>
        public IPDevice(IPEndPoint groupEP, byte[] arr, string sourceIp)
        {
            this.EndPoint = groupEP;
            this.SourceIp = sourceIp;
            this.Parse(arr);
        }

        #region protperty

        public byte[] ResponseBuffer { get; set; }
        public eDeviceType DeviceType { get; set; }
        public byte[] ResponseCode { get; set; }
        public string DeviceName { get; set; }
        public string Location { get; set; }
        public string ModelName { get; set; }
        public string IP { get; set; }
        public string ManagementIP { get; set; }
        public string SubnetMask { get; set; }
        public string GateWay { get; set; }
        public string MacAddress { get; set; }
        public byte[] MacBytes { get; set; }
        public object Command { get; set; }
        string _pw;
        public string Password { get { return _pw; } set { _pw = value; } }
        public string NewPassword { get; set; }
        public int Baudrate { get; set; }
        public int LifPortNumber { get; set; }
        /// <summary>
        /// Starts as four zero bytes, so a device made with the parameterless constructor has
        /// application bytes before any parse or assignment.
        /// </summary>
        byte[] _applicationBytes = new byte[4];
        public byte[] ApplicationBytes 
        { 
            get { return _applicationBytes; } 
            set { _applicationBytes = value; }
        }
        public int HostPort { get; set; }
        public bool ResetCommand { get; set; }
        public IPEndPoint EndPoint { get; set; }
        public byte EncryptionKey { get; set; }
        public string SourceIp { get; set; }
        public string NewIP { get; set; }
        public bool SecureMode { get; set; }
        public List<string>[] ApplicationsList { get; set; }
        #endregion

        #region methods
		/// <summary>
		/// Shallow copy: the arrays, the application list and the end point are shared with the
		/// source, so changing an element in one device shows in the other. Properties not listed,
		/// such as ModelName, ResponseCode, ManagementIP, Command, NewPassword and NewIP, stay at
		/// their defaults.
		/// </summary>
		public static IPDevice Copy(IPDevice device) 
		{
            return new IPDevice()
            {
                ResponseBuffer = device.ResponseBuffer,
                DeviceType = device.DeviceType,
                IP = device.IP,
                DeviceName = device.DeviceName,
                Location = device.Location,
                SubnetMask = device.SubnetMask,
                GateWay = device.GateWay,
                MacAddress = device.MacAddress,
                Baudrate = device.Baudrate,
                LifPortNumber = device.LifPortNumber,
                ApplicationBytes = device.ApplicationBytes,
                ApplicationsList = device.ApplicationsList,
                Password = device.Password,
                MacBytes = device.MacBytes,
                HostPort = device.HostPort,
                SecureMode=device.SecureMode,
                EndPoint=device.EndPoint,
                SourceIp=device.SourceIp
            };
		}
		/// <summary>
		/// Builds a row of eight values: the caller's index, then name, location, model, IP,
		/// subnet, gateway and MAC, in that order; anything reading the row by position depends on
		/// this sequence.
		/// </summary>
		public object[] ToArray(int index) 
		{
            return new object[] 
            {
				index,
				this.DeviceName, 
				this.Location,
                this.ModelName,
				this.IP, 
				this.SubnetMask,
				this.GateWay,
                this.MacAddress,
            };
		}

        /// <summary>
        /// Always keeps the raw buffer, but reads fields only from replies of exactly 512 bytes;
        /// for any other length every parsed property stays at its default.
        /// </summary>
        void Parse(byte[] arr)
        {
            this.ResponseBuffer = arr;
            int offset = 0;
            int length = 20;
            string descriptor;
            IProtocol p = null;
            try
            {
                if (arr.Length == 512)
                {
                    // The header is the first 20 ASCII bytes, matched with StartsWith. The
                    // 15-character Chiyu marker and the 19-character NORLETO markers therefore
                    // match whatever bytes follow them.
                    descriptor = System.Text.Encoding.ASCII.GetString(arr, offset, length);
                    if (descriptor.StartsWith("CHIYU TECH INC."))
                    {
                        DeviceType = eDeviceType.Chiyu;
                        p = new Chiyu_Protocol();
                    }
                    else if (descriptor.StartsWith("NORLETO ACCESS....."))
                    {
                        DeviceType = eDeviceType.Norleto;
                        p = new NORLETO_Protocol();
                    }
                    else if (descriptor.StartsWith("NORLETO ACCESS2...."))
                    {
                        DeviceType = eDeviceType.Norleto2;
                        p = new NORLETO2_Protocol();
                    }
                    else if (descriptor.StartsWith("NORLETO ACCESS3...."))
                    {
                        DeviceType = eDeviceType.Norleto3;
                        p = new NORLETO3_Ver2_Protocol();
                    }
                    // Fields are read in sequence, so a failure in any getter stops the rest and
                    // leaves the later properties unset.
                    ResponseCode = p.GetResponseCode(arr,4);
                    DeviceName = p.GetDeviceName(arr);
                    Location = p.GetLocation(arr);
                    ModelName = p.GetModelName(arr);
                    IP = p.GetIpAddress(arr);
                    if (IP.StartsWith("203.0.113.130")) 
                    {
                        Console.Write("");
                     
                    }
                    SubnetMask = p.GetSubnetMask(arr);
                    GateWay = p.GetGateway(arr);
                    MacBytes = p.GetMacBytes(arr);
                    MacAddress = p.GetMacAddress(arr);
                    ManagementIP = p.GetManagementIP(arr);
                    Password = p.GetPassword(arr);
                    HostPort = p.GetHostPort(arr);
                    Baudrate = p.GetLifBaudrate(arr);
                    LifPortNumber = p.GetLifPort(arr);
                    ApplicationBytes = p.GetApplicationBytes(arr);
                    // The protocol returns a list of lists; the outer list becomes an array and
                    // each inner list is kept as is.
                    ApplicationsList = p.GetRs485Apps(arr).ToArray();
                    SecureMode = p.GetSecureMode(arr);
                }
            }
            catch 
            {
                // Any parse failure is swallowed: an attached debugger stops here; otherwise the
                // device keeps whatever fields were set before the failure.
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// Encodes msg as ASCII into a zero-filled 19-byte probe. Shorter text is padded with
        /// zeros, and text longer than 19 bytes makes Array.Copy throw.
        /// </summary>
        public static byte[] GetBroadcastMessage(string msg) 
        {
            byte[] tmp = System.Text.Encoding.ASCII.GetBytes(msg);
            var b = new byte[19];
            Array.Copy(tmp,b,tmp.Length);
            return b;
        }
        /// <summary>
        /// The 15-character Chiyu header leaves four trailing zero bytes; each NORLETO header below
        /// fills all 19 bytes.
        /// </summary>
        public static byte[] GetChiyuBroadcastMessage() 
        {
            byte[] tmp = System.Text.Encoding.ASCII.GetBytes("CHIYU TECH INC.");
            var b = new byte[19];
            Array.Copy(tmp, b, tmp.Length);
            return b;
        }
        public static byte[] GetNorletoBroadcastMessage() 
        {
            byte[] tmp = System.Text.Encoding.ASCII.GetBytes("NORLETO ACCESS.....");
            var b = new byte[19];
            Array.Copy(tmp, b, tmp.Length);
            return b;
        }
        public static byte[] GetNorleto2BroadcastMessage()
        {
            byte[] tmp = System.Text.Encoding.ASCII.GetBytes("NORLETO ACCESS2....");
            var b = new byte[19];
            Array.Copy(tmp, b, tmp.Length);
            return b;
        }
        public static byte[] GetNorleto3BroadcastMessage()
        {
            byte[] tmp = System.Text.Encoding.ASCII.GetBytes("NORLETO ACCESS3....");
            var b = new byte[19];
            Array.Copy(tmp, b, tmp.Length);
            return b;
        }

        /// <summary>
        /// After the optional debugger stop the exception is rethrown, so callers see the original
        /// error; Parse instead swallows it.
        /// </summary>
        public byte[] GenerateCommandData() 
        {
            try
            {
                // Any DeviceType other than Chiyu, Norleto or Norleto2 falls through to the
                // Norleto3 protocol.
                IProtocol protocol = (DeviceType == eDeviceType.Chiyu) ? (IProtocol)new Chiyu_Protocol() :
                    (DeviceType == eDeviceType.Norleto) ? (IProtocol)new NORLETO_Protocol() : (DeviceType == eDeviceType.Norleto2) ?
                        (IProtocol)new NORLETO2_Protocol() : (IProtocol)new NORLETO3_Ver2_Protocol();
                return protocol.GenerateCommandData(this);
            }
            catch 
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
                throw;
            }
        }
        public static byte[] IpToBytes(string ipAddress)
        {
            string[] arrTmp = ipAddress.Split('.');
            byte[] tmp = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                tmp[i] = byte.Parse(arrTmp[i]);
            }
            return tmp;
        }
        /// <summary>
        /// Splits N into big-endian bytes by masking and dividing by powers of 256; any size other
        /// than 4 gives the low two bytes. Example: N = 10001 (0x2711) with size 2 gives {0x27,
        /// 0x11}, and with size 4 gives {0x00, 0x00, 0x27, 0x11}.
        /// </summary>
        public static byte[] ToBCD(int N, int size=4) 
        {
            byte[] arr;
            if (size == 4)
            {
                arr = new byte[] { (byte)((N & 0xFF000000) / 0x1000000), (byte)((N & 0x00FF0000) / 0x10000), (byte)((N & 0x0000FF00) / 0x0100), (byte)((N & 0x000000FF)) };  //4byte version
            }
            else 
            {
                arr = new byte[] { (byte)((N & 0x0000FF00) / 0x0100), (byte)((N & 0x000000FF)) };  //2byte version
            }
            return arr;
        }
        /// <summary>
        /// Reads the bytes as one big-endian number by joining their hex text and parsing it in
        /// base 16. {0x27, 0x11} gives "2711", which is 10001, so this undoes ToBCD. More than four
        /// bytes overflows Convert.ToInt32.
        /// </summary>
        public static int FromBCD(byte[] bytes) 
        {
            string srt = BitConverter.ToString(bytes, 0).Replace("-", "");
            return Convert.ToInt32(srt, 16);
        }

        /// <summary>
        /// Same conversion over length bytes starting at startIndex; that range must lie within the
        /// array.
        /// </summary>
        public static int FromBCD(byte[] bytes, int startIndex,int length=4)
        {
            string srt = BitConverter.ToString(bytes, startIndex, length).Replace("-", "");
            return Convert.ToInt32(srt, 16);
        }

        /// <summary>
        /// Compares the numeric device types, so equal types count as smarter, and Chiyu, value 0,
        /// ranks below every NORLETO type.
        /// </summary>
        public bool IsSmarterThan(IPDevice device) 
        {
            return (int)this.DeviceType >= (int)device.DeviceType;
        }
        #endregion

        /// <summary>
        /// ResponseBuffer must hold at least 15 bytes whenever IP is set, which a device parsed
        /// from a 512-byte reply does. The header shown is the first 15 bytes, the length of the
        /// Chiyu marker.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(this.IP))
                return "invalid ip";
            return string.Format("ip:{0}, response header:{1}, length:{2}", this.IP, System.Text.Encoding.ASCII.GetString(this.ResponseBuffer,0,15), this.ResponseBuffer.Length);
        }
    }
}
