/*
 * Extends the Norleto3 device dialog with keep-alive settings that move in both directions between
 * the device object and a group of extra controls. DisplayDevice copies the device's keep-alive
 * state, port, four address bytes, mode and domain into the controls. GetDevice reads them back
 * into mDevice after the base class has filled in its own fields. VerifyParams and ValidIps add
 * checks that run only while the keep-alive box is ticked. The two CheckedChanged handlers show or
 * hide the controls, and switch input between the four address boxes and the domain box.
 */
using System;
using System.Windows.Forms;
using NORLETO.Axiom.Devices.Discovery;

namespace NORLETO.Device.Locator
{
    /// <summary>
    /// Adds keep-alive reporting to the Norleto3 window: an on/off switch, a port, and either a
    /// four-part IP address or a domain name.
    /// </summary>
    public class Norleto5DeviceWindow : Norleto3DeviceWindow
    {
        private System.Windows.Forms.CheckBox chkIsAlive;
        private System.Windows.Forms.Label lblIsAlivePort;
        private System.Windows.Forms.Label lblIsAliveIP;
        private System.Windows.Forms.TextBox txtAlivIP1;
        private System.Windows.Forms.TextBox txtAlivIP2;
        private System.Windows.Forms.TextBox txtAlivIP3;
        private System.Windows.Forms.TextBox txtAlivIP4;
        private System.Windows.Forms.TextBox txtAlivPort;
        private System.Windows.Forms.CheckBox chkAliveMode;
        private System.Windows.Forms.Label lblDomain;
        private System.Windows.Forms.TextBox txtDomain;
        private System.ComponentModel.IContainer components = null;

        public Norleto5DeviceWindow()
        {
            InitializeComponent();

            // Moves the inherited Reset, OK and Cancel buttons down 107 pixels so they sit below
            // the keep-alive controls that this form places lower down.
            btnReset.Top += 107;
            btnOK.Top += 107;
            btnCancel.Top += 107;
        }


        protected override bool VerifyParams()
        {
            // The base checks run first, and a false result from them returns before any
            // keep-alive check.
            if (!base.VerifyParams()) return false;

            if (this.chkIsAlive.Checked)
            {
                uint port;
                // TryParse leaves port at 0 for empty, non-numeric, negative or too-large text, so
                // all of those cases reach the exception below. For example, "-5" gives 0 and
                // throws.
                uint.TryParse(this.txtAlivPort.Text, out port);
                if (port == 0) throw new Exception("invalid IsAlive port");

                // The 40-character limit applies to the URL-encoded text, so one typed character
                // can count as several. A space becomes "+", but a non-ASCII letter becomes
                // several %XX groups. A domain that fits the 40-character text box can still fail
                // here, and the check runs even when address mode is selected.
                string domain = System.Net.WebUtility.UrlEncode(this.txtDomain.Text);
                if (domain.Length > 40)
                    throw new Exception(string.Format("Domain '{0}' is longer than {1} characters", domain, 40));
            }
            return true;
        }

        protected override void DisplayDevice()
        {
            base.DisplayDevice();

            // Only a stored value of exactly 1 ticks the box. Setting Checked raises
            // CheckedChanged when the value changes, so the handlers below update visibility and
            // enabled state as a side effect.
            this.chkIsAlive.Checked = (Device.IsAliveState == 1);
            this.txtAlivPort.Text = Device.IsAlivePort.ToString();
            // Each IsAliveIp byte is shown as its decimal value, and the array must hold at least
            // four entries.
            this.txtAlivIP1.Text = Device.IsAliveIp[0].ToString();
            this.txtAlivIP2.Text = Device.IsAliveIp[1].ToString();
            this.txtAlivIP3.Text = Device.IsAliveIp[2].ToString();
            this.txtAlivIP4.Text = Device.IsAliveIp[3].ToString();
            this.chkAliveMode.Checked = (Device.IsAliveMode == 1);
            this.txtDomain.Text = Device.IsAliveDomain;
        }

