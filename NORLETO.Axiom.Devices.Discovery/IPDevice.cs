/*
 * Holds one discovered access-control device and turns a raw discovery reply into its fields. The
 * constructor stores the sender endpoint and local address, then Parse picks an IProtocol from the
 * ASCII header at the start of the reply, has it decrypt the buffer, and reads each setting
 * through it. GenerateCommandData makes the same device-type-to-protocol choice and hands the
 * device back to that protocol to build configuration bytes. Static helpers build the per-protocol
 * broadcast probes and convert between dotted IP strings, big-endian byte arrays and integers.
 */
namespace NORLETO.Axiom.Devices.Discovery
{
    using NORLETO.Axiom.Devices.Discovery.Protocols;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Text;

    /// <summary>
    /// Properties are plain setters with no checks. Parse fills them from a reply, but NewPassword,
    /// NewIP, ResetCommand, Command and EncryptionKey are not set anywhere in this class.
    /// </summary>
    public class IPDevice
    {
        #region Fields

        /// <summary>
        /// Starts as four zero bytes, so a device made with the parameterless constructor still
        /// returns a non-null array. Parse replaces it with what the protocol reads.
        /// </summary>
        private byte[] _applicationBytes = new byte[4];

        private string _pw;

        #endregion

        #region Constructors

        public IPDevice()
        {
        }

        /// <summary>
        /// EndPoint and SourceIp are assigned before Parse so they keep their values even when
        /// parsing fails part way, because Parse swallows its exceptions.
        /// </summary>
        public IPDevice(IPEndPoint groupEP, byte[] arr, string sourceIp)
        {
            this.EndPoint = groupEP;
            this.SourceIp = sourceIp;
            this.Parse(arr);
        }

        #endregion

        #region Public Properties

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

        public byte[] ResponseBuffer { get; set; }

        public object Command { get; set; }

        public string Password { get => this._pw; set => this._pw = value; }

        public string NewPassword { get; set; }

        public byte[] MacBytes { get; set; }

        public int Baudrate { get; set; }

        public int LifPortNumber { get; set; }

        public byte[] ApplicationBytes { get => this._applicationBytes; set => this._applicationBytes = value; }

        public int HostPort { get; set; }

        public bool ResetCommand { get; set; }

        public bool SecureMode { get; set; }

        public IPEndPoint EndPoint { get; set; }

        public string SourceIp { get; set; }
        public bool DHCP { get; set; }
        public bool TwoDoor { get; set; }
        public bool DNS { get; set; }
        public bool ENET { get; set; }
        public byte[] DnsUpdate { get; set; }
        public byte[] DnsIp { get; set; }
        public byte AesState { get; set; }
        public byte EncryptionKey { get; set; }
        public string NewIP { get; set; }
        public string CustomerKey { get; set; }
        public byte IsAliveState { get; set; }
        public byte[] IsAliveIp { get; set; }
        public int IsAlivePort { get; set; }
        public byte IsAliveMode { get; set; }
        public string IsAliveDomain { get; set; }
        public byte[] RSIConfig { get; set; }
        public byte numOfRSIHubs { get; set; }
        
        public List<string>[] ApplicationsList { get; set; }

        #endregion


        #region Public Methods and Operators

        /// <summary>
        /// Makes a shallow copy: arrays, the endpoint and ApplicationsList are shared by reference,
        /// so changing bytes inside MacBytes or ApplicationBytes on one device changes the other.
        /// ModelName, ManagementIP, ResponseCode, Command, NewPassword, NewIP, ResetCommand and
        /// EncryptionKey are not copied and stay at their defaults.
        /// </summary>
        public static IPDevice Copy(IPDevice device)
        {
            var copyDevice = new IPDevice { ResponseBuffer = device.ResponseBuffer };
            copyDevice.DeviceType = device.DeviceType;
            copyDevice.IP = device.IP;
            copyDevice.DeviceName = device.DeviceName;
            copyDevice.Location = device.Location;
            copyDevice.SubnetMask = device.SubnetMask;
            copyDevice.GateWay = device.GateWay;
            copyDevice.MacAddress = device.MacAddress;
            copyDevice.Baudrate = device.Baudrate;
            copyDevice.LifPortNumber = device.LifPortNumber;
            copyDevice.ApplicationBytes = device.ApplicationBytes;
            copyDevice.ApplicationsList = device.ApplicationsList;
            copyDevice.Password = device.Password;
            copyDevice.MacBytes = device.MacBytes;
            copyDevice.HostPort = device.HostPort;
            copyDevice.SecureMode = device.SecureMode;
            copyDevice.EndPoint = device.EndPoint;
            copyDevice.SourceIp = device.SourceIp;
            copyDevice.DHCP = device.DHCP;
            copyDevice.DNS = device.DNS;
            copyDevice.ENET = device.ENET;
            copyDevice.DnsUpdate = device.DnsUpdate;
            copyDevice.DnsIp = device.DnsIp;
            copyDevice.AesState = device.AesState;
            copyDevice.CustomerKey = device.CustomerKey;
            copyDevice.IsAliveState = device.IsAliveState;
            copyDevice.IsAlivePort = device.IsAlivePort;
            copyDevice.IsAliveIp = device.IsAliveIp;
            copyDevice.IsAliveMode = device.IsAliveMode;
            copyDevice.IsAliveDomain = device.IsAliveDomain;
            copyDevice.TwoDoor = device.TwoDoor;
            copyDevice.RSIConfig = device.RSIConfig;
            copyDevice.numOfRSIHubs = device.numOfRSIHubs;

            return copyDevice;
        }

