// Device stand-in (a plain stand-in, not a rebuilt device): plays the devices listed in
// devices.txt on UDP port 5050, at the limited broadcast address and at each device's own
// loopback address. Each device's settings are kept as its plain 512-byte reply, laid out as
// NORLETO_Protocol documents; NORLETO4 to 7 replies and commands are AES-encrypted as
// NORLETO4_Protocol expects.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

class DeviceStandIn
{
    static readonly string[] Headers = { "CHIYU TECH INC.", "NORLETO ACCESS.....", "NORLETO ACCESS2....", "NORLETO ACCESS3....",
        "NORLETO ACCESS4....", "NORLETO ACCESS5....", "NORLETO ACCESS6....", "NORLETO ACCESS7...." };

    // command offset, reply offset, length, first device type whose command carries the field
    static readonly int[][] Fields = { new[] { 26, 27, 4, 0 }, new[] { 30, 31, 4, 0 }, new[] { 34, 35, 4, 0 }, new[] { 58, 51, 16, 0 },
        new[] { 74, 67, 16, 0 }, new[] { 90, 103, 2, 2 }, new[] { 92, 105, 4, 2 }, new[] { 96, 109, 2, 2 }, new[] { 98, 111, 4, 2 },
        new[] { 104, 102, 1, 3 }, new[] { 108, 288, 41, 4 }, new[] { 149, 329, 51, 5 }, new[] { 200, 380, 17, 7 } };

    class Device { public int Type; public byte[] State; public UdpClient Socket; }

    static Device[] devices;

    static void Main(string[] args)
    {
        devices = File.ReadAllLines(args.Length > 0 ? args[0] : "devices.txt").Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(Load).ToArray();
        foreach (Device d in devices)
            Listen(d.Socket, d);
        Listen(new UdpClient(new IPEndPoint(IPAddress.Broadcast, 5050)) { EnableBroadcast = true }, null);
        Console.WriteLine("{0} devices on UDP port 5050", devices.Length);
        Thread.Sleep(Timeout.Infinite);
    }

    static Device Load(string line)
    {
        string[] f = line.Split('|');
        byte[] s = new byte[512];
        Encoding.ASCII.GetBytes(Headers[int.Parse(f[0])]).CopyTo(s, 0);
        f[4].Split('-').Select(h => Convert.ToByte(h, 16)).ToArray().CopyTo(s, 21);
        for (int i = 0; i < 3; i++) IPAddress.Parse(f[1 + i]).GetAddressBytes().CopyTo(s, 27 + 4 * i);
        IPAddress.Parse(f[1]).GetAddressBytes().CopyTo(s, 39);
        Encoding.ASCII.GetBytes(f[5]).CopyTo(s, 43);
        for (int i = 0; i < 3; i++) Encoding.ASCII.GetBytes(f[6 + i]).CopyTo(s, 51 + 16 * i);
        new byte[] { 0x1F, 0x90, 0, 0, 0x25, 0x80, 0x13, 0x88 }.CopyTo(s, 103);
        f[10].Split(',').Select(byte.Parse).ToArray().CopyTo(s, 111);
        string[] apps = f[9].Split(';');
        for (int i = 0; i < apps.Length; i++) Encoding.ASCII.GetBytes(apps[i]).CopyTo(s, 115 + 40 * i);
        Encoding.ASCII.GetBytes("KEY1").CopyTo(s, 324);
        return new Device { Type = int.Parse(f[0]), State = s, Socket = new UdpClient(new IPEndPoint(IPAddress.Parse(f[1]), 5050)) };
    }

    static void Listen(UdpClient socket, Device own)
    {
        new Thread(() =>
        {
            while (true)
            {
                IPEndPoint from = null;
                byte[] data = socket.Receive(ref from);
                try { Handle(data, from, own); }
                catch (Exception ex) { Console.WriteLine("dropped {0} bytes from {1}: {2}", data.Length, from, ex.Message); }
            }
        }) { IsBackground = true }.Start();
    }

    static void Handle(byte[] data, IPEndPoint from, Device own)
    {
        string head = Encoding.ASCII.GetString(data, 0, 15);
        int type = Array.FindIndex(Headers, h => h.StartsWith(head));
        if (data.Length < 100)
        {
            foreach (Device d in devices.Where(d => (own == null || d == own) && (d.Type == type || (type == 3 && d.Type > 3))))
            {
                Console.WriteLine("probe {0} from {1}: {2} answers", Headers[type], from, Text(d.State, 51, 16));
                Answer(d, 1, from);
            }
            return;
        }
        byte[] cmd = data;
        if (type > 3)
        {
            cmd = new byte[16 + (data.Length - 20) / 16 * 16];
            Array.Copy(data, cmd, 16);
            Aes(data.Skip(16).Take(4).ToArray(), data.Skip(20).Take(cmd.Length - 16).ToArray(), false).CopyTo(cmd, 16);
        }
        Device dev = devices.FirstOrDefault(d => d.State.Skip(21).Take(6).SequenceEqual(cmd.Skip(20).Take(6)));
        if (dev == null) return;
        if (Text(cmd, 42, 8) != Text(dev.State, 43, 8))
        {
            Console.WriteLine("command for {0}: incorrect password", Text(dev.State, 51, 16));
            Answer(dev, 5, from);
            return;
        }
        if (cmd[102] == 0)
        {
            foreach (int[] f in Fields.Where(f => type >= f[3] && f[0] + f[2] <= cmd.Length))
                Array.Copy(cmd, f[0], dev.State, f[1], f[2]);
            if (Text(cmd, 50, 8).Length > 0)
                Array.Copy(cmd, 50, dev.State, 43, 8);
        }
        Console.WriteLine("command for {0}: {1}", Text(dev.State, 51, 16), cmd[102] == 0 ? "applied" : "reset");
        Answer(dev, 3, from);
    }

    static void Answer(Device d, byte code, IPEndPoint to)
    {
        byte[] reply = (byte[])d.State.Clone();
        reply[20] = code;
        if (d.Type > 3)
        {
            byte[] key = { 46, 46, 46, (byte)new Random().Next(256) };
            byte[] cipher = Aes(key, reply.Skip(16).Take(492).Concat(new byte[20]).ToArray(), true);
            key.CopyTo(reply, 16);
            Array.Copy(cipher, 0, reply, 20, 492);
        }
        d.Socket.Send(reply, reply.Length, to);
    }

    static byte[] Aes(byte[] rnd, byte[] data, bool encrypt)
    {
        using (SHA256 sha = SHA256.Create())
        using (Aes aes = System.Security.Cryptography.Aes.Create())
        {
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.None;
            aes.Key = sha.ComputeHash(rnd);
            aes.IV = aes.Key.Take(16).ToArray();
            ICryptoTransform t = encrypt ? aes.CreateEncryptor() : aes.CreateDecryptor();
            return t.TransformFinalBlock(data, 0, data.Length);
        }
    }

    static string Text(byte[] b, int offset, int count)
    {
        return Encoding.ASCII.GetString(b, offset, count).TrimEnd('\0');
    }
}
