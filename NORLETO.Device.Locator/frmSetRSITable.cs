/*
 * Shows the table as decimal byte values joined by spaces. OK parses the text and accepts it only
 * if it holds exactly 16 values. It then stores data and hubNum and closes with OK; the caller
 * reads these public fields afterwards.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NORLETO.Device.Locator
{
    /// <summary>
    /// Edits the 16-byte RSI table, one number per byte separated by spaces, and the hub count.
    /// </summary>
    public class frmSetRSITable : Form
    {
        public byte[] data;
        public byte hubNum;
        private TextBox txtTable;
        private NumericUpDown numHubs;

        public frmSetRSITable(byte[] data)
        {
            // Null gives sixteen zeros. A non-null array of any length is shown as it is.
            this.data = data ?? new byte[16];
            Text = "RSI table";
            ClientSize = new Size(278, 110);
            txtTable = new TextBox { Name = "txtTable", Location = new Point(9, 12), Size = new Size(260, 20), Text = string.Join(" ", this.data) };
            // The hub count runs from 0 to 16 and always starts at 0.
            numHubs = new NumericUpDown { Name = "numHubs", Location = new Point(99, 42), Size = new Size(60, 20), Maximum = 16 };
            Button btnOK = new Button { Name = "btnOK", Text = "OK", Location = new Point(99, 76), Size = new Size(75, 23) };
            btnOK.Click += btnOK_Click;
            Controls.Add(new Label { Text = "Hubs", Location = new Point(9, 45), AutoSize = true });
            Controls.AddRange(new Control[] { txtTable, numHubs, btnOK });
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Runs of spaces are allowed, but other whitespace is not a separator. byte.Parse
                // throws on "256" or "a", and that message is shown.
                byte[] table = txtTable.Text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(byte.Parse).ToArray();
                if (table.Length != 16) throw new Exception("the RSI table takes 16 numbers from 0 to 255");
                // data is replaced only after every check passes.
                data = table;
                hubNum = (byte)numHubs.Value;
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
