using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using NORLETO.Axiom.Devices.Discovery;
using NORLETO.Device.Locator;
using Xunit;

namespace NORLETO.Tests
{
    // Runs the main window against the device stand-in from stubs/, inside the test's private
    // network namespace.
    public class SearchTests : IDisposable
    {
        private static readonly string Root = System.IO.Path.GetFullPath(System.IO.Path.GetDirectoryName(typeof(SearchTests).Assembly.Location) + "/../../../../");
        private readonly Process standIn = Process.Start(new ProcessStartInfo("mono",
            Root + "stubs/DeviceStandIn/bin/Release/net48/DeviceStandIn.exe " + Root + "stubs/DeviceStandIn/devices.txt") { UseShellExecute = false });

        public SearchTests() { System.Threading.Thread.Sleep(1500); }

        public void Dispose() { standIn.Kill(); }

        private static T Find<T>(Form f, string name) where T : Control { return (T)f.Controls.Find(name, true)[0]; }

        private static void Pump(int ms)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ms) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
        }

        [Fact]
        public void AllNetworksListsControllersAndAccessories()
        {
            var form = new MainForm();
            form.Show();
            Assert.StartsWith("NORLETO IP Locator (ver ", form.Text);
            Assert.Contains("127.0.0.1", Find<TextBox>(form, "textBox1").Text);
            Find<Button>(form, "button1").PerformClick();
            Pump(3500);
            var grid = Find<DataGridView>(form, "dataGridView1");
            var devices = grid.Rows.Cast<DataGridViewRow>().Select(r => (IPDevice)r.Tag).ToList();
            Assert.Equal(7, devices.Count);
            Assert.Equal(7, devices.Select(d => d.MacAddress).Distinct().Count());
            var n3 = grid.Rows.Cast<DataGridViewRow>().Single(r => ((IPDevice)r.Tag).DeviceType == eDeviceType.Norleto3);
            Assert.Equal("edit", n3.Cells[8].Value);
            var others = Find<DataGridView>(form, "dgvOtherDevices");
            Assert.Equal("Serial Hub", others.Rows.Cast<DataGridViewRow>().Single().Cells[1].Value);
            form.Close();
        }
    }
}
