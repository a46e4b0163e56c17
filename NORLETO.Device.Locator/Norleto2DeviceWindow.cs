/*
 * Adds the host port, the LIF baud rate and port rows, and four channel combo boxes to the base
 * dialog. DisplayDevice fills each combo from ApplicationsList and selects the index stored in
 * ApplicationBytes. It then calls the base, whose ShowHandleBaudrateDisplay shows the LIF rows
 * only when some channel reads "lif". GetDevice stores each combo's selected index back as that
 * channel's application byte.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NORLETO.Device.Locator
{
    /// <summary>
    /// Adds what NORLETO2 commands carry: the host port, the application of each RS-485 channel,
    /// and the LIF baud rate and port, shown while a channel runs LIF.
    /// </summary>
    public class Norleto2DeviceWindow : IPDeviceWindow
    {
        protected TextBox txtBaudrate, txtLifPort;
        /// <summary>
        /// There are four combos, one per application byte and per RS-485 list in the reply.
        /// </summary>
        protected ComboBox[] cboApps = new ComboBox[4];

        public Norleto2DeviceWindow()
        {
            // This shows the host port row that the base constructor hides.
            txtPort.Visible = lblPort.Visible = true;
            txtBaudrate = AddTextBox("LIF Baudrate", 220);
            txtLifPort = AddTextBox("LIF Port", 246);
            for (int i = 0; i < cboApps.Length; i++)
            {
                Controls.Add(new Label { Text = "Channel " + (i + 1), Location = new Point(9, 275 + 26 * i), AutoSize = true });
                cboApps[i] = new ComboBox { Name = "cboApp" + (i + 1), DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(99, 272 + 26 * i), Size = new Size(75, 21) };
                // Changing a channel re-checks whether the LIF rows should be visible.
                cboApps[i].SelectedIndexChanged += (s, e) => ShowHandleBaudrateDisplay();
                Controls.Add(cboApps[i]);
            }
        }

        protected override void DisplayDevice()
        {
            for (int i = 0; i < cboApps.Length; i++)
            {
                cboApps[i].Items.Clear();
                if (mDevice.ApplicationsList != null && i < mDevice.ApplicationsList.Length)
                    cboApps[i].Items.AddRange(mDevice.ApplicationsList[i].ToArray());
                // An index beyond the list leaves the combo unselected. For example, byte 5 with
                // three items selects nothing. ApplicationBytes must hold at least four bytes.
                if (mDevice.ApplicationBytes[i] < cboApps[i].Items.Count)
                    cboApps[i].SelectedIndex = mDevice.ApplicationBytes[i];
            }
            txtBaudrate.Text = mDevice.Baudrate.ToString();
            txtLifPort.Text = mDevice.LifPortNumber.ToString();
            // The base runs last so that visibility is decided after the combos are selected.
            base.DisplayDevice();
        }

        protected override bool VerifyParams()
        {
            int value;
            // Host port must be 1 to 65535, LIF port 0 to 65535, and the baud rate 0 or more.
            // These checks throw before the base length checks run.
            if (!int.TryParse(txtPort.Text, out value) || value < 1 || value > 65535)
                throw new Exception("invalid host port");
            if (!int.TryParse(txtLifPort.Text, out value) || value < 0 || value > 65535)
                throw new Exception("invalid LIF port");
            if (!int.TryParse(txtBaudrate.Text, out value) || value < 0)
                throw new Exception("invalid LIF baudrate");
            return base.VerifyParams();
        }

        protected override void GetDevice()
        {
            base.GetDevice();
            mDevice.HostPort = int.Parse(txtPort.Text);
            mDevice.Baudrate = int.Parse(txtBaudrate.Text);
            mDevice.LifPortNumber = int.Parse(txtLifPort.Text);
            // A combo with no selection (index -1) is stored as 0.
            mDevice.ApplicationBytes = cboApps.Select(c => (byte)Math.Max(c.SelectedIndex, 0)).ToArray();
        }

        protected override void ShowHandleBaudrateDisplay()
        {
            // The match ignores case and surrounding spaces, so " LIF " also counts.
            bool lif = AppChannelText().Any(t => t.Trim().ToLower() == "lif");
            txtBaudrate.Visible = txtLifPort.Visible = lif;
        }

        protected override string[] AppChannelText()
        {
            return cboApps.Select(c => c.Text).ToArray();
        }
    }
}
