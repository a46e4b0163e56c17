/*
 * Extends the Norleto6 dialog with an RSI table that is kept in two fields rather than in
 * controls. DisplayDevice loads the table and hub count from the device. The "Configure RSI"
 * button opens frmSetRSITable on the current table and keeps its data and hub count when the
 * dialog ends with OK. GetDevice writes both fields to mDevice. ShowHandleBaudrateDisplay shows
 * the button only when one of the first three application channels reads "rsi".
 */
using System;
using System.Windows.Forms;

namespace NORLETO.Device.Locator
{
    public class Norleto7DeviceWindow : Norleto6DeviceWindow
    {
        /// <summary>
        /// Holds the table between DisplayDevice and GetDevice. It stays null until one of those,
        /// or the RSI dialog, assigns it, and GetDevice passes on whatever it holds.
        /// </summary>
        private byte[] rsiConfig;
        private byte numOfRSIHub;
        private System.Windows.Forms.Button btnSetRSITable;
        private System.ComponentModel.IContainer components = null;

        public Norleto7DeviceWindow()
        {
            InitializeComponent();
        }

        private void btnSetRSITable_Click(object sender, EventArgs e)
        {
            frmSetRSITable form = new frmSetRSITable(rsiConfig);
            System.Windows.Forms.DialogResult result = form.ShowDialog();

            // Cancel or closing the dialog leaves both fields unchanged, so the values loaded by
            // DisplayDevice remain.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.rsiConfig = form.data;
                this.numOfRSIHub = form.hubNum;
            }
        }

        protected override void DisplayDevice()
        {
            base.DisplayDevice();
            this.rsiConfig = Device.RSIConfig;
            this.numOfRSIHub = Device.numOfRSIHubs;
        }

        protected override void GetDevice()
        {
            try
            {
                // The base GetDevice chain catches its own exceptions, so the RSI fields are
                // written even after an earlier field fails.
                base.GetDevice();
                mDevice.RSIConfig = this.rsiConfig;
                mDevice.numOfRSIHubs = this.numOfRSIHub;
            }
            catch (System.Exception exp)
            {
                System.Console.WriteLine("{0}.{1}:{2}", GetType().FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, exp.Message);
                System.Windows.Forms.MessageBox.Show(exp.Message);
            }
        }

        protected override void ShowHandleBaudrateDisplay()
        {
            // The base display is updated first, then only the RSI button's visibility is decided
            // here.
            base.ShowHandleBaudrateDisplay();

            try
            {
                string[] appChannels = AppChannelText();

                // The comparison ignores case and surrounding spaces, so " RSI " matches. A result
                // with fewer than three entries, or a null entry, throws into the catch below, and
                // the button keeps its previous visibility.
                if (appChannels[0].ToLower().Trim() == "rsi" || appChannels[1].ToLower().Trim() == "rsi" || appChannels[2].ToLower().Trim() == "rsi")
                {
                    this.btnSetRSITable.Visible = true;
                }
                else
                {
                    this.btnSetRSITable.Visible = false;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("{0}.{1}:{2}", GetType().FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message);
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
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
            this.btnSetRSITable = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnSetRSITable
            // 
            this.btnSetRSITable.Location = new System.Drawing.Point(178, 271);
            this.btnSetRSITable.Name = "btnSetRSITable";
            this.btnSetRSITable.Size = new System.Drawing.Size(72, 44);
            this.btnSetRSITable.TabIndex = 92;
            this.btnSetRSITable.Text = "Configure RSI";
            this.btnSetRSITable.UseVisualStyleBackColor = true;
            this.btnSetRSITable.Click += new System.EventHandler(this.btnSetRSITable_Click);
            // 
            // Norleto7DeviceWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(272, 576);
            this.Controls.Add(this.btnSetRSITable);
            this.Name = "Norleto7DeviceWindow";
            this.Text = "Norleto7DeviceWindow";
            this.Controls.SetChildIndex(this.txtPort, 0);
            this.Controls.SetChildIndex(this.btnReset, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnSetRSITable, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