        protected override void GetDevice()
        {
            try
            {
                // The base fields are filled first, then the keep-alive fields are layered on top
                // of mDevice.
                base.GetDevice();

                mDevice.IsAliveState = (byte)(this.chkIsAlive.Checked ? 1 : 0);
                if (mDevice.IsAliveState == 1)
                {
                    mDevice.IsAliveMode = (byte)(this.chkAliveMode.Checked ? 1 : 0);
                    // int.Parse throws on empty or non-numeric port text. The catch below reports
                    // it, and the keep-alive fields after this line are not assigned.
                    mDevice.IsAlivePort = int.Parse(this.txtAlivPort.Text);
                    int alivIP1 = 0;
                    int alivIp2 = 0;
                    int alivIp3 = 0;
                    int alivIp4 = 0;
                    // In domain mode all four parts stay 0, so IsAliveIp becomes 0.0.0.0. In
                    // address mode, a box that does not parse also gives 0 for that part.
                    if (mDevice.IsAliveMode != 1)
                    {
                        int.TryParse(this.txtAlivIP1.Text, out alivIP1);
                        int.TryParse(this.txtAlivIP2.Text, out alivIp2);
                        int.TryParse(this.txtAlivIP3.Text, out alivIp3);
                        int.TryParse(this.txtAlivIP4.Text, out alivIp4);
                    }
                    // Only element 1 of each ToBCD result is kept as the address byte.
                    byte[] ip1Convert = IPDevice.ToBCD(alivIP1, 1);
                    byte[] ip2Convert = IPDevice.ToBCD(alivIp2, 1);
                    byte[] ip3Convert = IPDevice.ToBCD(alivIp3, 1);
                    byte[] ip4Convert = IPDevice.ToBCD(alivIp4, 1);

                    mDevice.IsAliveIp = new byte[4] { ip1Convert[1], ip2Convert[1], ip3Convert[1], ip4Convert[1] };
                    // The domain is stored as typed, not URL-encoded, and it is stored in both
                    // modes.
                    mDevice.IsAliveDomain = this.txtDomain.Text;
                }
                else
                {
                    // When keep-alive is off, the port and address are zeroed, but the mode and
                    // domain keep their previous values.
                    mDevice.IsAlivePort = 0;
                    mDevice.IsAliveIp = new byte[4] { 0, 0, 0, 0 };
                }
            }
            catch (System.Exception x)
            {
                // The exception is logged with the type and method name, then shown, and is not
                // rethrown.
                System.Console.WriteLine("{0}.{1}:{2}", GetType().FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, x.Message);
                System.Windows.Forms.MessageBox.Show(x.Message);
            }
        }

        protected override void ValidIps()
        {
            base.ValidIps();

            if (chkIsAlive.Checked)
            {
                if (!chkAliveMode.Checked)
                {
                    // The four boxes are joined with dots, so an empty box gives text such as
                    // "10..0.1". Acceptance is left to Program.IsValidIpAddress, and the check is
                    // skipped entirely in domain mode.
                    if (!Program.IsValidIpAddress(string.Join(".", this.txtAlivIP1.Text, this.txtAlivIP2.Text, this.txtAlivIP3.Text, this.txtAlivIP4.Text)))
                        throw new System.Exception("invalid IsAlive IP address");
                }
            }
        }

        private void chkIsAlive_CheckedChanged(object sender, EventArgs e)
        {
            // Every keep-alive control follows the main box. Hiding chkAliveMode does not clear
            // its checked state.
            lblIsAliveIP.Visible = chkIsAlive.Checked;
            lblIsAlivePort.Visible = chkIsAlive.Checked;
            txtAlivPort.Visible = chkIsAlive.Checked;
            txtAlivIP1.Visible = chkIsAlive.Checked;
            txtAlivIP2.Visible = chkIsAlive.Checked;
            txtAlivIP3.Visible = chkIsAlive.Checked;
            txtAlivIP4.Visible = chkIsAlive.Checked;
            txtDomain.Visible = chkIsAlive.Checked;
            chkAliveMode.Visible = chkIsAlive.Checked;
            lblDomain.Visible = chkIsAlive.Checked;
        }

