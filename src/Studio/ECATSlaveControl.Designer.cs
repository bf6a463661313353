namespace Studio
{
    partial class ECATSlaveControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label labelAddress;
        private System.Windows.Forms.Label labelDevice;
        private LEDGrid ledGridInputs;
        private LEDGrid ledGridOutputs;
        private System.Windows.Forms.ContextMenuStrip slaveContext;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Button buttonExtData;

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
            this.labelAddress = new System.Windows.Forms.Label();
            this.labelDevice = new System.Windows.Forms.Label();
            this.slaveContext = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.labelStatus = new System.Windows.Forms.Label();
            this.buttonExtData = new System.Windows.Forms.Button();
            this.ledGridInputs = new Studio.LEDGrid();
            this.ledGridOutputs = new Studio.LEDGrid();
            this.slaveContext.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelAddress
            // 
            this.labelAddress.BackColor = System.Drawing.Color.FromArgb(64,0,0);
            this.labelAddress.Font = new System.Drawing.Font("OCR A Extended", 15F, System.Drawing.FontStyle.Bold);
            this.labelAddress.ForeColor = System.Drawing.Color.Yellow;
            this.labelAddress.Location = new System.Drawing.Point(4, 3);
            this.labelAddress.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelAddress.Name = "labelAddress";
            this.labelAddress.Size = new System.Drawing.Size(68, 37);
            this.labelAddress.TabIndex = 34;
            this.labelAddress.Text = "--";
            this.labelAddress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelDevice
            // 
            this.labelDevice.BackColor = System.Drawing.Color.FromArgb(60, 60, 60);
            this.labelDevice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelDevice.Font = new System.Drawing.Font("OCR A Extended", 10F);
            this.labelDevice.ForeColor = System.Drawing.Color.Yellow;
            this.labelDevice.Location = new System.Drawing.Point(5, 75);
            this.labelDevice.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelDevice.Name = "labelDevice";
            this.labelDevice.Padding = new System.Windows.Forms.Padding(1);
            this.labelDevice.Size = new System.Drawing.Size(67, 38);
            this.labelDevice.TabIndex = 38;
            this.labelDevice.Text = "ECAT Device";
            // 
            // slaveContext
            // 
            this.slaveContext.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1});
            this.slaveContext.Name = "slaveContext";
            this.slaveContext.Size = new System.Drawing.Size(157, 26);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(156, 22);
            this.toolStripMenuItem1.Text = "Create Override";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // labelStatus
            // 
            this.labelStatus.BackColor = System.Drawing.Color.FromArgb(100, 0, 0);
            this.labelStatus.Font = new System.Drawing.Font("OCR A Extended", 10F);
            this.labelStatus.ForeColor = System.Drawing.Color.Yellow;
            this.labelStatus.Location = new System.Drawing.Point(4, 44);
            this.labelStatus.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(68, 21);
            this.labelStatus.TabIndex = 52;
            this.labelStatus.Text = "OFFLINE";
            this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buttonExtData
            // 
            this.buttonExtData.AutoSize = true;
            this.buttonExtData.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonExtData.BackColor = System.Drawing.Color.FromArgb(50, 50, 50);
            this.buttonExtData.Enabled = false;
            this.buttonExtData.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.buttonExtData.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonExtData.ForeColor = System.Drawing.Color.LimeGreen;
            this.buttonExtData.Location = new System.Drawing.Point(10, 120);
            this.buttonExtData.Margin = new System.Windows.Forms.Padding(3, 0, 3, 10);
            this.buttonExtData.MinimumSize = new System.Drawing.Size(330, 0);
            this.buttonExtData.Name = "buttonExtData";
            this.buttonExtData.Size = new System.Drawing.Size(330, 25);
            this.buttonExtData.TabIndex = 54;
            this.buttonExtData.Text = "Display Extended Data";
            this.buttonExtData.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.buttonExtData.UseVisualStyleBackColor = false;
            this.buttonExtData.Click += new System.EventHandler(this.buttonExtData_Click);
            // 
            // ledGridInputs
            // 
            this.ledGridInputs.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.ledGridInputs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ledGridInputs.CellCount = 8;
            this.ledGridInputs.ColumnCount = 8;
            this.ledGridInputs.ColumnHeader = HeaderType.Text;
            this.ledGridInputs.ColumnText = new string[] {
        "1",
        "2",
        "3",
        "4"};
            this.ledGridInputs.Font = new System.Drawing.Font("OCR A Extended", 10F);
            this.ledGridInputs.ForeColor = System.Drawing.Color.Yellow;
            this.ledGridInputs.GridPadding = new System.Drawing.Size(30, 20);
            this.ledGridInputs.LEDActiveColor = System.Drawing.Color.FromArgb(255, 128, 0);
            this.ledGridInputs.LEDInactiveColor = System.Drawing.Color.DarkSlateGray;
            this.ledGridInputs.LEDSize = new System.Drawing.Size(15, 15);
            this.ledGridInputs.Location = new System.Drawing.Point(80, 25);
            this.ledGridInputs.Margin = new System.Windows.Forms.Padding(4);
            this.ledGridInputs.Name = "ledGridInputs";
            this.ledGridInputs.ReverseOrder = false;
            this.ledGridInputs.RowHeader = HeaderType.Text;
            this.ledGridInputs.RowText = new string[] {
        "IN"};
            this.ledGridInputs.Size = new System.Drawing.Size(260, 40);
            this.ledGridInputs.TabIndex = 39;
            // 
            // ledGridOutputs
            // 
            this.ledGridOutputs.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.ledGridOutputs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ledGridOutputs.CellCount = 8;
            this.ledGridOutputs.ColumnCount = 8;
            this.ledGridOutputs.ColumnHeader = HeaderType.Text;
            this.ledGridOutputs.ColumnText = new string[] {
        "1",
        "2",
        "3",
        "4"};
            this.ledGridOutputs.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ledGridOutputs.ForeColor = System.Drawing.Color.Yellow;
            this.ledGridOutputs.GridPadding = new System.Drawing.Size(30, 20);
            this.ledGridOutputs.LEDActiveColor = System.Drawing.Color.FromArgb(255, 128, 0);
            this.ledGridOutputs.LEDInactiveColor = System.Drawing.Color.DarkSlateGray;
            this.ledGridOutputs.LEDSize = new System.Drawing.Size(15, 15);
            this.ledGridOutputs.Location = new System.Drawing.Point(80, 73);
            this.ledGridOutputs.Margin = new System.Windows.Forms.Padding(4);
            this.ledGridOutputs.Name = "ledGridOutputs";
            this.ledGridOutputs.ReverseOrder = false;
            this.ledGridOutputs.RowHeader = HeaderType.Text;
            this.ledGridOutputs.RowText = new string[] {
        "OUT"};
            this.ledGridOutputs.Size = new System.Drawing.Size(260, 40);
            this.ledGridOutputs.TabIndex = 40;
            // 
            // ECATSlaveControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ContextMenuStrip = this.slaveContext;
            this.Controls.Add(this.buttonExtData);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.ledGridInputs);
            this.Controls.Add(this.ledGridOutputs);
            this.Controls.Add(this.labelDevice);
            this.Controls.Add(this.labelAddress);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            this.MinimumSize = new System.Drawing.Size(355, 123);
            this.Name = "ECATSlaveControl";
            this.Size = new System.Drawing.Size(353, 155);
            this.Click += new System.EventHandler(this.ASISlaveControl_Click);
            this.slaveContext.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
