/*
 * Adds a "2 Door" checkbox to the Norleto5 dialog. DisplayDevice copies Device.TwoDoor into the
 * box, and GetDevice writes it back to mDevice.TwoDoor after the base classes have filled in their
 * fields.
 */
using System;
using System.Windows.Forms;

namespace NORLETO.Device.Locator
{
    /// <summary>
    /// Adds a two-door option to the Norleto5 window.
    /// </summary>
    public class Norleto6DeviceWindow : Norleto5DeviceWindow
    {
        private System.Windows.Forms.CheckBox chk2Door;
        private System.ComponentModel.IContainer components = null;

        public Norleto6DeviceWindow()
        {
            InitializeComponent();
        }

        protected override void DisplayDevice()
        {
            base.DisplayDevice();
            this.chk2Door.Checked = Device.TwoDoor;
        }

        protected override void GetDevice()
        {
            try
            {
                // Norleto5DeviceWindow.GetDevice catches and shows its own exceptions, so TwoDoor
                // is still assigned after a keep-alive field fails to parse.
                base.GetDevice();

                mDevice.TwoDoor = this.chk2Door.Checked;
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine("{0}.{1}:{2}", GetType().FullName, System.Reflection.MethodBase.GetCurrentMethod().Name, e.Message);
                System.Windows.Forms.MessageBox.Show(e.Message);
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


        private void InitializeComponent()
        {
            this.chk2Door = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // chk2Door
            // 
            this.chk2Door.AutoSize = true;
            this.chk2Door.Location = new System.Drawing.Point(210, 326);
            this.chk2Door.Name = "chk2Door";
            this.chk2Door.Size = new System.Drawing.Size(58, 17);
            this.chk2Door.TabIndex = 91;
            this.chk2Door.Text = "2 Door";
            this.chk2Door.UseVisualStyleBackColor = true;
            // 
            // Norleto6DeviceWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(275, 579);
            this.Controls.Add(this.chk2Door);
            this.Name = "Norleto6DeviceWindow";
            this.Text = "Norleto6DeviceWindow";
            this.Controls.SetChildIndex(this.txtPort, 0);
            this.Controls.SetChildIndex(this.btnReset, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.chk2Door, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