        private void chkAliveMode_CheckedChanged(object sender, EventArgs e)
        {
            // The address boxes and the domain box are never enabled together. Ticking "Use
            // Domain" disables the four parts and enables the domain.
            txtAlivIP1.Enabled = !chkAliveMode.Checked;
            txtAlivIP2.Enabled = !chkAliveMode.Checked;
            txtAlivIP3.Enabled = !chkAliveMode.Checked;
            txtAlivIP4.Enabled = !chkAliveMode.Checked;
            txtDomain.Enabled = chkAliveMode.Checked;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chkIsAlive = new System.Windows.Forms.CheckBox();
            this.lblIsAlivePort = new System.Windows.Forms.Label();
            this.lblIsAliveIP = new System.Windows.Forms.Label();
            this.txtAlivIP1 = new System.Windows.Forms.TextBox();
            this.txtAlivIP2 = new System.Windows.Forms.TextBox();
            this.txtAlivIP3 = new System.Windows.Forms.TextBox();
            this.txtAlivIP4 = new System.Windows.Forms.TextBox();
            this.txtAlivPort = new System.Windows.Forms.TextBox();
            this.chkAliveMode = new System.Windows.Forms.CheckBox();
            this.lblDomain = new System.Windows.Forms.Label();
            this.txtDomain = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnReset
            // 
            this.btnReset.BackColor = System.Drawing.Color.PowderBlue;
            this.btnReset.UseVisualStyleBackColor = false;
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.Color.PowderBlue;
            this.btnOK.UseVisualStyleBackColor = false;
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.Color.PowderBlue;
            this.btnCancel.UseVisualStyleBackColor = false;
            // 
            // chkIsAlive
            // 
            this.chkIsAlive.AutoSize = true;
            this.chkIsAlive.Location = new System.Drawing.Point(194, 470);
            this.chkIsAlive.Name = "chkIsAlive";
            this.chkIsAlive.Size = new System.Drawing.Size(57, 17);
            this.chkIsAlive.TabIndex = 80;
            this.chkIsAlive.Text = "IsAlive";
            this.chkIsAlive.UseVisualStyleBackColor = true;
            this.chkIsAlive.CheckedChanged += new System.EventHandler(this.chkIsAlive_CheckedChanged);
            // 
            // lblIsAlivePort
            // 
            this.lblIsAlivePort.AutoSize = true;
            this.lblIsAlivePort.Location = new System.Drawing.Point(9, 470);
            this.lblIsAlivePort.Name = "lblIsAlivePort";
            this.lblIsAlivePort.Size = new System.Drawing.Size(26, 13);
            this.lblIsAlivePort.TabIndex = 81;
            this.lblIsAlivePort.Text = "Port";
            this.lblIsAlivePort.Visible = false;
            // 
            // lblIsAliveIP
            // 
            this.lblIsAliveIP.AutoSize = true;
            this.lblIsAliveIP.Location = new System.Drawing.Point(9, 439);
            this.lblIsAliveIP.Name = "lblIsAliveIP";
            this.lblIsAliveIP.Size = new System.Drawing.Size(58, 13);
            this.lblIsAliveIP.TabIndex = 82;
            this.lblIsAliveIP.Text = "IP Address";
            this.lblIsAliveIP.Visible = false;
            // 
            // txtAlivIP1
            // 
            this.txtAlivIP1.Location = new System.Drawing.Point(99, 438);
            this.txtAlivIP1.MaxLength = 3;
            this.txtAlivIP1.Name = "txtAlivIP1";
            this.txtAlivIP1.Size = new System.Drawing.Size(39, 20);
            this.txtAlivIP1.TabIndex = 83;
            this.txtAlivIP1.Visible = false;
            // 
            // txtAlivIP2
            // 
            this.txtAlivIP2.Location = new System.Drawing.Point(138, 438);
            this.txtAlivIP2.MaxLength = 3;
            this.txtAlivIP2.Name = "txtAlivIP2";
            this.txtAlivIP2.Size = new System.Drawing.Size(40, 20);
            this.txtAlivIP2.TabIndex = 84;
            this.txtAlivIP2.Visible = false;
            // 
            // txtAlivIP3
            // 
            this.txtAlivIP3.Location = new System.Drawing.Point(178, 438);
            this.txtAlivIP3.MaxLength = 3;
            this.txtAlivIP3.Name = "txtAlivIP3";
            this.txtAlivIP3.Size = new System.Drawing.Size(40, 20);
            this.txtAlivIP3.TabIndex = 85;
            this.txtAlivIP3.Visible = false;
            // 
            // txtAlivIP4
            // 
            this.txtAlivIP4.Location = new System.Drawing.Point(218, 438);
            this.txtAlivIP4.MaxLength = 3;
            this.txtAlivIP4.Name = "txtAlivIP4";
            this.txtAlivIP4.Size = new System.Drawing.Size(40, 20);
            this.txtAlivIP4.TabIndex = 86;
            this.txtAlivIP4.Visible = false;
            // 
            // txtAlivPort
            // 
            this.txtAlivPort.Location = new System.Drawing.Point(98, 468);
            this.txtAlivPort.Name = "txtAlivPort";
            this.txtAlivPort.Size = new System.Drawing.Size(64, 20);
            this.txtAlivPort.TabIndex = 87;
            this.txtAlivPort.Visible = false;
            // 
            // chkAliveMode
            // 
            this.chkAliveMode.AutoSize = true;
            this.chkAliveMode.Location = new System.Drawing.Point(194, 497);
            this.chkAliveMode.Name = "chkAliveMode";
            this.chkAliveMode.Size = new System.Drawing.Size(84, 17);
            this.chkAliveMode.TabIndex = 88;
            this.chkAliveMode.Text = "Use Domain";
            this.chkAliveMode.UseVisualStyleBackColor = true;
            this.chkAliveMode.Visible = false;
            this.chkAliveMode.CheckedChanged += new System.EventHandler(this.chkAliveMode_CheckedChanged);
            // 
            // lblDomain
            // 
            this.lblDomain.AutoSize = true;
            this.lblDomain.Location = new System.Drawing.Point(10, 501);
            this.lblDomain.Name = "lblDomain";
            this.lblDomain.Size = new System.Drawing.Size(43, 13);
            this.lblDomain.TabIndex = 89;
            this.lblDomain.Text = "Domain";
            this.lblDomain.Visible = false;
            // 
            // txtDomain
            // 
            this.txtDomain.Location = new System.Drawing.Point(12, 518);
            this.txtDomain.MaxLength = 40;
            this.txtDomain.Name = "txtDomain";
            this.txtDomain.Size = new System.Drawing.Size(254, 20);
            this.txtDomain.TabIndex = 90;
            this.txtDomain.Visible = false;
            // 
            // Norleto5DeviceWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
            this.ClientSize = new System.Drawing.Size(278, 573);
            this.Controls.Add(this.txtDomain);
            this.Controls.Add(this.lblDomain);
            this.Controls.Add(this.chkAliveMode);
            this.Controls.Add(this.txtAlivPort);
            this.Controls.Add(this.txtAlivIP4);
            this.Controls.Add(this.txtAlivIP3);
            this.Controls.Add(this.txtAlivIP2);
            this.Controls.Add(this.txtAlivIP1);
            this.Controls.Add(this.lblIsAliveIP);
            this.Controls.Add(this.lblIsAlivePort);
            this.Controls.Add(this.chkIsAlive);
            this.Name = "Norleto5DeviceWindow";
            this.Text = "Norleto5DeviceWindow";
            this.Controls.SetChildIndex(this.txtPort, 0);
            this.Controls.SetChildIndex(this.btnReset, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.chkIsAlive, 0);
            this.Controls.SetChildIndex(this.lblIsAlivePort, 0);
            this.Controls.SetChildIndex(this.lblIsAliveIP, 0);
            this.Controls.SetChildIndex(this.txtAlivIP1, 0);
            this.Controls.SetChildIndex(this.txtAlivIP2, 0);
            this.Controls.SetChildIndex(this.txtAlivIP3, 0);
            this.Controls.SetChildIndex(this.txtAlivIP4, 0);
            this.Controls.SetChildIndex(this.txtAlivPort, 0);
            this.Controls.SetChildIndex(this.chkAliveMode, 0);
            this.Controls.SetChildIndex(this.lblDomain, 0);
            this.Controls.SetChildIndex(this.txtDomain, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