        /// <summary>
        /// data object to be binded in a grid
        /// </summary>
        public object[] ToArray(int index)
        {
            // Column order is index, name, location, model, IP, mask, gateway, MAC. Anything
            // reading the array by position relies on that order, so adding a column means
            // changing the reader too.
            return new object[]
                {
                    index,
                    this.DeviceName,
                    this.Location,
                    this.ModelName,
                    this.IP,
                    this.SubnetMask,
                    this.GateWay,
                    this.MacAddress
                };

        }


        /// <summary>
        /// Only replies of exactly 512 or 340 bytes are decoded. Any other length leaves every
        /// field except ResponseBuffer at its default.
        /// </summary>
        private void Parse(byte[] arr)
        {
            // Stores the bytes as received, before Decrypt, because arr is later replaced by the
            // decrypted copy.
            this.ResponseBuffer = arr;
            try
            {
                if (arr.Length == 512 || arr.Length == 340)
                {
                    // The protocol is chosen from the first 20 bytes read as ASCII. StartsWith
                    // lets the 15-character Chiyu header match even when the rest of those 20
                    // bytes hold other data.
                    var headerString = Encoding.ASCII.GetString(arr, 0, 20);

                    IProtocol protocol = null;

                    if (headerString.StartsWith("CHIYU TECH INC."))
                    {
                        this.DeviceType = eDeviceType.Chiyu;
                        protocol = new Chiyu_Protocol();
                    }
                    else if (headerString.StartsWith("NORLETO ACCESS....."))
                    {
                        this.DeviceType = eDeviceType.Norleto;
                        protocol = new NORLETO_Protocol();
                    }
                    else if (headerString.StartsWith("NORLETO ACCESS2...."))
                    {
                        this.DeviceType = eDeviceType.Norleto2;
                        protocol = new NORLETO2_Protocol();
                    }
                    else if (headerString.StartsWith("NORLETO ACCESS3...."))
                    {
                        this.DeviceType = eDeviceType.Norleto3;
                        protocol = new NORLETO3_Ver2_Protocol();
                    }
                    else if (headerString.StartsWith("NORLETO ACCESS4...."))
                    {
                        this.DeviceType = eDeviceType.Norleto4;
                        protocol = new NORLETO4_Protocol();
                    }
                    else if (headerString.StartsWith("NORLETO ACCESS5...."))
                    {
                        this.DeviceType = eDeviceType.Norleto5;
                        protocol = new NORLETO5_Protocol();
                    }
                    else if (headerString.StartsWith("NORLETO ACCESS6...."))
                    {
                        this.DeviceType = eDeviceType.Norleto6;
                        protocol = new NORLETO6_Protocol();
                    }
                    else if (headerString.StartsWith("NORLETO ACCESS7...."))
                    {
                        this.DeviceType = eDeviceType.Norleto7;
                        protocol = new NORLETO7_Protocol();
                    }

                    // Decrypt runs before any getter so each field is read from the decoded
                    // layout. The header check above used the raw bytes.
                    arr = protocol.Decrypt(arr);

                    // Each getter reads its field from the decrypted buffer. The first one to
                    // throw stops the rest, so later fields keep their defaults while earlier ones
                    // stay set.
                    this.ResponseCode = protocol.GetResponseCode(arr, 4);
                    this.DeviceName = protocol.GetDeviceName(arr);
                    this.Location = protocol.GetLocation(arr);
                    this.ModelName = protocol.GetModelName(arr);
                    this.IP = protocol.GetIpAddress(arr);
                    this.SubnetMask = protocol.GetSubnetMask(arr);
                    this.GateWay = protocol.GetGateway(arr);
                    this.MacBytes = protocol.GetMacBytes(arr);
                    this.MacAddress = protocol.GetMacAddress(arr);
                    this.ManagementIP = protocol.GetManagementIP(arr);
                    this.Password = protocol.GetPassword(arr);
                    this.HostPort = protocol.GetHostPort(arr);
                    this.Baudrate = protocol.GetLifBaudrate(arr);
                    this.LifPortNumber = protocol.GetLifPort(arr);
                    this.ApplicationBytes = protocol.GetApplicationBytes(arr);
                    this.ApplicationsList = protocol.GetRs485Apps(arr).ToArray();
                    this.SecureMode = protocol.GetSecureMode(arr);
                    this.AesState = protocol.GetAesState(arr);
                    this.DnsIp = protocol.GetDnsIp(arr);
                    this.DHCP = protocol.GetDHCP(arr);
                    this.DNS = protocol.GetDNS(arr);
                    this.ENET = protocol.GetENET(arr);
                    this.DnsUpdate = protocol.GetDnsUpdate(arr);
                    this.CustomerKey = protocol.GetCustomerKey(arr);
                    this.IsAliveState = protocol.GetIsAliveState(arr);
                    this.IsAlivePort = protocol.GetIsAlivePort(arr);
                    this.IsAliveIp = protocol.GetIsAliveIp(arr);
                    this.IsAliveMode = protocol.GetIsAliveMode(arr);
                    this.IsAliveDomain = protocol.GetIsAliveDomain(arr);
                    this.TwoDoor = protocol.GetTwoDoorAccessControl(arr);
                    this.RSIConfig = protocol.GetRSIConfig(arr);
                    this.numOfRSIHubs = protocol.GetNumOfRSIHubs(arr);
                }
            }
            catch (Exception)
            {
                // Any failure while decoding is swallowed, so the constructor never throws from
                // parsing. With a debugger attached, execution pauses here first.
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
            }
        }

