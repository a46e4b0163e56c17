using System;
using System.Linq;
using System.Text;

namespace NORLETO.Axiom.Devices.Discovery.Protocols
{
    class NORLETO5_Protocol : NORLETO4_Protocol
    {
        protected override int Send_CommandLength(string password)
        {
            return 209;
        }

        public override byte[] PreProcessGenerateCommandData(IPDevice device)
        {
            byte[] data = base.PreProcessGenerateCommandData(device);

            data[149] = device.IsAliveState;
            data[150] = device.IsAliveMode;

            byte[] port = IPDevice.ToBCD(device.IsAlivePort, 2);

            Array.Copy(port, 0, data, 152, port.Length);
            Array.Copy(device.IsAliveIp, 0, data, 156, device.IsAliveIp.Length);

            byte[] domainStr = Encoding.ASCII.GetBytes(device.IsAliveDomain);
            byte[] domain = new byte[40];

            Array.Copy(domainStr, domain, domainStr.Length > 40 ? 40 : domainStr.Length);
            Array.Copy(domain, 0, data, 160, 40);

            byte[] signature = Encoding.ASCII.GetBytes("NORLETO ACCESS5....");

            Array.Copy(signature, 0, data, 0, signature.Length);

            return data;
        }

        //estimate our AES block size length from total length to ensure block size set properly for data
        private int CalculateAesBlockSizeFromLength(int length)
        {
            //find out padding bytes
            int pad = length % 16;
            int blockLength = 0;

            if (pad > 0)
            {
                blockLength = length + (16 - pad);
            }
            else
            {
                blockLength = length;
            }

            return blockLength;
        }

        public override byte[] GenerateCommandData(IPDevice device)
        {
            //build the data we need to send to the device
            //we MUST build everything, EXCLUDING the first 16 bytes
            byte[] buffer = PreProcessGenerateCommandData(device);

            //Need the packet separate so we encrypt properly
            byte[] totalPacket = new byte[buffer.Length + 4];

            //generate our 4digit salt/key for custom encryption
            byte[] key = new byte[4];

            for (int x = 0; x < 4; x++)
                key[x] = (byte)Rnd.Next();

            //copy the 4 byte salt/key into the 144 byte random header
            Array.Copy(buffer, totalPacket, 16);
            Array.Copy(key, 0, totalPacket, 16, key.Length);

            //everything except the first 16 bytes get encrypted
            byte[] totalNewBytes = new byte[CalculateAesBlockSizeFromLength(buffer.Length)];

            //make new packet
            Array.Copy(buffer, 16, totalNewBytes, 0, buffer.Length - 16);

            //encrypt the device command
            byte[] encrypt = Encrypt_Aes(totalNewBytes, key);

            //copy encrypted packet to total data array
            Array.Copy(encrypt, 0, totalPacket, 20, buffer.Length - 16);

            return totalPacket;
        }

        internal override byte GetIsAliveState(byte[] buffer)
        {
            return buffer[329];
        }

        internal override byte GetIsAliveMode(byte[] buffer)
        {
            return buffer[330];
        }

        internal override int GetIsAlivePort(byte[] buffer)
        {
            return IPDevice.FromBCD(buffer, 332, 2);
        }

        internal override byte[] GetIsAliveIp(byte[] buffer)
        {
            return GetBytes(buffer, 336, 4);
        }

        internal override string GetIsAliveDomain(byte[] buffer)
        {
            byte[] data = new byte[40];
            Array.Copy(buffer, 340, data, 0, 40);

            return Encoding.ASCII.GetString(data).TrimEnd('\0');
        }
    }
}
