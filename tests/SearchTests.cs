/*
 * Holds the WinForms helpers that FirmwareUpgradeTests also uses, and the search and edit tests of
 * MainForm and RouterWindow. Each test gets a new instance. Its field initializer starts the
 * device program under mono with devices.txt, its constructor then waits 1.5 s, and Dispose kills
 * it. PerformClick and modal dialogs block the test thread, so When polls open forms from a
 * Windows Forms timer, whose ticks still run inside the nested modal loop, and acts on the dialog
 * there. Search, Edit and Pump wait fixed times for device answers to reach the grids.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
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
        /// <summary>
        /// GetFullPath folds the four ".." steps, so an assembly in /r/a/b/c/d yields /r/, the
        /// folder holding stubs/.
        /// </summary>
        internal static readonly string Root = System.IO.Path.GetFullPath(System.IO.Path.GetDirectoryName(typeof(SearchTests).Assembly.Location) + "/../../../../");
        private readonly Process standIn = Process.Start(new ProcessStartInfo("mono",
            Root + "stubs/DeviceStandIn/bin/Release/net48/DeviceStandIn.exe " + Root + "stubs/DeviceStandIn/devices.txt") { UseShellExecute = false });

        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own device process and this
        /// pause, which lets the process bind before the search.
        /// </summary>
        public SearchTests() { System.Threading.Thread.Sleep(1500); }

        // Closing the main window ends the thread's message loop (Application.ExitThread); DoEvents
        // takes that quit message, which would otherwise end the next test's first modal dialog.
        public void Dispose() { standIn.Kill(); Application.DoEvents(); }

        /// <summary>
        /// Searches nested controls too. Throws when no control has the name, or when it isn't a T.
        /// </summary>
        internal static T Find<T>(Form f, string name) where T : Control { return (T)f.Controls.Find(name, true)[0]; }

        internal static void Pump(int ms)
        {
            var sw = Stopwatch.StartNew();
            // DoEvents runs pending timer ticks and UI callbacks; the 10 ms sleep keeps the wait
            // from spinning.
            while (sw.ElapsedMilliseconds < ms) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
        }

        // Runs act, from a timer, on the first open form that match accepts: a modal dialog opened
        // after this call is filled and closed by it.
        internal static void When(Func<Form, bool> match, Action<Form> act)
        {
            // A Windows Forms timer ticks on the UI thread through whatever message loop is
            // running, including a dialog's modal loop that blocks the caller.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(match);
                if (f == null) return;
                // Stopped before act, so that if act opens another modal loop, this timer cannot
                // fire again there.
                timer.Stop();
                act(f);
            };
            timer.Start();
        }

        // Closes the next message box; the function returns its text.
        internal static Func<string> NextMessage()
        {
            string text = null;
            When(f => f.GetType().Name == "MessageBoxForm", f =>
            {
                // Reads the box's private text field by reflection; the form type is matched by
                // name only.
                text = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                f.Close();
            });
            // The returned function yields null if no message box has shown by the time it is
            // called.
            return () => text;
        }

        // Shows the window and searches all networks, or the typed address.
        private static T Search<T>(T form, string address) where T : MainForm
        {
            form.Show();
            if (address != null)
            {
                // Single-device search takes its address from cboNetwork once rbSearchSingleDevice
                // is checked.
                Find<RadioButton>(form, "rbSearchSingleDevice").Checked = true;
                Find<ComboBox>(form, "cboNetwork").Text = address;
            }
            Find<Button>(form, "button1").PerformClick();
            // Replies are awaited for a fixed 3.5 s rather than watched for.
            Pump(3500);
            return form;
        }

        private static DataGridViewRow[] Rows(Form form, string grid = "dataGridView1")
        {
            return Find<DataGridView>(form, grid).Rows.Cast<DataGridViewRow>().ToArray();
        }

        // Clicks the edit cell of the named device's row while the last row is selected, fills
        // the window that opens, presses OK (or the named button) and waits for the answer.
        private static DataGridViewRow Edit(MainForm form, string name, Action<Form> fill, string button = "btnOK")
        {
            var grid = Find<DataGridView>(form, "dataGridView1");
            var row = Rows(form).Single(r => (string)r.Cells["DeviceName"].Value == name);
            grid.Rows[grid.Rows.Count - 1].Selected = true;
            When(f => f is IPDeviceWindow, f =>
            {
                fill(f);
                Find<Button>(f, button).PerformClick();
            });
            // Column 8 is the edit column, whose cells read "edit". The reflected OnCellClick
            // opens the window, which the When above fills and closes, and Pump then waits 1 s for
            // the device's answer.
            typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid, new object[] { new DataGridViewCellEventArgs(8, row.Index) });
            Pump(1000);
            return row;
        }

        [Fact]
        public void AllNetworksListsControllersAndAccessories()
        {
            var form = Search(new MainForm(), null);
            Assert.StartsWith("NORLETO IP Locator (ver ", form.Text);
            Assert.Contains("127.0.0.1", Find<TextBox>(form, "textBox1").Text);
            var devices = Rows(form).Select(r => (IPDevice)r.Tag).ToList();
            // Seven rows with seven distinct MAC addresses show that no device is listed twice.
            Assert.Equal(7, devices.Count);
            Assert.Equal(7, devices.Select(d => d.MacAddress).Distinct().Count());
            var n3 = Rows(form).Single(r => ((IPDevice)r.Tag).DeviceType == eDeviceType.Norleto3);
            Assert.Equal("edit", n3.Cells[8].Value);
            // The accessory goes to the second grid, dgvOtherDevices, as its only row.
            Assert.Equal("Serial Hub", Rows(form, "dgvOtherDevices").Single().Cells[1].Value);
            form.Close();
        }

        [Fact]
        public void DeviceIpSearchListsThatDeviceAloneAndRefusesAnInvalidAddress()
        {
            var form = Search(new MainForm(), "127.0.0.12");
            Assert.Equal("Back Door", Rows(form).Single().Cells["DeviceName"].Value);
            var message = NextMessage();
            // A three-part address is refused with a message box, and the grid is left empty.
            Find<ComboBox>(form, "cboNetwork").Text = "127.0.0";
            Find<Button>(form, "button1").PerformClick();
            Assert.Equal("please enter a valid IP address and try again", message());
            Assert.Empty(Rows(form));
            form.Close();
        }

        [Fact]
        public void Norleto3EditIsConfirmedWithTheRightPasswordAndRefusedWithAWrongOne()
        {
            var form = Search(new MainForm(), null);
            string shown = null;
            var row = Edit(form, "Office", f =>
            {
                shown = Find<TextBox>(f, "txtDeviceName").Text;
                Find<TextBox>(f, "txtDeviceName").Text = "Office 2";
                Find<TextBox>(f, "txtIPAddress").Text = "127.0.0.23";
                Find<TextBox>(f, "txtPassword").Text = "admin";
            });
            Assert.Equal("Office", shown);
            Assert.Equal("changes confirmed", row.Cells["Status"].Value);
            Assert.Equal("Office 2", row.Cells["DeviceName"].Value);
            Assert.Equal("127.0.0.23", row.Cells["IP"].Value);

            // The row now carries the new name, so the second edit finds it as "Office 2".
            row = Edit(form, "Office 2", f => Find<TextBox>(f, "txtPassword").Text = "wrong");
            Assert.Equal("incorrect password", row.Cells["Status"].Value);
            form.Close();
        }

        [Fact]
        public void Norleto4EditIsConfirmed()
        {
            var form = Search(new MainForm(), null);
            var row = Edit(form, "Store", f => Find<TextBox>(f, "txtPassword").Text = "admin");
            // This type answers an edit with a status asking for a refresh, unlike Norleto3's
            // plain confirmation.
            Assert.Equal("changes confirmed - refresh required", row.Cells["Status"].Value);
            form.Close();
        }

        [Fact]
        public void KeepAliveTwoDoorAndRsiTableComeBackInTheReply()
        {
            var form = Search(new MainForm(), null);
            var row = Edit(form, "Garage", f =>
            {
                Find<CheckBox>(f, "chkIsAlive").Checked = true;
                Find<TextBox>(f, "txtAlivPort").Text = "9000";
                string[] address = { "127", "0", "0", "5" };
                for (int i = 0; i < 4; i++) Find<TextBox>(f, "txtAlivIP" + (i + 1)).Text = address[i];
                Find<TextBox>(f, "txtPassword").Text = "admin";
            });
            // row.Tag holds the device object the grid shows, and its fields must carry the edited
            // values after the answer.
            Assert.Equal(9000, ((IPDevice)row.Tag).IsAlivePort);
            Assert.Equal(new byte[] { 127, 0, 0, 5 }, ((IPDevice)row.Tag).IsAliveIp);

            row = Edit(form, "Gate", f =>
            {
                Find<CheckBox>(f, "chk2Door").Checked = true;
                Find<TextBox>(f, "txtPassword").Text = "admin";
            });
            Assert.True(((IPDevice)row.Tag).TwoDoor);

            // Registered before Edit because the RSI table dialog opens from within the fill
            // action, through btnSetRSITable. That happens inside the device window's modal loop,
            // where only this already running timer can reach it.
            When(f => f is frmSetRSITable, f =>
            {
                Find<TextBox>(f, "txtTable").Text = string.Join(" ", Enumerable.Range(1, 16));
                Find<NumericUpDown>(f, "numHubs").Value = 2;
                Find<Button>(f, "btnOK").PerformClick();
            });
            row = Edit(form, "Lab", f =>
            {
                Find<TextBox>(f, "txtPassword").Text = "admin";
                Find<Button>(f, "btnSetRSITable").PerformClick();
            });
            Assert.Equal(Enumerable.Range(1, 16).Select(i => (byte)i), ((IPDevice)row.Tag).RSIConfig);
            Assert.Equal(2, ((IPDevice)row.Tag).numOfRSIHubs);
            form.Close();
        }

        [Fact]
        public void AnInvalidIpInTheWindowShowsItsErrorAndKeepsTheWindowOpen()
        {
            var form = Search(new MainForm(), null);
            var message = NextMessage();
            bool open = false;
            // Edit presses btnCancel here. The fill action clicks OK itself, the bad address
            // raises the message box that NextMessage closes, and the window must still be open
            // afterwards.
            var row = Edit(form, "Lab", f =>
            {
                Find<TextBox>(f, "txtIPAddress").Text = "127.0.0.300";
                Find<Button>(f, "btnOK").PerformClick();
                open = f.Visible && f.DialogResult == DialogResult.None;
            }, "btnCancel");
            Assert.Equal("invalid IP address", message());
            Assert.True(open);
            // Cancelling leaves the status at the device type the search showed.
            Assert.Equal("(Norleto7)", row.Cells["Status"].Value);
            form.Close();
        }

        [Fact]
        public void RouterWindowFindsANorleto3DeviceAtATypedAddressAndSendsItsEdit()
        {
            // Search accepts any MainForm, so RouterWindow, derived from it, reuses the same
            // controls and helpers.
            var form = Search(new RouterWindow(), "127.0.0.13");
            Assert.Equal("Office", Rows(form).Single().Cells["DeviceName"].Value);
            var row = Edit(form, "Office", f => Find<TextBox>(f, "txtPassword").Text = "admin");
            Assert.Equal("changes confirmed", row.Cells["Status"].Value);
            form.Close();
        }
    }
}