        /// <summary>
        /// Pads the ASCII message with zero bytes to a fixed 19-byte probe. For example, a
        /// 15-character message fills bytes 0 to 14 and leaves 15 to 18 zero. A message longer than
        /// 19 bytes makes Array.Copy throw.
        /// </summary>
        public static byte[] GetBroadcastMessage(string msg)
        {
            var bytesMsg = Encoding.ASCII.GetBytes(msg);
            var sendBytes = new byte[19];
            Array.Copy(bytesMsg, sendBytes, bytesMsg.Length);
            return sendBytes;
        }

        /// <summary>
        /// Same layout as GetBroadcastMessage with a fixed header: its 15 characters fill bytes 0 to
        /// 14 and the last four bytes stay zero.
        /// </summary>
        public static byte[] GetChiyuBroadcastMessage()
        {
            var bytesMsg = Encoding.ASCII.GetBytes("CHIYU TECH INC.");
            var sendBytes = new byte[19];
            Array.Copy(bytesMsg, sendBytes, bytesMsg.Length);
            return sendBytes;
        }
        public static byte[] GetNorletoBroadcastMessage()
        {
            var bytesMsg = Encoding.ASCII.GetBytes("NORLETO ACCESS.....");
            var sendBytes = new byte[19];
            Array.Copy(bytesMsg, sendBytes, bytesMsg.Length);
            return sendBytes;
        }
        public static byte[] GetNorleto2BroadcastMessage()
        {
            var bytesMsg = Encoding.ASCII.GetBytes("NORLETO ACCESS2....");
            var sendBytes = new byte[19];
            Array.Copy(bytesMsg, sendBytes, bytesMsg.Length);
            return sendBytes;
        }

        public static byte[] GetNorleto3BroadcastMessage()
        {
            var bytesMsg = Encoding.ASCII.GetBytes("NORLETO ACCESS3....");
            var sendBytes = new byte[19];
            Array.Copy(bytesMsg, sendBytes, bytesMsg.Length);
            return sendBytes;
        }

