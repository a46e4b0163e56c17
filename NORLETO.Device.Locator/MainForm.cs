/*
 * Finds devices on the local networks by UDP broadcast and lists them in two grids, keyed by MAC
 * address. On load it reads the network cards, creates one LocalUdpListener per card and fills the
 * network combo. The Search button starts the listeners and sends one discovery command per
 * selected device family; timer1 turns the button back on. Replies come in through
 * udpListener_OnDeviceDetected and are moved onto the UI thread: type Others goes to
 * dgvOtherDevices and every other type goes to dataGridView1. The Edit Mode cell opens a dialog
 * for the device's type, sends its command data, and UpdateDevice applies the device's
 * confirmation. Each row's Tag holds its IPDevice, and dataGridView1.Tag holds the last edited
 * device until a confirmation uses it.
 */
using NORLETO.Axiom.Devices.Discovery;
using NORLETO.Axiom.Devices.Discovery.Protocols;
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Configuration;

namespace NORLETO.Device.Locator
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Used with Invoke so UpdateDataGridView and UpdateOtherGridView can call themselves again
        /// on the grid's UI thread.
        /// </summary>
        private delegate void UpdateDataGridViewDelegate(IPDevice ipDevice);

        /// <summary>
        /// One listener per network card. They are created in MainForm_Load, started by Start, used
        /// to send edits in dataGridView1_CellClick and stopped in MainForm_FormClosed.
        /// </summary>
        protected List<LocalUdpListener> mUdpListeners = new List<LocalUdpListener>();
        /// <summary>
        /// Null until MainForm_Load sets it. Start checks for null and for an empty list before it
        /// broadcasts.
        /// </summary>
        private List<NetworkCard> mNetworkCards;

        public MainForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any exception stops the remaining setup steps and is shown in a message box. If
        /// GetAllAddresses throws, for example, no listeners are created and the timer interval is
        /// left unset.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Keeps the designer from enumerating networks or creating sockets while it hosts the
            // form.
            if (DesignMode)
                return;
            try
            {
                Text = String.Format("{0} (ver {1})", Text,System.Windows.Forms.Application.ProductVersion);
                toolTip1.SetToolTip(this.rbSearchSingleDevice, "enter *.*.*.0, for example 203.0.113.0\n to broadcast to all devices on a specified network");
                FormClosed += new FormClosedEventHandler(MainForm_FormClosed);
                InitializeDataGridView();
                InitializeDataGridView2();
                // Both grids get their columns first, so the Resize handler and the listener
                // callbacks always find the columns they index.
                mNetworkCards = DevicesDiscoveryService.GetAllAddresses();
                if (mNetworkCards.Count > 0)
                {
                    mNetworkCards.ForEach(x =>
                    {
                        string[] octets = x.IP.Split('.');
                        cboNetwork.Items.Add(string.Format("{0}.{1}.{2}.0", octets[0], octets[1], octets[2]));
                    });
                    // Only runs when at least one card exists. Setting SelectedIndex on an empty
                    // combo would throw.
                    cboNetwork.SelectedIndex = 0;
                }

                // The read-only log box gets each card's description and IP, with a blank line
                // between cards.
                StringBuilder sb = new StringBuilder("Networks:" + Environment.NewLine);
                mNetworkCards.ForEach(x =>
                {
                    sb.Append(x.Description + Environment.NewLine);
                    sb.Append(x.IP + Environment.NewLine);
                    sb.Append(Environment.NewLine);

                    // The listener is only created and wired here. It does not receive or send
                    // anything until Start calls Start on it.
                    var udp = new LocalUdpListener(x.IP, 5050);
                    udp.OnDeviceDetected += new DeviceDetectedDelegate(udpListener_OnDeviceDetected);
                    mUdpListeners.Add(udp);
                });
                textBox1.Text = sb.ToString();

                // Shows the last write time of the executable file, so it changes whenever the
                // file is replaced.
                var dt = new FileInfo(Assembly.GetExecutingAssembly().Location).LastWriteTime;

                textBox1.AppendText(Environment.NewLine + string.Format("build date: {0:yyyy MM dd: HH mm ss}", dt));
                textBox1.AppendText(Environment.NewLine + string.Format("firmware: {0}", IProtocol.FirmwareVersion()));
                // Hooked after InitializeDataGridView has already called MainForm_Resize once, so
                // the first resize event always finds the columns in place.
                Resize += new EventHandler(MainForm_Resize);
                logWindowToolStripMenuItem.Visible = false;

                // The interval also decides in button1_Click whether the button is disabled while
                // a search runs.
                timer1.Interval = LocalUdpListener.GetBroadcastTimeout();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Sizes only dataGridView1's columns. The last column gets 60 and column 0 gets 45. When
        /// the grid is wider than 200, the columns in between share the rest. Too few columns make
        /// the indexing or the division throw, and the exception is swallowed.
        /// </summary>
        void MainForm_Resize(object sender, EventArgs e)
        {
            try
            {
                int iColCount = dataGridView1.Columns.Count;
                dataGridView1.Columns[iColCount - 1].Width = 60;
                if (dataGridView1.Width > 200)
                {
                    for (int i = 1; i < iColCount - 1; i++)
                    {
                        // Worked example with 10 columns and width 729: (729 - 60 - 60) / 8 - 5 =
                        // 76 - 5 = 71. Integer division applies, and columns 1 to 8 each get 71,
                        // including the Edit Mode button column.
                        dataGridView1.Columns[i].Width = (dataGridView1.Width - 60 - dataGridView1.Columns[iColCount - 1].Width) / (iColCount - 2) - 5;
                    }
                }
                dataGridView1.Columns[0].Width = 45;
            }
            catch
            { }
        }

        /// <summary>
        /// Listeners are stopped in list order. An exception from one Stop skips the remaining
        /// listeners and the ExitThread call.
        /// </summary>
        void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                mUdpListeners.ForEach(x => { x.Stop(); });
                // Ends the message loop of this thread, so the application leaves Application.Run.
                System.Windows.Forms.Application.ExitThread();
            }
            catch
            { }
        }

        /// <summary>
        /// Column order matters. Index 8 is the Edit Mode button and index 9 is Status, and the
        /// click handler, AddDevice and CellFormatting use those indexes.
        /// </summary>
        private void InitializeDataGridView()
        {
            dataGridView1.CellClick += new DataGridViewCellEventHandler(dataGridView1_CellClick);

            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            dataGridView1.MultiSelect = false;

            dataGridView1.Columns.Add("Index", "Index");
            dataGridView1.Columns.Add("DeviceName", "Device Name");
            dataGridView1.Columns.Add("Location", "Location");
            dataGridView1.Columns.Add("ModelName", "Model Name");
            dataGridView1.Columns.Add("IP", "IP Address");
            dataGridView1.Columns.Add("SubnetMask", "Subnet Mask");
            dataGridView1.Columns.Add("Gateway", "Gateway");
            dataGridView1.Columns.Add("MACAddress", "MAC Address");
            // A button column added as an object, so its header text and width are set here and
            // not through Columns.Add(name, header).
            DataGridViewButtonColumn edit = new DataGridViewButtonColumn();
            edit.Width = 60;
            edit.HeaderText = "Edit Mode";
            dataGridView1.Columns.Add(edit);
            dataGridView1.Columns.Add("Status", "Status");
            // Sizes the columns at once, because the Resize hook is only added later in
            // MainForm_Load.
            MainForm_Resize(null, null);
        }

        /// <summary>
        /// Same first eight columns as the controller grid, but index 8 is a connect button and
        /// there is no Status column.
        /// </summary>
        private void InitializeDataGridView2()
        {
            dgvOtherDevices.CellClick += new DataGridViewCellEventHandler(dgvOtherDevices_CellClick);
            dgvOtherDevices.AllowUserToAddRows = false;
            dgvOtherDevices.RowHeadersVisible = false;
            dgvOtherDevices.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            dgvOtherDevices.MultiSelect = false;

            dgvOtherDevices.Columns.Add("Index", "Index");
            dgvOtherDevices.Columns.Add("DeviceName", "Device Name");
            dgvOtherDevices.Columns.Add("Location", "Location");
            dgvOtherDevices.Columns.Add("ModelName", "Model Name");
            dgvOtherDevices.Columns.Add("IP", "IP Address");
            dgvOtherDevices.Columns.Add("SubnetMask", "Subnet Mask");
            dgvOtherDevices.Columns.Add("Gateway", "Gateway");
            dgvOtherDevices.Columns.Add("MACAddress", "MAC Address");
            DataGridViewButtonColumn edit = new DataGridViewButtonColumn();
            edit.Width = 60;
            edit.HeaderText = "connect";
            dgvOtherDevices.Columns.Add(edit);
        }

        /// <summary>
        /// Column 8 is the connect button. A click opens the device IP as an http URL with the
        /// shell's default handler. Header clicks (RowIndex -1) are ignored.
        /// </summary>
        void dgvOtherDevices_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex == 8)
            {
                var device = (IPDevice)dgvOtherDevices.Rows[e.RowIndex].Tag;
                System.Diagnostics.Process.Start(string.Format("http://{0}", device.IP));
            }
        }

        /// <summary>
        /// Opens the edit dialog for the row's device and sends the result as a command. The row
        /// then shows a waiting status until UpdateDevice handles the device's reply. Any
        /// exception, including a null IP cell, ends in the message box at the bottom.
        /// </summary>
        protected virtual void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.RowIndex >= 0 && e.ColumnIndex == 8)
                {
                    IPDevice device = IPDevice.Copy((IPDevice)dataGridView1.Rows[e.RowIndex].Tag);
                    // When the tag has no IP, the value shown in the IP Address column (index 4)
                    // is used.
                    if (string.IsNullOrEmpty(device.IP))
                        device.IP = dataGridView1.Rows[e.RowIndex].Cells[4].Value.ToString();
                    IPDeviceWindow window;
                    // Chooses the dialog by device type. Types not listed, such as plain Norleto,
                    // get the base IPDeviceWindow.
                    switch (device.DeviceType)
                    {
                        case eDeviceType.Norleto2System:
                            window = new Norleto2DeviceWindow();
                            break;
                        case eDeviceType.Norleto3System:
                            window = new Norleto3DeviceWindow();
                            break;
                        case eDeviceType.Norleto5:
                            window = new Norleto5DeviceWindow();
                            break;
                        case eDeviceType.Norleto6:
                            window = new Norleto6DeviceWindow();
                            break;
                        case eDeviceType.Norleto7:
                            window = new Norleto7DeviceWindow();
                            break;
                        default:
                            window = new IPDeviceWindow();
                            break;
                    }

                    // Saved because the dialog can change the device's IP. The old address is
                    // restored after sending and the new one is kept in NewIP.
                    var preIp = device.IP;

                    window.Device = device;
                    // Only OK sends anything. Cancel leaves the row and both Tags unchanged.
                    if (window.ShowDialog() == DialogResult.OK)
                    {
                        // Finds the card on the same /24 as the address the device replied from.
                        // With no match, the command goes out through every listener and each
                        // send's failure is ignored.
                        var udp = GetListener(device.SourceIp);
                        if (udp == null)
                        {
                            foreach (LocalUdpListener listener in mUdpListeners)
                            {
                                try
                                {
                                    listener.Send(null, window.Device.GenerateCommandData());
                                }
                                catch
                                { }
                            }
                        }
                        else
                        {
                            udp.Send(null, window.Device.GenerateCommandData());
                        }

                        // NewIP holds the dialog's address and IP goes back to the address the
                        // device had when the dialog opened.
                        device.NewIP = window.Device.IP;
                        device.IP = preIp;
                        // The grid's Tag keeps the edited device for UpdateDevice. A Norleto
                        // device that confirms with code 3 gets this copy as its row tag, and then
                        // the Tag is cleared.
                        dataGridView1.Tag = IPDevice.Copy(window.Device);
                        // Cleared or replaced by UpdateDevice once the device answers with code 1
                        // or 3.
                        dataGridView1.Rows[e.RowIndex].Cells["Status"].Value = "waiting for confirmation...";
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("send command failed:{0}",ex.Message));
            }
        }

        /// <summary>
        /// Entry point for every listener's replies. It may run off the UI thread, which the two
        /// grid methods handle with Invoke. Null replies are dropped.
        /// </summary>
        private void udpListener_OnDeviceDetected(IPDevice ipDevice)
        {
            if (ipDevice == null)
                return;

            if (ipDevice.DeviceType == eDeviceType.Others)
            {
                UpdateOtherGridView(ipDevice);
                return;
            }
            UpdateDataGridView(ipDevice);
        }

        /// <summary>
        /// Must run on the UI thread. UpdateDataGridView only calls it there.
        /// </summary>
        private void AddDevice(IPDevice ipDevice)
        {
            // ToArray receives the 1-based row number for the Index column. The third device found
            // gets 3.
            int rowIndex = dataGridView1.Rows.Add(ipDevice.ToArray(dataGridView1.Rows.Count + 1));
            dataGridView1.Rows[rowIndex].Tag = ipDevice;
            if (ipDevice.DeviceType == eDeviceType.Norleto3System)
            {
                // Only Norleto3System rows get an edit button. Other types get an icon and their
                // type in Status.
                DataGridViewButtonCell cell = (DataGridViewButtonCell)dataGridView1.Rows[rowIndex].Cells[8];
                cell.Value = "edit";
            }
            else
            {
                // The button cell is swapped for an image cell loaded from an embedded resource,
                // with a tooltip that asks for a firmware upgrade.
                dataGridView1.Rows[rowIndex].Cells[8] = new DataGridViewImageCell();
                var executingAssembly = Assembly.GetExecutingAssembly();
                Stream manifestResourceStream = executingAssembly.GetManifestResourceStream("NORLETO.Device.Locator.UI.exm.jpg");
                dataGridView1.Rows[rowIndex].Cells[8].Value = Image.FromStream(manifestResourceStream);
                dataGridView1.Rows[rowIndex].Cells[8].ToolTipText = "firmware upgrade required";
                dataGridView1.Rows[rowIndex].Cells[9].Value = string.Format("({0})", ipDevice.DeviceType);
            }

            try
            {
                // A device shown as a controller is removed from the accessories grid, so each MAC
                // appears in at most one grid. Any exception in this loop is swallowed.
                foreach (DataGridViewRow row in dgvOtherDevices.Rows)
                {
                    var ipd = (row.Tag as IPDevice);
                    if (ipd != null && ipd.MacAddress == ipDevice.MacAddress)
                        DeleteRow(dgvOtherDevices, row);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Applies a reply to every row with the same MAC. Code 1 or 3 copies the reply's fields
        /// into the cells and code 5 marks a wrong password. Replies with no response code, or with
        /// other codes, change nothing.
        /// </summary>
        private void UpdateDevice(IPDevice ipDevice)
        {
            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                IPDevice ipd = (row.Tag as IPDevice);
                if (ipd.MacAddress == ipDevice.MacAddress && ipDevice.ResponseCode != null)
                {
                    // Code 1 clears Status. Code 3 shows a confirmation, and for
                    // non-Norleto3System types it also asks for a refresh.
                    if (ipDevice.ResponseCode[0] == 1 || ipDevice.ResponseCode[0] == 3)//receive changes confirmation
                    {

                        row.Cells["DeviceName"].Value = ipDevice.DeviceName;
                        row.Cells["Location"].Value = ipDevice.Location;
                        row.Cells["ModelName"].Value = ipDevice.ModelName;
                        row.Cells["IP"].Value = ipDevice.IP;
                        row.Cells["SubnetMask"].Value = ipDevice.SubnetMask;
                        row.Cells["Gateway"].Value = ipDevice.GateWay;
                        row.Cells["MACAddress"].Value = ipDevice.MacAddress;
                        if (ipDevice.ResponseCode[0] == 1)
                        {
                            row.Cells["Status"].Value = "";
                        }
                        else
                        {
                            row.Cells["Status"].Value = "changes confirmed";
                            if (ipDevice.DeviceType != eDeviceType.Norleto3System)
                            {
                                row.Cells["Status"].Value = "changes confirmed - refresh required";
                                // For a plain Norleto device the method returns here, so the
                                // NewIP step below and the reply's device are not stored in the
                                // row.
                                if (ipDevice.DeviceType == eDeviceType.Norleto && dataGridView1.Tag != null)
                                {
                                    var dc = dataGridView1.Tag as IPDevice;
                                    if (dc != null)
                                        row.Tag = IPDevice.Copy(dc);
                                    dataGridView1.Tag = null;
                                    return;
                                }
                            }

                        }
                        // If the stored device has a NewIP that differs from the reply's IP, the
                        // reply takes NewIP before it becomes the row's tag. The IP cell above
                        // still shows the replied address.
                        if (ipd.NewIP != ipDevice.IP)
                        {
                            ipDevice.IP = ipd.NewIP;
                        }
                        // The reply replaces the row's stored device, so later replies are
                        // compared with it.
                        row.Tag = ipDevice;
                    }
                    else if (ipDevice.ResponseCode[0] == 5)//fail incorrect password
                    {
                        row.Cells["Status"].Value = "incorrect password";
                    }
                }
            }
        }

        /// <summary>
        /// Runs its work only on the grid's UI thread and uses Invoke otherwise. A MAC not yet
        /// listed adds a row. A listed MAC updates the row only if IsSmarterThan returns true for
        /// the stored device. Exceptions break into an attached debugger and are otherwise ignored.
        /// </summary>
        private void UpdateDataGridView(IPDevice ipDevice)
        {
            bool found = false;
            IPDevice device = null;
            try
            {
                if (!dataGridView1.InvokeRequired)
                {
                    foreach (DataGridViewRow row in dataGridView1.Rows)
                    {
                        device = null;
                        found = false;
                        IPDevice tag = row.Tag as IPDevice;
                        if (tag != null && tag.MacAddress == ipDevice.MacAddress)
                        {
                            // The search stops at the first row with this MAC. device stays
                            // non-null only when the reply is preferred over that row, which sends
                            // it to UpdateDevice.
                            device = IPDevice.Copy(tag);
                            found = true;
                            if (ipDevice.IsSmarterThan(device))
                                break;
                            device = null;
                            break;
                        }
                    }
                    if (!found)
                    {
                        this.AddDevice(ipDevice);
                    }
                    else if (device != null)
                    {
                        this.UpdateDevice(ipDevice);
                    }
                }
                else
                {
                    // Invoke blocks this listener thread until the call has run on the UI thread.
                    dataGridView1.Invoke(new UpdateDataGridViewDelegate(UpdateDataGridView), ipDevice);
                }
            }
            catch
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        /// <summary>
        /// Shared by both radio buttons. The IP label and network combo are shown only in
        /// single-device mode.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.lblIP.Visible = this.rbSearchSingleDevice.Checked;
            this.cboNetwork.Visible = this.lblIP.Visible;
        }

        /// <summary>
        /// Clears both grids: this method clears the accessories grid and Start clears the
        /// controller grid.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            dgvOtherDevices.Rows.Clear();
            // With an interval of 10000 ms or more, the button stays enabled. Otherwise
            // timer1_Tick enables it again after one interval.
            if (timer1.Interval < 10000)
                button1.Enabled = false;
            timer1.Enabled = true;
            Start();
        }

        /// <summary>
        /// Sends the discovery broadcasts on the UI thread. Thread.Sleep calls here and in
        /// BroadcastMessage block the form, so with 3 cards and both families selected a search
        /// blocks for about 20 + 3 × 600 ms. Errors show a message and enable the button again.
        /// </summary>
        protected virtual void Start()
        {
            dataGridView1.Rows.Clear();
            // Lets the cleared grid repaint before the blocking sends begin.
            System.Windows.Forms.Application.DoEvents();
            try
            {
                if (this.rbAllNetworks.Checked)
                {
                    if (mNetworkCards == null || mNetworkCards.Count == 0)
                        throw new Exception("network device not found");
                    mUdpListeners.ForEach(x => x.Start());
                    // Short pause between starting all listeners and the first send.
                    System.Threading.Thread.Sleep(20);
                    mUdpListeners.ForEach(x => BroadcastMessage(x, null));
                }
                else
                {
                    if (!IsValidIP(cboNetwork.Text))
                        throw new Exception("please enter a valid IP address and try again");
                    var udp = GetListener(cboNetwork.Text);
                    if (udp == null) throw new Exception("IP address is out of range");
                    string[] octets = cboNetwork.Text.Split('.');
                    udp.Start();
                    BroadcastMessage(udp, int.Parse(octets[3]) > 0 ? cboNetwork.Text : "");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                button1.Enabled = true;
            }
        }

        protected internal static bool IsValidIP(string ip)
        {
            try
            {
                string[] octets = ip.Split('.');
                if (octets.Length != 4) return false;
                byte octet = 0;
                for (int i = 0; i < 4; i++)
                {
                    if (!byte.TryParse(octets[i], out octet))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            { }
            return false;
        }

        /// <summary>
        /// Returns the first listener whose LocalIP matches the first three octets of ip, which
        /// treats each card as a /24. An address with fewer than three parts, or a null one,
        /// returns null.
        /// </summary>
        protected LocalUdpListener GetListener(string ip)
        {
            try
            {
                var destination = ip.Split('.');
                foreach (var item in mUdpListeners)
                {
                    var local = item.LocalIP.Split('.');
                    if (destination[0] == local[0] && destination[1] == local[1] && destination[2] == local[2])
                        return item;
                }
            }
            catch
            { }
            return null;
        }

        /// <summary>
        /// Reads appSettings. A missing key gives null, as with any NameValueCollection lookup, and
        /// an exception gives an empty string.
        /// </summary>
        private string GetConfigValue(string key)
        {
            try
            {
                return ConfigurationManager.AppSettings[key];

            }
            catch
            { }
            return "";
        }

        /// <summary>
        /// When a row's column 8 cell has no value, any cell being formatted in that row gets the
        /// upgrade tooltip. Header rows and other index errors are swallowed.
        /// </summary>
        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                if (dataGridView1.Rows[e.RowIndex].Cells[8].Value == null)
                    dataGridView1[e.ColumnIndex, e.RowIndex].ToolTipText = "must upgrade firmware";
            }
            catch
            { }
        }

        private delegate void DeleteRowDelegate(DataGridView dv, DataGridViewRow row);

        /// <summary>
        /// Removes the row on the grid's own thread and uses Invoke when called from another one.
        /// </summary>
        private void DeleteRow(DataGridView dv, DataGridViewRow row)
        {
            if (dv.InvokeRequired)
                dv.Invoke(new DeleteRowDelegate(DeleteRow), dv, row);
            else
                dv.Rows.Remove(row);
        }

        /// <summary>
        /// Lists or refreshes an accessory in dgvOtherDevices. An existing row with the same MAC
        /// only gets the new tag, and its cells keep their old text. A new MAC adds a row with a
        /// connect button.
        /// </summary>
        private void UpdateOtherGridView(IPDevice ipDevice)
        {
            try
            {
                // An accessory reply is dropped when its MAC is already listed as a controller,
                // which keeps the two grids disjoint. The check runs on the UI thread, after the
                // Invoke below.
                if (!dgvOtherDevices.InvokeRequired)
                foreach (DataGridViewRow row in dataGridView1.Rows)
                {
                    IPDevice ipd = (row.Tag as IPDevice);
                    if (ipd != null && ipd.MacAddress == ipDevice.MacAddress) return;
                }

            }
            catch { }
            try
            {
                if (!dgvOtherDevices.InvokeRequired)
                {
                    IPDevice device = null;
                    foreach (DataGridViewRow row in dgvOtherDevices.Rows)
                    {
                        device = row.Tag as IPDevice;
                        if (device != null && device.MacAddress == ipDevice.MacAddress)
                        {
                            row.Tag = ipDevice;
                            break;
                        }
                        // Reset on every row, so after the loop a null device means no row
                        // matched.
                        device = null;
                    }

                    if (device == null)
                    {
                        // The 1-based position becomes the Index column, as in AddDevice.
                        int rowIndex = dgvOtherDevices.Rows.Add(ipDevice.ToArray(dgvOtherDevices.Rows.Count + 1));
                        DataGridViewButtonCell cell = (DataGridViewButtonCell)dgvOtherDevices.Rows[rowIndex].Cells[8];
                        cell.Value = "connect";
                        dgvOtherDevices.Rows[rowIndex].Tag = ipDevice;
                    }

                }
                else
                {
                    dgvOtherDevices.Invoke(new UpdateDataGridViewDelegate(UpdateOtherGridView), ipDevice);
                }
            }
            catch
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
            }
        }

        /// <summary>
        /// Shared by both checkboxes, so the search is disabled only when neither family is
        /// selected.
        /// </summary>
        private void chkNorletoDevices_CheckedChanged(object sender, EventArgs e)
        {
            button1.Enabled = chkOtherDevices.Checked || chkNorletoDevices.Checked;
        }

        /// <summary>
        /// Per listener, the controller family sends three commands 200 ms apart, Norleto3System
        /// first, and the accessory command follows after another 200 ms. With both selected this
        /// takes about 600 ms. With only accessories it takes 200 ms.
        /// </summary>
        protected virtual void BroadcastMessage(LocalUdpListener udp, string destinationIp)
        {
            if (chkNorletoDevices.Checked)
            {
                BroadcastMessage(udp, eDeviceType.Norleto3System, destinationIp);
                System.Threading.Thread.Sleep(200);
                BroadcastMessage(udp, eDeviceType.Norleto2System, destinationIp);
                System.Threading.Thread.Sleep(200);
                BroadcastMessage(udp, eDeviceType.Norleto, destinationIp);
            }

            if (chkOtherDevices.Checked)
            {
                System.Threading.Thread.Sleep(200);
                BroadcastMessage(udp, eDeviceType.Others, destinationIp);
            }
        }

        /// <summary>
        /// Chooses the command bytes for one device family and sends them through the given
        /// listener to destinationIp.
        /// </summary>
        protected virtual void BroadcastMessage(LocalUdpListener udp, eDeviceType deviceType, string destinationIp)
        {
            byte[] command;
            switch (deviceType)
            {
                case eDeviceType.Others:
                    command = IPDevice.GetChiyuBroadcastMessage();
                    break;
                case eDeviceType.Norleto:
                    command = IPDevice.GetNorletoBroadcastMessage();
                    break;
                case eDeviceType.Norleto2System:
                    command = IPDevice.GetNorleto2BroadcastMessage();
                    break;
                default:
                    // The default branch covers Norleto3System and any type not listed above.
                    command = IPDevice.GetNorleto3BroadcastMessage();
                    break;
            }

            udp.Send(destinationIp, command);
        }

        private void logWindowToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A one-shot timer. The first tick enables the search button again and stops the timer,
        /// until button1_Click starts it once more.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            button1.Enabled = true;
            timer1.Enabled = false;
        }
    }
}
