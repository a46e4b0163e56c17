/*
 * Reuses the main discovery window for a test against one typed address. The constructor fixes the
 * search options to single-device mode and leaves only the network box and the start button
 * usable. Start clears the grid, checks the address, finds the matching local listener, starts it
 * and sends a Norleto3 discovery message. Clicking column 8 of a result row opens a settings
 * dialog chosen by device type, sends the resulting command data, and marks the row as waiting for
 * confirmation.
 */
using System;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Threading;

using NORLETO.Axiom.Devices.Discovery;

namespace NORLETO.Device.Locator
{
    public class RouterWindow : MainForm
    {
        private System.Windows.Forms.CheckBox checkBox1;

        private System.ComponentModel.IContainer components = null;

        public RouterWindow()
        {
            InitializeComponent();

            // These controls belong to MainForm. A failure here is only logged, and the window is
            // still created.
            try
            {
                this.rbAllNetworks.Enabled = false;
                this.rbSearchSingleDevice.Checked = true;
                this.rbSearchSingleDevice.Enabled = false;
                this.chkOtherDevices.Checked = false;
                this.chkOtherDevices.Enabled = false;
                this.chkNorletoDevices.Checked = false;
                this.chkNorletoDevices.Enabled = false;

                this.cboNetwork.Visible = true;
                this.button1.Enabled = true;
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("{0}.{1}:{2}", GetType().FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message);
            }
        }

        protected override void Start()
        {
            this.dataGridView1.Rows.Clear();
            // DoEvents lets the emptied grid repaint before the send and its 200 ms pause block
            // the UI thread.
            System.Windows.Forms.Application.DoEvents();

            try
            {
                if (!IsValidIP(this.cboNetwork.Text))
                    throw new System.Exception("please enter a valid IP address and try again");

                LocalUdpListener udp = GetListener(this.cboNetwork.Text);
                // A null listener is reported as an out-of-range address and shown by the catch
                // below.
                if (udp == null)
                    throw new System.Exception("IP address is out of range");

                string[] ip = this.cboNetwork.Text.Split('.');
                udp.Start();
                BroadcastMessage(udp, (int.Parse(ip[3]) > 0 ? this.cboNetwork.Text : ""));
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("{0}.{1}:{2}", GetType().FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message);
                System.Windows.Forms.MessageBox.Show(e.Message);
                // The start button is re-enabled here only on failure.
                this.button1.Enabled = true;
            }
        }

        /// <summary>
        /// Only the Norleto3 type is sent, and only when its box in the log window is checked.
        /// Each send is followed by a 200 ms pause.
        /// </summary>
        protected override void BroadcastMessage(LocalUdpListener udp, string destinationIp)
        {
            if (LogWindow.Instance.chkNorleto3.Checked)
            {
                BroadcastMessage(udp, eDeviceType.Norleto3, destinationIp);
                System.Threading.Thread.Sleep(200);
            }
        }

        protected override void BroadcastMessage(LocalUdpListener udp, eDeviceType e, string destinationIp)
        {
            try
            {
                // Send errors are logged and swallowed, so Start's catch never sees them and no
                // message box appears.
                base.BroadcastMessage(udp, e, destinationIp);
            }
            catch (System.Exception exp)
            {
                System.Console.WriteLine("{0}.{1}:{2}", GetType().FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, exp.Message);
                return;
            }
        }

        protected override void dataGridView1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Only a click in column 8 opens the settings dialog, for the clicked row.
                if (e.RowIndex >= 0 && e.ColumnIndex == 8)
                {
                    IPDevice device = IPDevice.Copy((IPDevice)dataGridView1.Rows[e.RowIndex].Tag);
                    // When the row's device has no IP, it is taken from cell 4 of the row.
                    if (string.IsNullOrEmpty(device.IP)) device.IP = dataGridView1.Rows[e.RowIndex].Cells[4].Value.ToString();
                    IPDeviceWindow configForm;
                    // Device types other than Norleto2 and Norleto3 get the generic
                    // IPDeviceWindow.
                    switch (device.DeviceType)
                    {
                        case eDeviceType.Norleto2:
                            configForm = new Norleto2DeviceWindow();
                            break;
                        case eDeviceType.Norleto3:
                            configForm = new Norleto3DeviceWindow();
                            break;
                        default:
                            configForm = new IPDeviceWindow();
                            break;
                    }

                    // Saved before the dialog can change the device's address. After the send,
                    // NewIP receives the dialog's address and IP is set back to this value.
                    string oldIp = device.IP;
                    configForm.Device = device;
                    if (configForm.ShowDialog() == DialogResult.OK)
                    {
                        // If no listener matches the device's source address, the command goes out
                        // on every listener. Each send is wrapped separately, so one failing
                        // listener does not stop the rest.
                        LocalUdpListener udpListener = GetListener(device.SourceIp);
                        if (udpListener == null)
                        {
                            foreach (LocalUdpListener udp in this.mUdpListeners)
                            {
                                try
                                {
                                    udp.Send(null, configForm.Device.GenerateCommandData());
                                }
                                catch (System.Exception exp)
                                {
                                    System.Console.WriteLine("{0}.{1}:{2}", GetType().FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, exp.Message);
                                }
                            }
                        }
                        else
                        {
                            udpListener.Send(null, configForm.Device.GenerateCommandData());
                        }

                        device.NewIP = configForm.Device.IP;
                        device.IP = oldIp;
                        // The grid's own Tag, not the row's, receives a copy of the edited device.
                        dataGridView1.Tag = IPDevice.Copy(configForm.Device);
                        // The status cell is found by the column name "Status", not by its index.
                        dataGridView1.Rows[e.RowIndex].Cells["Status"].Value = "waiting for confirmation...";
                    }
                }
            }
            catch (System.Exception exp)
            {
                System.Console.WriteLine("{0}.{1}:{2}", GetType().FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, exp.Message);
                // Any failure is reported as a failed send.
                System.Windows.Forms.MessageBox.Show(string.Format("send command failed:{0}", exp.Message));
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// The only addition is a disabled, always-ticked "router test" box placed inside the
        /// inherited groupBox1.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Controls.SetChildIndex(this.checkBox1, 0);
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Checked = true;
            this.checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox1.Enabled = false;
            this.checkBox1.Location = new System.Drawing.Point(146, 40);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(73, 17);
            this.checkBox1.TabIndex = 11;
            this.checkBox1.Text = "router test";
            this.checkBox1.UseVisualStyleBackColor = true;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(751, 502);
            this.Name = "RouterWindow";
            this.Text = "RouterWindow";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
