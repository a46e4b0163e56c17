using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using NORLETO.Device.Locator.UI;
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
            string firmware = Path.Combine(dir, "firmware.norleto"), received = Path.Combine(dir, "received.bin");
            byte[] data = new byte[3000];
            new Random(5).NextBytes(data);
            File.WriteAllBytes(firmware, data);
            File.Delete(received);
            var panel = Process.Start(new ProcessStartInfo("mono", string.Join(" ", Root + "stubs/PanelStandIn/bin/Release/net48/PanelStandIn.exe",
                "127.0.0.1", "5070", received)) { UseShellExecute = false });
            try
            {
                System.Threading.Thread.Sleep(1500);
                var form = new FirmwareUpgradeForm();
                form.Show();
                Find<TextBox>(form, "txtIP").Text = "127.0.0.1";
                Find<TextBox>(form, "txtAddress").Text = "1";
                Find<TextBox>(form, "txtFile").Text = firmware;

                var message = NextMessage();
                Find<TextBox>(form, "txtPort").Text = "0";
                Find<Button>(form, "btnUpgrade").PerformClick();
                Assert.Equal("Port invalid must be between 1 and 65535", message());

                Find<TextBox>(form, "txtPort").Text = "5070";
                Find<Button>(form, "btnUpgrade").PerformClick();
                var display = Find<ListBox>(form, "lstDisplay");
                var sw = Stopwatch.StartNew();
                while (Find<Button>(form, "btnUpgrade").Enabled == false && sw.ElapsedMilliseconds < 20000) Pump(100);
                Assert.Equal("Firmware upgrade completed Successfully!", display.Items[0]);
                Assert.Equal(data, File.ReadAllBytes(received));
                form.Close();
            }
            finally { panel.Kill(); }
        }
    }
}
