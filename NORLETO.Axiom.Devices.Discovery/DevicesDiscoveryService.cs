namespace NORLETO.Axiom.Devices.Discovery
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;

    /// <summary>
    /// One IPv4 address of a local network interface, with the interface's description.
    /// </summary>
    public class NetworkCard
    {
        public string IP { get; set; }

        public string Description { get; set; }
    }

    public class DevicesDiscoveryService
    {
        /// <summary>
        /// The IPv4 addresses of every interface that is up, loopback included.
        /// </summary>
        public static List<NetworkCard> GetAllAddresses()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses
                    .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                    .Select(a => new NetworkCard { IP = a.Address.ToString(), Description = n.Description }))
                .ToList();
        }
    }
}
