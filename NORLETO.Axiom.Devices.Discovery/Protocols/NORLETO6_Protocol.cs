using System;
using System.Text;

namespace NORLETO.Axiom.Devices.Discovery.Protocols
{
    class NORLETO6_Protocol : NORLETO5_Protocol
    {
        public override byte[] PreProcessGenerateCommandData(IPDevice device)
        {
            byte[] data = base.PreProcessGenerateCommandData(device);

            //modify bit to 2 door
            byte acc = data[104];

            if (device.TwoDoor)
            {
                acc = TurnBitOn(acc, 4);
            }
            else
            {
                acc = TurnBitOff(acc, 4);
            }

            data[104] = acc;

            //set new signature only, we use the CDP class to format 5 by default, so need to format it for 6 device
            byte[] signature = Encoding.ASCII.GetBytes("NORLETO ACCESS6....");

            Array.Copy(signature, 0, data, 0, signature.Length);

            return data;
        }

        internal override bool GetTwoDoorAccessControl(byte[] buffer)
        {
            return IsBitSet(buffer[102], 4);
        }
    }
}
