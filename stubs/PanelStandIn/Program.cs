// Panel stand-in (a plain stand-in, not a rebuilt panel): a TCP server on the address and port of
// its command line that plays the panel's side of FirmwareUpgradeForm's sequence. A frame is
// address, command, count of the bytes that follow, those bytes, then the frame's CRC-32. It
// answers the poll, the flash command (0x60, then 0x8A by itself), each firmware packet (0x61,
// answered 0x85; its data, between the 8-byte head and two trailing bytes, is kept at the
// packet's offset) and the verify command (0x62, answered 0x81, then by itself 0x8C when the CRC
// of what it received matches the one sent, 0x8D when not).
// With a third argument it writes the received image to that file at the verify command.
using System;
using System.IO;
using System.IO.Hashing;
using System.Linq;
using System.Net;
using System.Net.Sockets;

class PanelStandIn
{
    static void Main(string[] args)
    {
        var server = new TcpListener(IPAddress.Parse(args[0]), int.Parse(args[1]));
        server.Start();
        Console.WriteLine("panel on {0}", server.LocalEndpoint);
        while (true)
        {
            using (TcpClient client = server.AcceptTcpClient())
            {
                try { Serve(client.GetStream(), args.Length > 2 ? args[2] : null); }
                catch (IOException ex) { Console.WriteLine("connection ended: {0}", ex.Message); }
            }
        }
    }

    static void Serve(NetworkStream stream, string imageFile)
    {
        var image = new MemoryStream();
        while (true)
        {
            byte[] head = Read(stream, 3);
            byte[] frame = head.Concat(Read(stream, head[2])).ToArray();
            if (!Crc32.Hash(frame).SequenceEqual(Read(stream, 4)))
            {
                Console.WriteLine("CRC error, frame dropped");
                continue;
            }
            switch (frame[1])
            {
                case 0x60:
                    Send(stream, frame[0], 0x81);
                    Send(stream, frame[0], 0x8A);
                    break;
                case 0x61:
                    image.Position = (frame[5] << 16) | (frame[6] << 8) | frame[7];
                    image.Write(frame, 8, frame.Length - 10);
                    Send(stream, frame[0], 0x85);
                    break;
                case 0x62:
                    byte[] received = image.ToArray(), crc = Crc32.Hash(received);
                    bool match = crc[1] == frame[4] && crc[0] == frame[5];
                    Console.WriteLine("verify: {0} bytes received, CRC {1}", image.Length, match ? "matches" : "differs");
                    if (imageFile != null) File.WriteAllBytes(imageFile, received);
                    Send(stream, frame[0], 0x81);
                    Send(stream, frame[0], (byte)(match ? 0x8C : 0x8D));
                    break;
                default:
                    Send(stream, frame[0], 0x81);
                    break;
            }
        }
    }

    static void Send(NetworkStream stream, byte address, byte command)
    {
        byte[] frame = { address, command, 0 };
        byte[] wire = frame.Concat(Crc32.Hash(frame)).ToArray();
        stream.Write(wire, 0, wire.Length);
    }

    static byte[] Read(NetworkStream stream, int count)
    {
        byte[] data = new byte[count];
        for (int read = 0, n; read < count; read += n)
            if ((n = stream.Read(data, read, count - read)) == 0) throw new IOException("closed by the locator");
        return data;
    }
}
