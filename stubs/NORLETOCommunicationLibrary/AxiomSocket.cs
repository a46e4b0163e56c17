// Stand-in for the maker's NORLETOCommunicationLibrary (not served by any registry): only the
// members FirmwareUpgradeForm calls. A frame is address, command, count of the bytes that follow,
// those bytes; on the wire each frame is followed by the four bytes of its CRC-32.
using System;
using System.IO;
using System.IO.Hashing;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace NORLETOCommunicationLibrary
{
    public class AxiomCRC
    {
        public byte[] GetCRCALL(byte[] data)
        {
            return Crc32.Hash(data);
        }
    }

    public class AxiomSocket
    {
        private readonly string address;
        private readonly int port;
        private readonly AxiomCRC crc;
        private readonly int sendTimeout;
        private readonly int receiveTimeout;
        private TcpClient client;
        private NetworkStream stream;

        public AxiomSocket(string address, int port, AxiomCRC crc, int sendTimeout, int receiveTimeout)
        {
            this.address = address;
            this.port = port;
            this.crc = crc;
            this.sendTimeout = sendTimeout;
            this.receiveTimeout = receiveTimeout;
        }

        public async Task OpenSocketAsync()
        {
            client = new TcpClient { SendTimeout = sendTimeout, ReceiveTimeout = receiveTimeout };
            await client.ConnectAsync(address, port);
            stream = client.GetStream();
        }

        /// <summary>
        /// Sends one frame and returns the panel's reply frame; throws when none comes in time.
        /// </summary>
        public async Task<byte[]> SendCommand(byte[] frame)
        {
            byte[] wire = frame.Concat(crc.GetCRCALL(frame)).ToArray();
            await stream.WriteAsync(wire, 0, wire.Length);
            return await ReadCommandResponse();
        }

        /// <summary>
        /// The next frame the panel sends, checked against its CRC.
        /// </summary>
        public async Task<byte[]> ReadCommandResponse()
        {
            byte[] head = await ReadExactly(3);
            byte[] frame = head.Concat(await ReadExactly(head[2])).ToArray();
            if (!crc.GetCRCALL(frame).SequenceEqual(await ReadExactly(4)))
                throw new IOException("CRC error in the panel's frame");
            return frame;
        }

        public void CloseSocket()
        {
            client?.Close();
        }

        private async Task<byte[]> ReadExactly(int count)
        {
            byte[] data = new byte[count];
            for (int read = 0; read < count;)
            {
                Task<int> next = stream.ReadAsync(data, read, count - read);
                if (await Task.WhenAny(next, Task.Delay(receiveTimeout)) != next)
                    throw new TimeoutException("no response from the panel");
                int n = await next;
                if (n == 0) throw new IOException("connection closed by the panel");
                read += n;
            }
            return data;
        }
    }
}
