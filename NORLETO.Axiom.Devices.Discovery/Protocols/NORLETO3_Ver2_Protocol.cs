using System;

namespace NORLETO.Axiom.Devices.Discovery.Protocols
{
    /// <summary>
    /// Adds the flags byte (DHCP, DNS, ENET, secure mode) to the NORLETO2 command; the management
    /// IP is read from the reply but not carried by the edit. NORLETO4 to 7 build their plain
    /// command here, through the virtual length and header, before they add their fields and
    /// encrypt it.
    /// </summary>
    class NORLETO3_Ver2_Protocol : NORLETO2_Protocol
    {
        protected override byte[] Send_BroadcastMessage()
        {
            return IPDevice.GetNorleto3BroadcastMessage();
        }

        public virtual byte[] PreProcessGenerateCommandData(IPDevice device)
        {
            return GenerateCommandData(device);
        }

        public override byte[] GenerateCommandData(IPDevice dev)
        {
            byte[] cmd = base.GenerateCommandData(dev);
            byte flags = 0;

            if (dev.DHCP) flags = TurnBitOn(flags, 0);
            if (dev.DNS) flags = TurnBitOn(flags, 1);
            if (dev.ENET) flags = TurnBitOn(flags, 2);
            if (dev.SecureMode) flags = TurnBitOn(flags, 3);
            cmd[104] = flags;

            return cmd;
        }

        internal override bool GetDHCP(byte[] buffer) { return IsBitSet(buffer[102], 0); }
        internal override bool GetDNS(byte[] buffer) { return IsBitSet(buffer[102], 1); }
        internal override bool GetENET(byte[] buffer) { return IsBitSet(buffer[102], 2); }
    }
}
