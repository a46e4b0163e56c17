using System;
using System.Text;

namespace NORLETO.Axiom.Devices.Discovery.Protocols
{
    class NORLETO7_Protocol : NORLETO6_Protocol
    {
        public override byte[] PreProcessGenerateCommandData(IPDevice device)
        {
            byte[] data = base.PreProcessGenerateCommandData(device);
            byte[] cmd = new byte[data.Length + 8];

            //copy original data into new buffer
            Array.Copy(data, cmd, data.Length);
            SetRSIConfig(cmd, device.RSIConfig);

            cmd[216] = device.numOfRSIHubs;

            //set new signature only, we use the CDP class to format 5 by default, so need to format it for 7 device
            byte[] signature = Encoding.ASCII.GetBytes("NORLETO ACCESS7....");

            Array.Copy(signature, 0, cmd, 0, signature.Length); 

            return cmd;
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
            byte[] totalNewBytes = new byte[480];

            //make new packet
            Array.Copy(buffer, 16, totalNewBytes, 0, buffer.Length - 16);

            //encrypt the device command
            byte[] encrypt = Encrypt_Aes(totalNewBytes, key);

            //copy encrypted packet to total data array
            byte[] final = new byte[500];

            //copy packet
            Array.Copy(totalPacket, 0, final, 0, 20);
            Array.Copy(encrypt, 0, final, 20, 480);

            return final;
        }

        private byte[] SetRSIConfig(byte[] input, byte[] config)
        {
            Array.Copy(config, 0, input, 200, 16);

            return input;
        }

        internal override byte[] GetRSIConfig(byte[] buffer)
        {
            byte[] returnData = new byte[16];
            Array.Copy(buffer, 380, returnData, 0, returnData.Length);

            return returnData;
        }

        internal override byte GetNumOfRSIHubs(byte[] buffer)
        {
            return buffer[396];
        }
    }
}
