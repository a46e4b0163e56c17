/*
 * Setting Device fills the boxes through the virtual DisplayDevice. OK runs VerifyParams, then
 * ValidIps, and only then GetDevice, which copies the boxes back into the same IPDevice and closes
 * the dialog with OK. A check that fails throws, and its message is shown. Subclasses add fields
 * by overriding these steps; ShowHandleBaudrateDisplay and AppChannelText are hooks that do
 * nothing useful here. The host port row is built but hidden.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NORLETO.Axiom.Devices.Discovery;

namespace NORLETO.Device.Locator
{
    /// <summary>
    /// Edits the settings every device's command carries: name, location, IP, mask, gateway and
    /// the password. OK keeps the window open while a check fails; Reset sends the device's reset.
    /// </summary>
    public class IPDeviceWindow : Form
    {
        /// <summary>
        /// Edits are written straight into this object: GetDevice on OK, and the password and reset
        /// flag on Reset. Cancel writes nothing.
        /// </summary>
        protected IPDevice mDevice;
        protected TextBox txtName, txtLocation, txtIP, txtMask, txtGateway, txtPassword, txtNewPassword, txtPort;
        protected Label lblPort;
        protected Button btnReset, btnOK, btnCancel;

        public IPDeviceWindow()
        {
            Text = "Device settings";
            ClientSize = new Size(278, 470);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            txtName = AddTextBox("Device Name", 12);
            txtLocation = AddTextBox("Location", 38);
            txtIP = AddTextBox("IP Address", 64);
            txtMask = AddTextBox("Subnet Mask", 90);
            txtGateway = AddTextBox("Gateway", 116);
            txtPassword = AddTextBox("Password", 142);
            txtNewPassword = AddTextBox("New Password", 168);
            // Both password boxes mask their input. The Password box is the current password that
            // goes into the command; New Password is sent as the replacement.
            txtPassword.PasswordChar = txtNewPassword.PasswordChar = '*';
            txtPort = AddTextBox("Host Port", 194);
            // AddTextBox adds the label first and the box second, so right after the port row is
            // added, the second-to-last control is its label. Adding any control between these two
            // lines would pick up the wrong one.
            lblPort = (Label)Controls[Controls.Count - 2];
            // Norleto2DeviceWindow shows this row again.
            txtPort.Visible = lblPort.Visible = false;
            btnReset = AddButton("Reset", 9, btnReset_Click);
            btnOK = AddButton("OK", 99, btnOK_Click);
            // Cancel only sets DialogResult, which closes a dialog shown with ShowDialog. It never
            // touches mDevice.
            btnCancel = AddButton("Cancel", 189, (s, e) => DialogResult = DialogResult.Cancel);
        }

        public IPDevice Device
        {
            get { return mDevice; }
            // Because the setter calls DisplayDevice, the device must be assigned after
            // construction and before OK or Reset is clicked.
            set { mDevice = value; DisplayDevice(); }
        }

        protected TextBox AddTextBox(string label, int top)
        {
            Controls.Add(new Label { Text = label, Location = new Point(9, top + 3), AutoSize = true });
            // The box is named "txt" plus the label without spaces, so "IP Address" gives
            // txtIPAddress. The label sits 3 pixels lower so it lines up with the box text.
            TextBox box = new TextBox { Name = "txt" + label.Replace(" ", ""), Location = new Point(99, top), Size = new Size(160, 20) };
            Controls.Add(box);
            return box;
        }

        private Button AddButton(string text, int left, EventHandler click)
        {
            Button button = new Button { Name = "btn" + text, Text = text, Location = new Point(left, 440), Size = new Size(75, 23) };
            button.Click += click;
            Controls.Add(button);
            return button;
        }

        /// <summary>
        /// The password boxes are never filled. The port box is filled even while it is hidden.
        /// ShowHandleBaudrateDisplay runs last so that control visibility follows the values just
        /// shown.
        /// </summary>
        protected virtual void DisplayDevice()
        {
            txtName.Text = mDevice.DeviceName;
            txtLocation.Text = mDevice.Location;
            txtIP.Text = mDevice.IP;
            txtMask.Text = mDevice.SubnetMask;
            txtGateway.Text = mDevice.GateWay;
            txtPort.Text = mDevice.HostPort.ToString();
            ShowHandleBaudrateDisplay();
        }

        /// <summary>
        /// The limits match the command fields that PutString fills: 16 bytes for name and
        /// location, 8 for each password. This method throws rather than returning false.
        /// </summary>
        protected virtual bool VerifyParams()
        {
            if (txtName.Text.Length > 16 || txtLocation.Text.Length > 16)
                throw new Exception("name and location take at most 16 characters");
            if (txtPassword.Text.Length > 8 || txtNewPassword.Text.Length > 8)
                throw new Exception("a password takes at most 8 characters");
            return true;
        }

        protected virtual void ValidIps()
        {
            if (!Program.IsValidIpAddress(txtIP.Text)) throw new Exception("invalid IP address");
            if (!Program.IsValidIpAddress(txtMask.Text)) throw new Exception("invalid subnet mask");
            if (!Program.IsValidIpAddress(txtGateway.Text)) throw new Exception("invalid gateway");
        }

        /// <summary>
        /// The host port is not read here; Norleto2DeviceWindow reads it. Empty boxes give empty
        /// strings.
        /// </summary>
        protected virtual void GetDevice()
        {
            mDevice.DeviceName = txtName.Text;
            mDevice.Location = txtLocation.Text;
            mDevice.IP = txtIP.Text;
            mDevice.SubnetMask = txtMask.Text;
            mDevice.GateWay = txtGateway.Text;
            mDevice.Password = txtPassword.Text;
            mDevice.NewPassword = txtNewPassword.Text;
        }

        protected virtual void ShowHandleBaudrateDisplay()
        {
        }

        /// <summary>
        /// The application chosen on each RS-485 channel; the generic window has none.
        /// </summary>
        protected virtual string[] AppChannelText()
        {
            return new string[0];
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Every check runs before GetDevice, so a failed check leaves the device
                // unchanged.
                if (!VerifyParams()) return;
                ValidIps();
                GetDevice();
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            // Only the password box is taken. Other edits are dropped, and ResetCommand makes
            // GenerateCommandData set command byte 102 to 1.
            mDevice.Password = txtPassword.Text;
            mDevice.ResetCommand = true;
            DialogResult = DialogResult.OK;
        }
    }
}