        /// <summary>
        /// Builds a 168-byte probe. Bytes 0 to 14 hold the first 15 header characters and byte 15
        /// stays zero. Bytes 16 to 19 carry four random bytes, and the region from byte 20 is
        /// replaced by its AES encryption keyed from those same four bytes, which stay in clear at
        /// offset 16.
        /// </summary>
        public static byte[] GetNorleto4BroadcastMessage()
        {
            var bytesMsg = Encoding.ASCII.GetBytes("NORLETO ACCESS4....");
            var sendBytes = new byte[168];
            var rndBytes = new byte[4];
            // The cast keeps only the low 8 bits of each Next() value, giving one random byte per
            // slot.
            for (int i = 0; i < 4; i++) rndBytes[i] = (byte)NORLETO4_Protocol.Rnd.Next();
            byte[] plainBytes;
            
            // Only 15 header bytes are copied, so byte 15 stays zero and bytes 0 to 14 are the
            // same in the version 4 to 7 probes.
            Array.Copy(bytesMsg, sendBytes, 15);
            Array.Copy(rndBytes, 0, sendBytes, 16, rndBytes.Length);

            // 168 - 40 = 128 bytes starting at offset 20, still all zero when copied, so the
            // plaintext is 128 zero bytes. The last 20 bytes of the probe are outside it.
            plainBytes = new byte[sendBytes.Length - 40];
            Array.Copy(sendBytes, 20, plainBytes, 0, plainBytes.Length);

            var outBytes = NORLETO4_Protocol.Encrypt_Aes(plainBytes, rndBytes);

            // The ciphertext overwrites the probe from offset 20. If Encrypt_Aes returned more
            // than 148 bytes, Array.Copy would throw.
            Array.Copy(outBytes, 0, sendBytes, 20, outBytes.Length);
            
            return sendBytes;
        }

        /// <summary>
        /// Same 168-byte layout as GetNorleto4BroadcastMessage, using NORLETO4_Protocol's random
        /// source and Encrypt_Aes. Only the header string differs, and only its first 15 characters
        /// are copied.
        /// </summary>
        public static byte[] GetNorleto5BroadcastMessage()
        {
            var bytesMsg = Encoding.ASCII.GetBytes("NORLETO ACCESS5....");
            var sendBytes = new byte[168];
            var rndBytes = new byte[4];
            for (int i = 0; i < 4; i++) rndBytes[i] = (byte)NORLETO4_Protocol.Rnd.Next();
            byte[] plainBytes;

            Array.Copy(bytesMsg, sendBytes, 15);
            Array.Copy(rndBytes, 0, sendBytes, 16, rndBytes.Length);

            plainBytes = new byte[sendBytes.Length - 40];
            Array.Copy(sendBytes, 20, plainBytes, 0, plainBytes.Length);

            var outBytes = NORLETO4_Protocol.Encrypt_Aes(plainBytes, rndBytes);

            Array.Copy(outBytes, 0, sendBytes, 20, outBytes.Length);

            return sendBytes;
        }

        /// <summary>
        /// Same layout and encryption as GetNorleto4BroadcastMessage; only the header string
        /// passed in differs.
        /// </summary>
        public static byte[] GetNorleto6BroadcastMessage()
        {
            var bytesMsg = Encoding.ASCII.GetBytes("NORLETO ACCESS6....");
            var sendBytes = new byte[168];
            var rndBytes = new byte[4];
            for (int i = 0; i < 4; i++) rndBytes[i] = (byte)NORLETO4_Protocol.Rnd.Next();
            byte[] plainBytes;

            Array.Copy(bytesMsg, sendBytes, 15);
            Array.Copy(rndBytes, 0, sendBytes, 16, rndBytes.Length);

            plainBytes = new byte[sendBytes.Length - 40];
            Array.Copy(sendBytes, 20, plainBytes, 0, plainBytes.Length);

            var outBytes = NORLETO4_Protocol.Encrypt_Aes(plainBytes, rndBytes);

            Array.Copy(outBytes, 0, sendBytes, 20, outBytes.Length);

            return sendBytes;
        }
        /// <summary>
        /// Same layout and encryption as GetNorleto4BroadcastMessage; only the header string
        /// passed in differs.
        /// </summary>
        public static byte[] GetNorleto7BroadcastMessage()
        {
            var bytesMsg = Encoding.ASCII.GetBytes("NORLETO ACCESS7....");
            var sendBytes = new byte[168];
            var rndBytes = new byte[4];
            for (int i = 0; i < 4; i++) rndBytes[i] = (byte)NORLETO4_Protocol.Rnd.Next();
            byte[] plainBytes;

            Array.Copy(bytesMsg, sendBytes, 15);
            Array.Copy(rndBytes, 0, sendBytes, 16, rndBytes.Length);

            plainBytes = new byte[sendBytes.Length - 40];
            Array.Copy(sendBytes, 20, plainBytes, 0, plainBytes.Length);

            var outBytes = NORLETO4_Protocol.Encrypt_Aes(plainBytes, rndBytes);

            Array.Copy(outBytes, 0, sendBytes, 20, outBytes.Length);

            return sendBytes;
        }

