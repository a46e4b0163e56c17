/*
 * Checks how IPDevice parses a discovery reply of each device type and how it lays out the command
 * block it builds. It also checks that LocalUdpListener takes no reply after Stop, and the newest
 * firmware name. Reply builds a 512-byte reply with known values at fixed offsets, and the tests
 * work in both directions with the Encrypt_Aes and Decrypt_Aes helpers. The assembly attribute
 * runs test classes one after another, as they bind fixed loopback ports and open forms.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using NORLETO.Axiom.Devices.Discovery;
using NORLETO.Axiom.Devices.Discovery.Protocols;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NORLETO.Tests
{
    public class ProtocolTests
    {
        // A reply laid out as NORLETO_Protocol documents it, encrypted from NORLETO4 on.
        internal static byte[] Reply(string header, bool encrypted)
        {
            byte[] plain = new byte[512];
            Encoding.ASCII.GetBytes(header).CopyTo(plain, 0);
            plain[20] = 1;
            new byte[] { 0, 0x1A, 2, 3, 4, 5 }.CopyTo(plain, 21);
            new byte[] { 127, 0, 0, 9 }.CopyTo(plain, 27);
            Encoding.ASCII.GetBytes("Door A").CopyTo(plain, 51);
            plain[102] = 0x1F;
            new byte[] { 0x1F, 0x90 }.CopyTo(plain, 103);
            Encoding.ASCII.GetBytes("None,LIF,RSI").CopyTo(plain, 115);
            plain[288] = 7; plain[328] = 1; plain[332] = 0x1F; plain[333] = 0x91; plain[396] = 3;
            if (!encrypted) return plain;
            // In the encrypted layout the first 16 bytes stay plain and the 4-byte key sits at 16.
            // After it, at 20, come 492 ciphertext bytes encrypted from plain offset 16 on.
            byte[] key = { 46, 46, 46, 9 };
            byte[] body = new byte[512];
            Array.Copy(plain, 16, body, 0, 492);
            byte[] cipher = NORLETO4_Protocol.Encrypt_Aes(body, key);
            byte[] raw = new byte[512];
            Array.Copy(plain, raw, 16);
            key.CopyTo(raw, 16);
            Array.Copy(cipher, 0, raw, 20, 492);
            return raw;
        }

        [Fact]
        public void EachTypeParsesItsReply()
        {
            var types = new[] { "CHIYU TECH INC.", "NORLETO ACCESS.....", "NORLETO ACCESS2....", "NORLETO ACCESS3....",
                "NORLETO ACCESS4....", "NORLETO ACCESS5....", "NORLETO ACCESS6....", "NORLETO ACCESS7...." };
            // Index t is cast to eDeviceType, so the list order must match the enum. Indexes above
            // 3 get encrypted replies.
            for (int t = 0; t < types.Length; t++)
            {
                var d = new IPDevice(null, Reply(types[t], t > 3), "127.0.0.1");
                Assert.Equal((eDeviceType)t, d.DeviceType);
                Assert.Equal(1, d.ResponseCode[0]);
                Assert.Equal("00-1A-02-03-04-05", d.MacAddress);
                Assert.Equal("127.0.0.9", d.IP);
                Assert.Equal("Door A", d.DeviceName);
                Assert.Equal(8080, d.HostPort);
                Assert.Equal("RSI", d.ApplicationsList[0][2]);
                // Each later field reads as zero or false for older types, even though the reply
                // carries it.
                Assert.Equal(t >= 3, d.DHCP);
                Assert.Equal(t >= 4 ? 7 : 0, d.DnsUpdate[0]);
                Assert.Equal(t >= 5 ? 8081 : 0, d.IsAlivePort);
                Assert.Equal(t >= 6, d.TwoDoor);
                Assert.Equal(t >= 7 ? 3 : 0, d.numOfRSIHubs);
            }
        }

        [Fact]
        public void CommandsCarryTheirFields()
        {
            var d = new IPDevice(null, Reply("NORLETO ACCESS7....", true), "127.0.0.1");
            d.IP = "127.0.0.20"; d.Password = "pw"; d.TwoDoor = false;
            d.RSIConfig = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            // The command is 500 bytes: 16 plain, the 4-byte key at 16, and 480 bytes of
            // ciphertext that are decrypted back into cmd at offset 16.
            byte[] raw = d.GenerateCommandData();
            Assert.Equal(500, raw.Length);
            byte[] cmd = new byte[496];
            Array.Copy(raw, cmd, 16);
            Array.Copy(NORLETO4_Protocol.Decrypt_Aes(raw.Skip(20).ToArray(), raw.Skip(16).Take(4).ToArray()), 0, cmd, 16, 480);
            Assert.Equal("NORLETO ACCESS7", Encoding.ASCII.GetString(cmd, 0, 15));
            // Command offsets differ from reply offsets: the IP sits at 26 here, not 27.
            Assert.Equal(new byte[] { 127, 0, 0, 20 }, cmd.Skip(26).Take(4));
            Assert.Equal("pw", Encoding.ASCII.GetString(cmd, 42, 2));
            Assert.Equal(new byte[] { 0x1F, 0x90 }, cmd.Skip(90).Take(2));
            Assert.Equal(0x0F, cmd[104]);
            Assert.Equal(7, cmd[108]);
            Assert.Equal(new byte[] { 0x1F, 0x91 }, cmd.Skip(152).Take(2));
            Assert.Equal(16, cmd[215]);
            Assert.Equal(3, cmd[216]);
        }

        [Fact]
        public void AStopRightAfterStartEndsTheListening()
        {
            var listener = new LocalUdpListener("127.0.0.1", 5060);
            int detected = 0;
            listener.OnDeviceDetected += d => detected++;
            listener.Start();
            listener.Stop();
            // Gives a listening loop that ignored Stop time to be running before the reply is
            // sent. A valid unencrypted reply on 5060 would then raise OnDeviceDetected.
            System.Threading.Thread.Sleep(300);
            byte[] reply = Reply("NORLETO ACCESS3....", false);
            using (var device = new UdpClient()) device.Send(reply, reply.Length, new IPEndPoint(IPAddress.Loopback, 5060));
            System.Threading.Thread.Sleep(300);
            Assert.Equal(0, detected);
        }

        [Fact]
        public void FirmwareVersionIsTheNewestType()
        {
            Assert.Equal("Norleto7", IProtocol.FirmwareVersion());
        }
    }
}
