using System.Drawing;
using System.Windows.Forms;

namespace NORLETO.Device.Locator
{
    /// <summary>
    /// The log window's probe choices; RouterWindow sends the NORLETO3 probe while chkNorleto3 is
    /// checked.
    /// </summary>
    public class LogWindow : Form
    {
        private static LogWindow instance;
        public CheckBox chkNorleto3;

        public LogWindow()
        {
            Text = "Log window";
            chkNorleto3 = new CheckBox { Name = "chkNorleto3", Text = "NORLETO3", Checked = true, Location = new Point(9, 12), AutoSize = true };
            Controls.Add(chkNorleto3);
        }

        public static LogWindow Instance
        {
            get
            {
                if (instance == null || instance.IsDisposed)
                    instance = new LogWindow();
                return instance;
            }
        }
    }
}
