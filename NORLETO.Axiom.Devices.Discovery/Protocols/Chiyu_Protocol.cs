namespace NORLETO.Axiom.Devices.Discovery.Protocols
{
    /// <summary>
    /// The accessories answer the Chiyu probe with the NORLETO layout under their own header.
    /// </summary>
    class Chiyu_Protocol : NORLETO_Protocol
    {
        protected override byte[] Send_BroadcastMessage()
        {
            return IPDevice.GetChiyuBroadcastMessage();
        }
    }
}
