using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NORLETO.Axiom.Devices.Discovery.Protocols
{
    /// <summary>
    /// The layout every later NORLETO generation builds on. A reply is 512 bytes: the ASCII header,
    /// then from byte 20 the response code, MAC 21-26, IP 27-30, mask 31-34, gateway 35-38,
    /// management IP 39-42, password 43-50, name 51-66, location 67-82, model 83-98, flags 102
    /// (bit 0 DHCP, 1 DNS, 2 ENET, 3 secure mode, 4 two-door), host port 103-104, LIF baud rate
    /// 105-108, LIF port 109-110, application bytes 111-114 and the RS-485 application lists
    /// 115-274 (one comma-separated list of 40 bytes per channel). A command starts with the same
    /// header: MAC 20-25, IP 26-29, mask 30-33, gateway 34-37, password 42-49, new password
    /// 50-57, name 58-73, location 74-89, host port 90-91, LIF baud rate 92-95, LIF port 96-97,
    /// application bytes 98-101, reset 102 and flags 104, as in the reply.
    /// Numbers are big-endian, text is ASCII padded with zeros. NORLETO commands carry the network
    /// settings, name, location, passwords and reset; NORLETO2 and NORLETO3 add their own fields.
    /// </summary>
    class NORLETO_Protocol : IProtocol
    {
        protected const int HeaderLength = 16;

        protected virtual int Send_CommandLength(string password)
        {
            return 108;
        }

        protected virtual byte[] Send_BroadcastMessage()
        {
            return IPDevice.GetNorletoBroadcastMessage();
        }

        public override byte[] GetCommandResponseBuffer()
        {
            return new byte[512];
        }

        public override byte[] GetDeviceResponseBuffer(byte[] arr)
        {
            return GetBytes(arr, HeaderLength, arr.Length - HeaderLength);
        }

        public override byte[] GetResponseCode(byte[] arr, int offset)
        {
            return GetBytes(arr, HeaderLength + offset, 1);
        }

        public override byte[] GetMacBytes(byte[] arr) { return GetBytes(arr, 21, 6); }
        public override string GetMacAddress(byte[] arr) { return BitConverter.ToString(GetMacBytes(arr)); }
        public override int GetIntMacAddress(byte[] arr) { return IPDevice.FromBCD(arr, 23); }
        public override string GetIpAddress(byte[] arr) { return GetIp(arr, 27); }
        public override int GetIntFromIPAddress(byte[] arr) { return IPDevice.FromBCD(arr, 27); }
        public override string GetSubnetMask(byte[] arr) { return GetIp(arr, 31); }
        public override int GetIntSubnetMask(byte[] arr) { return IPDevice.FromBCD(arr, 31); }
        public override string GetGateway(byte[] arr) { return GetIp(arr, 35); }
        public override int GetIntGateway(byte[] arr) { return IPDevice.FromBCD(arr, 35); }
        public override string GetManagementIP(byte[] arr) { return GetIp(arr, 39); }
        public override int GetIntManagement(byte[] arr) { return IPDevice.FromBCD(arr, 39); }
        public override string GetPassword(byte[] arr) { return GetString(arr, 43, 8); }
        public override string GetDeviceName(byte[] arr) { return GetString(arr, 51, 16); }
        public override string GetLocation(byte[] arr) { return GetString(arr, 67, 16); }
        public override string GetModelName(byte[] arr) { return GetString(arr, 83, 16); }
        public override bool GetSecureMode(byte[] arr) { return IsBitSet(arr[102], 3); }
        public override int GetHostPort(byte[] arr) { return IPDevice.FromBCD(arr, 103, 2); }
        public override int GetLifBaudrate(byte[] arr) { return IPDevice.FromBCD(arr, 105); }
        public override int GetLifPort(byte[] arr) { return IPDevice.FromBCD(arr, 109, 2); }
        public override byte[] GetApplicationBytes(byte[] arr) { return GetBytes(arr, 111, 4); }

        public override List<List<string>> GetRs485Apps(byte[] arr)
        {
            return Enumerable.Range(0, 4).Select(i => GetString(arr, 115 + 40 * i, 40)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList()).ToList();
        }

        public override byte[] GenerateCommandData(IPDevice dev)
        {
            byte[] cmd = new byte[Send_CommandLength(dev.Password)];
            byte[] header = Send_BroadcastMessage();

            Array.Copy(header, cmd, header.Length);
            Array.Copy(dev.MacBytes, 0, cmd, 20, 6);
            Array.Copy(IPDevice.IpToBytes(dev.IP), 0, cmd, 26, 4);
            Array.Copy(IPDevice.IpToBytes(dev.SubnetMask), 0, cmd, 30, 4);
            Array.Copy(IPDevice.IpToBytes(dev.GateWay), 0, cmd, 34, 4);
            PutString(cmd, 42, dev.Password, 8);
            PutString(cmd, 50, dev.NewPassword, 8);
            PutString(cmd, 58, dev.DeviceName, 16);
            PutString(cmd, 74, dev.Location, 16);
            cmd[102] = (byte)(dev.ResetCommand ? 1 : 0);

            return cmd;
        }

        #region helper methods
        protected static byte[] GetBytes(byte[] buffer, int offset, int count)
        {
            byte[] data = new byte[count];
            Array.Copy(buffer, offset, data, 0, count);
            return data;
        }

        protected static string GetIp(byte[] buffer, int offset)
        {
            return string.Join(".", GetBytes(buffer, offset, 4));
        }

        protected static string GetString(byte[] buffer, int offset, int count)
        {
            return Encoding.ASCII.GetString(buffer, offset, count).TrimEnd('\0');
        }

        protected static void PutString(byte[] buffer, int offset, string text, int count)
        {
            byte[] data = Encoding.ASCII.GetBytes(text ?? "");
            Array.Copy(data, 0, buffer, offset, Math.Min(data.Length, count));
        }

        protected static byte TurnBitOn(byte value, int bit)
        {
            return (byte)(value | (1 << bit));
        }

        protected static byte TurnBitOff(byte value, int bit)
        {
            return (byte)(value & ~(1 << bit));
        }

        protected static bool IsBitSet(byte value, int bit)
        {
            return (value & (1 << bit)) != 0;
        }
        #endregion
    }
}
