/*
 * Adds DHCP, DNS, ENET and secure mode check boxes in one row. Each override calls the base first
 * and then handles the boxes, so the NORLETO2 fields are set as well. GetDevice copies the boxes
 * into the device flags, which NORLETO3_Ver2_Protocol packs into bits 0 to 3 of command byte 104.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NORLETO.Device.Locator
{
    /// <summary>
    /// Adds what NORLETO3 commands carry: DHCP, DNS, ENET and secure mode.
    /// </summary>
    public class Norleto3DeviceWindow : Norleto2DeviceWindow
    {
        protected CheckBox chkDHCP, chkDNS, chkENET, chkSecureMode;

        public Norleto3DeviceWindow()
        {
            chkDHCP = AddCheckBox("DHCP", 9);
            chkDNS = AddCheckBox("DNS", 70);
            chkENET = AddCheckBox("ENET", 130);
            chkSecureMode = AddCheckBox("Secure", 190);
        }

        private CheckBox AddCheckBox(string text, int left)
        {
            CheckBox box = new CheckBox { Name = "chk" + text, Text = text, Location = new Point(left, 404), AutoSize = true };
            Controls.Add(box);
            return box;
        }

        protected override void DisplayDevice()
        {
            base.DisplayDevice();
            chkDHCP.Checked = mDevice.DHCP;
            chkDNS.Checked = mDevice.DNS;
            chkENET.Checked = mDevice.ENET;
            chkSecureMode.Checked = mDevice.SecureMode;
        }

        protected override void GetDevice()
        {
            base.GetDevice();
            mDevice.DHCP = chkDHCP.Checked;
            mDevice.DNS = chkDNS.Checked;
            mDevice.ENET = chkENET.Checked;
            mDevice.SecureMode = chkSecureMode.Checked;
        }
    }
}