        /// <summary>
        /// Chooses the protocol from DeviceType with the same mapping Parse uses, and lets it build
        /// the command bytes from this device. Any DeviceType not matched above falls through to
        /// NORLETO7_Protocol. Exceptions are rethrown after an optional debugger pause.
        /// </summary>
        public byte[] GenerateCommandData()
        {
            try
            {
                IProtocol protocol;

                if (this.DeviceType == eDeviceType.Chiyu)
                {
                    protocol = new Chiyu_Protocol();
                }
                else if (this.DeviceType == eDeviceType.Norleto)
                {
                    protocol = new NORLETO_Protocol();
                }
                else if (this.DeviceType == eDeviceType.Norleto2)
                {
                    protocol = new NORLETO2_Protocol();
                }
                else if (this.DeviceType == eDeviceType.Norleto3)
                {
                    protocol = new NORLETO3_Ver2_Protocol();
                }
                else if (this.DeviceType == eDeviceType.Norleto4)
                {
                    protocol = new NORLETO4_Protocol();
                }
                else if (this.DeviceType == eDeviceType.Norleto5)
                {
                    protocol = new NORLETO5_Protocol();
                }
                else if (this.DeviceType == eDeviceType.Norleto6)
                {
                    protocol = new NORLETO6_Protocol();
                }
                else
                {
                    protocol = new NORLETO7_Protocol();
                }

                return protocol.GenerateCommandData(this);
            }
            catch
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }

                throw;
            }
        }

        public static byte[] IpToBytes(string ipAddress)
        {
            var split = ipAddress.Split(new[] { '.' });
            var ipBytes = new byte[4];
            for (var j = 0; j < 4; j++)
            {
                ipBytes[j] = Byte.Parse(split[j]);
            }
            return ipBytes;
        }

        /// <summary>
        /// Splits N into big-endian bytes. With size 4, N = 4660 (0x1234) gives {0, 0, 0x12, 0x34}.
        /// Any other size yields two bytes holding only the low 16 bits, so 70000 (0x11170) becomes
        /// {0x11, 0x70}.
        /// </summary>
        public static byte[] ToBCD(int N, int size = 4)
        {
            byte[] bytes;

            if (size == 4)
            {
                bytes = new byte[4];
                bytes[0] = (byte)((N & 0xff000000) / 0x1000000);
                bytes[1] = (byte)((N & 0xff0000) / 0x10000);
                bytes[2] = (byte)((N & 0xff00) / 0x100);
                bytes[3] = (byte)(N & 0xff);
            }
            else
            {
                bytes = new byte[2];
                bytes[0] = (byte)((N & 0xff00) / 0x100);
                bytes[1] = (byte)(N & 0xff);
            }

            return bytes;
        }

        /// <summary>
        /// Reverses ToBCD: the bytes are written as hex digits and parsed in base 16, so {0x12,
        /// 0x34} becomes "1234" and then 4660. Four bytes with the top bit set come back negative,
        /// and more than four bytes overflow Int32.
        /// </summary>
        public static int FromBCD(byte[] bytes)
        {
            return Convert.ToInt32(BitConverter.ToString(bytes, 0).Replace("-", ""), 16);
        }

        /// <summary>
        /// Same conversion over length bytes from startIndex. For example, with the default length
        /// of 4, bytes 00 00 01 F4 give 500.
        /// </summary>
        public static int FromBCD(byte[] bytes, int startIndex, int length = 4)
        {
            return Convert.ToInt32(BitConverter.ToString(bytes, startIndex, length).Replace("-", ""), 16);
        }

        #endregion

        /// <summary>
        /// Compares the numeric values of DeviceType, so the result depends on the enum's declared
        /// order. Equal types return true.
        /// </summary>
        public bool IsSmarterThan(IPDevice device)
        {
            return (int)this.DeviceType >= (int)device.DeviceType;
        }

        public override string ToString()
        {
            // The header shown is the first 15 bytes of the raw reply, so this branch needs
            // ResponseBuffer to hold at least 15 bytes.
            if (!String.IsNullOrEmpty(this.IP))
                return string.Format("ip:{0}, response header:{1}, length:{2}", this.IP, Encoding.ASCII.GetString(this.ResponseBuffer, 0, 15), this.ResponseBuffer.Length);
            else
                return "invalid ip";
        }
    }
}
