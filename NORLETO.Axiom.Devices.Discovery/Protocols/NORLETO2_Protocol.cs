using System;

namespace NORLETO.Axiom.Devices.Discovery.Protocols
{
    /// <summary>
    /// Adds the host port, the LIF baud rate and port and the application bytes of the RS-485
    /// channels to the NORLETO command, at the places NORLETO_Protocol lays out.
    /// </summary>
    class NORLETO2_Protocol : NORLETO_Protocol
    {
        protected override byte[] Send_BroadcastMessage()
        {
            return IPDevice.GetNorleto2BroadcastMessage();
        }

        public override byte[] GenerateCommandData(IPDevice dev)
        {
            byte[] cmd = base.GenerateCommandData(dev);

            Array.Copy(IPDevice.ToBCD(dev.HostPort, 2), 0, cmd, 90, 2);
            Array.Copy(IPDevice.ToBCD(dev.Baudrate), 0, cmd, 92, 4);
            Array.Copy(IPDevice.ToBCD(dev.LifPortNumber, 2), 0, cmd, 96, 2);
            Array.Copy(dev.ApplicationBytes, 0, cmd, 98, Math.Min(dev.ApplicationBytes.Length, 4));

            return cmd;
        }
    }
}
