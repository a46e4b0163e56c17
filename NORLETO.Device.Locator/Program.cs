using System;
using System.Windows.Forms;

namespace NORLETO.Device.Locator
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }

        /// <summary>
        /// Four dotted parts, each a number from 0 to 255, as MainForm checks a typed address.
        /// </summary>
        public static bool IsValidIpAddress(string ip)
        {
            return MainForm.IsValidIP(ip);
        }
    }
}
