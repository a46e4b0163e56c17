/*
 * Drives FirmwareUpgradeForm through its text boxes and Upgrade button, and judges each run by the
 * first line of lstDisplay. The success test starts the panel program under mono on port 5070 and
 * compares the image it writes at the verify command with the random firmware. The failure test
 * uses a port with no listener, and in-process listeners from Panel that answer one command
 * wrongly or hang up. Find, Pump and NextMessage come from SearchTests through the static using.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using NORLETO.Device.Locator.UI;
using NORLETOCommunicationLibrary;
using Xunit;
using static NORLETO.Tests.SearchTests;

namespace NORLETO.Tests
{
    // Runs the firmware upgrade form against the panel stand-in from stubs/, on loopback.
    public class FirmwareUpgradeTests
    {
        [Fact]
        public void UpgradeSendsTheFileAndRefusesPortZero()
        {
            string dir = Path.GetDirectoryName(typeof(FirmwareUpgradeTests).Assembly.Location);
            // Both files sit beside the test assembly. Deleting received first means only this
            // run's verify command can make the final comparison pass.
            string firmware = Path.Combine(dir, "firmware.norleto"), received = Path.Combine(dir, "received.bin");
            byte[] data = new byte[3000];
            new Random(5).NextBytes(data);
            File.WriteAllBytes(firmware, data);
            File.Delete(received);
            // The third argument is the file the panel writes the received image to.
            var panel = Process.Start(new ProcessStartInfo("mono", string.Join(" ", Root + "stubs/PanelStandIn/bin/Release/net48/PanelStandIn.exe",
                "127.0.0.1", "5070", received)) { UseShellExecute = false });
            try
            {
                // Nothing checks that the process is listening yet; the pause gives it time to
                // bind before the form connects.
                Thread.Sleep(1500);
                var form = new FirmwareUpgradeForm();
                form.Show();
                Find<TextBox>(form, "txtIP").Text = "127.0.0.1";
                Find<TextBox>(form, "txtAddress").Text = "1";
                Find<TextBox>(form, "txtFile").Text = firmware;

                // NextMessage is armed before the click because the message box is modal, and
                // PerformClick returns only after the timer has closed it.
                var message = NextMessage();
                Find<TextBox>(form, "txtPort").Text = "0";
                Find<Button>(form, "btnUpgrade").PerformClick();
                Assert.Equal("Port invalid must be between 1 and 65535", message());

                Assert.Equal("Firmware upgrade completed Successfully!", Upgrade(form, 5070, firmware));
                // The panel writes the file only at the verify command, so equal bytes show that
                // every packet landed at its offset and verification was reached.
                Assert.Equal(data, File.ReadAllBytes(received));
                form.Close();
            }
            finally { panel.Kill(); }
        }

        // Upgrades from file through the port, waits for the Upgrade button to come back and
        // returns the first line shown.
        private static object Upgrade(Form form, int port, string file)
        {
            Find<TextBox>(form, "txtPort").Text = port.ToString();
            Find<TextBox>(form, "txtFile").Text = file;
            Find<Button>(form, "btnUpgrade").PerformClick();
            // Polls the button every 100 ms while pumping messages, up to 20 s. If the button is
            // never disabled, the loop ends at once.
            var sw = Stopwatch.StartNew();
            while (Find<Button>(form, "btnUpgrade").Enabled == false && sw.ElapsedMilliseconds < 20000) Pump(100);
            return Find<ListBox>(form, "lstDisplay").Items[0];
        }

        // A panel on loopback that answers as the panel stand-in does, except that it answers
        // command with codes; a 0 among them hangs up.
        private static void Panel(int port, byte command, params byte[] codes)
        {
            // Started before the thread, so a connect that comes early waits in the listen backlog
            // instead of being refused.
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                using (var client = listener.AcceptTcpClient())
                {
                    // Stopping after the first accept serves exactly one connection.
                    listener.Stop();
                    var stream = client.GetStream();
                    var reader = new BinaryReader(stream);
                    for (byte[] head; (head = reader.ReadBytes(3)).Length == 3;)
                    {
                        reader.ReadBytes(head[2] + 4);
                        // Panel(5073, 0x61, 0x86) answers each firmware packet 0x86 instead of
                        // 0x85. Panel(5072, 0x60, 0x81, 0) sends 0x81 and hangs up where 0x8A
                        // would follow.
                        byte[] answer = head[1] == command ? codes : head[1] == 0x60 ? new byte[] { 0x81, 0x8A }
                            : head[1] == 0x61 ? new byte[] { 0x85 } : head[1] == 0x62 ? new byte[] { 0x81, 0x8C } : new byte[] { 0x81 };
                        foreach (byte code in answer)
                        {
                            if (code == 0) return;
                            byte[] frame = { head[0], code, 0 };
                            // Each answer is the address, the code and a zero count plus the
                            // 4-byte checksum, seven bytes in all.
                            stream.Write(frame.Concat(new AxiomCRC().GetCRCALL(frame)).ToArray(), 0, 7);
                        }
                    }
                }
            }) { IsBackground = true }.Start();
        }

        [Fact]
        public void AFailedUpgradeIsReportedAndTheButtonComesBack()
        {
            string dir = Path.GetDirectoryName(typeof(FirmwareUpgradeTests).Assembly.Location), firmware = Path.Combine(dir, "firmware.norleto");
            File.WriteAllBytes(firmware, new byte[500]);
            var form = new FirmwareUpgradeForm();
            form.Show();
            Find<TextBox>(form, "txtIP").Text = "127.0.0.1";
            Find<TextBox>(form, "txtAddress").Text = "1";

            // The file does not exist, so the first line names its path.
            Assert.Contains("missing.norleto", (string)Upgrade(form, 5071, Path.Combine(dir, "missing.norleto")));
            // Nothing listens on 5071, so the connection fails.
            Assert.Equal("No response! Upgrade Failed!", Upgrade(form, 5071, firmware));
            Panel(5072, 0x60, 0x81, 0);
            Assert.Equal("No response! Upgrade Failed!", Upgrade(form, 5072, firmware));
            Panel(5073, 0x61, 0x86);
            Assert.Equal("No response! Upgrade Failed!", Upgrade(form, 5073, firmware));
            Panel(5074, 0x62, 0x81, 0);
            Assert.Equal("No response! Upgrade Failed!", Upgrade(form, 5074, firmware));
            form.Close();
        }
    }
}
