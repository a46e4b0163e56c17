namespace NORLETO.Device.Locator
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.logWindowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkOtherDevices = new System.Windows.Forms.CheckBox();
            this.chkNorletoDevices = new System.Windows.Forms.CheckBox();
            this.cboNetwork = new System.Windows.Forms.ComboBox();
            this.rbAllNetworks = new System.Windows.Forms.RadioButton();
            this.button1 = new System.Windows.Forms.Button();
            this.lblIP = new System.Windows.Forms.Label();
            this.rbSearchSingleDevice = new System.Windows.Forms.RadioButton();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.dgvOtherDevices = new System.Windows.Forms.DataGridView();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.menuStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvOtherDevices)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(3, 3);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.Size = new System.Drawing.Size(729, 265);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.TabStop = false;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(751, 24);
            this.menuStrip1.TabIndex = 6;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem,
            this.logWindowToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // logWindowToolStripMenuItem
            // 
            this.logWindowToolStripMenuItem.Name = "logWindowToolStripMenuItem";
            this.logWindowToolStripMenuItem.Size = new System.Drawing.Size(139, 22);
            this.logWindowToolStripMenuItem.Text = "Log window";
            this.logWindowToolStripMenuItem.Click += new System.EventHandler(this.logWindowToolStripMenuItem_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox1.Controls.Add(this.chkOtherDevices);
            this.groupBox1.Controls.Add(this.chkNorletoDevices);
            this.groupBox1.Controls.Add(this.cboNetwork);
            this.groupBox1.Controls.Add(this.rbAllNetworks);
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox1.Controls.Add(this.lblIP);
            this.groupBox1.Controls.Add(this.rbSearchSingleDevice);
            this.groupBox1.Location = new System.Drawing.Point(264, 340);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(229, 160);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "search";
            // 
            // chkOtherDevices
            // 
            this.chkOtherDevices.AutoSize = true;
            this.chkOtherDevices.Checked = true;
            this.chkOtherDevices.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkOtherDevices.Location = new System.Drawing.Point(11, 120);
            this.chkOtherDevices.Name = "chkOtherDevices";
            this.chkOtherDevices.Size = new System.Drawing.Size(83, 17);
            this.chkOtherDevices.TabIndex = 7;
            this.chkOtherDevices.Text = "Accessories";
            this.chkOtherDevices.UseVisualStyleBackColor = true;
            this.chkOtherDevices.CheckedChanged += new System.EventHandler(this.chkNorletoDevices_CheckedChanged);
            // 
            // chkNorletoDevices
            // 
            this.chkNorletoDevices.AutoSize = true;
            this.chkNorletoDevices.Checked = true;
            this.chkNorletoDevices.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkNorletoDevices.Location = new System.Drawing.Point(11, 97);
            this.chkNorletoDevices.Name = "chkNorletoDevices";
            this.chkNorletoDevices.Size = new System.Drawing.Size(75, 17);
            this.chkNorletoDevices.TabIndex = 6;
            this.chkNorletoDevices.Text = "Controllers";
            this.chkNorletoDevices.UseVisualStyleBackColor = true;
            this.chkNorletoDevices.CheckedChanged += new System.EventHandler(this.chkNorletoDevices_CheckedChanged);
            // 
            // cboNetwork
            // 
            this.cboNetwork.FormattingEnabled = true;
            this.cboNetwork.Location = new System.Drawing.Point(93, 64);
            this.cboNetwork.Name = "cboNetwork";
            this.cboNetwork.Size = new System.Drawing.Size(128, 21);
            this.cboNetwork.TabIndex = 4;
            this.cboNetwork.Visible = false;
            // 
            // rbAllNetworks
            // 
            this.rbAllNetworks.AutoSize = true;
            this.rbAllNetworks.Checked = true;
            this.rbAllNetworks.Location = new System.Drawing.Point(8, 16);
            this.rbAllNetworks.Name = "rbAllNetworks";
            this.rbAllNetworks.Size = new System.Drawing.Size(84, 17);
            this.rbAllNetworks.TabIndex = 2;
            this.rbAllNetworks.TabStop = true;
            this.rbAllNetworks.Text = "All Networks";
            this.rbAllNetworks.UseVisualStyleBackColor = true;
            this.rbAllNetworks.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(146, 91);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 5;
            this.button1.Text = "Search";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // lblIP
            // 
            this.lblIP.AutoSize = true;
            this.lblIP.Location = new System.Drawing.Point(8, 64);
            this.lblIP.Name = "lblIP";
            this.lblIP.Size = new System.Drawing.Size(58, 13);
            this.lblIP.TabIndex = 2;
            this.lblIP.Text = "IP Address";
            this.lblIP.Visible = false;
            // 
            // rbSearchSingleDevice
            // 
            this.rbSearchSingleDevice.AutoSize = true;
            this.rbSearchSingleDevice.Location = new System.Drawing.Point(8, 40);
            this.rbSearchSingleDevice.Name = "rbSearchSingleDevice";
            this.rbSearchSingleDevice.Size = new System.Drawing.Size(72, 17);
            this.rbSearchSingleDevice.TabIndex = 3;
            this.rbSearchSingleDevice.Text = "Device IP";
            this.rbSearchSingleDevice.UseVisualStyleBackColor = true;
            this.rbSearchSingleDevice.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // textBox1
            // 
            this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.textBox1.Location = new System.Drawing.Point(8, 340);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox1.Size = new System.Drawing.Size(248, 160);
            this.textBox1.TabIndex = 8;
            this.textBox1.TabStop = false;
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(8, 37);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(743, 297);
            this.tabControl1.TabIndex = 9;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.dataGridView1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(735, 271);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Controllers";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.dgvOtherDevices);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(735, 271);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Accessories";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // dgvOtherDevices
            // 
            this.dgvOtherDevices.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvOtherDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvOtherDevices.Location = new System.Drawing.Point(3, 3);
            this.dgvOtherDevices.Name = "dgvOtherDevices";
            this.dgvOtherDevices.ReadOnly = true;
            this.dgvOtherDevices.Size = new System.Drawing.Size(729, 265);
            this.dgvOtherDevices.TabIndex = 1;
            this.dgvOtherDevices.TabStop = false;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(751, 502);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.Text = "NORLETO IP Locator";
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvOtherDevices)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        protected System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblIP;
        protected System.Windows.Forms.Button button1;
        protected System.Windows.Forms.RadioButton rbSearchSingleDevice;
        protected System.Windows.Forms.RadioButton rbAllNetworks;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.ToolTip toolTip1;
        protected System.Windows.Forms.ComboBox cboNetwork;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.DataGridView dgvOtherDevices;
        protected System.Windows.Forms.CheckBox chkOtherDevices;
        protected System.Windows.Forms.CheckBox chkNorletoDevices;
        private System.Windows.Forms.ToolStripMenuItem logWindowToolStripMenuItem;
        private System.Windows.Forms.Timer timer1;
    }
}
