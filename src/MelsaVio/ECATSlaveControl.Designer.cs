namespace MelsaVio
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            labelAddress = new System.Windows.Forms.Label();
            labelDevice = new System.Windows.Forms.Label();
            slaveContext = new System.Windows.Forms.ContextMenuStrip(components);
            toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            readWriteSDOToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            labelStatus = new System.Windows.Forms.Label();
            buttonExtData = new System.Windows.Forms.Button();
            ledGridInputs = new LEDGrid();
            ledGridOutputs = new LEDGrid();
            labelVersion = new System.Windows.Forms.Label();
            slaveContext.SuspendLayout();
            SuspendLayout();
            // 
            // labelAddress
            // 
            labelAddress.BackColor = System.Drawing.Color.FromArgb(64, 0, 0);
            labelAddress.Font = new System.Drawing.Font("OCR A Extended", 15F, System.Drawing.FontStyle.Bold);
            labelAddress.ForeColor = System.Drawing.Color.Yellow;
            labelAddress.Location = new System.Drawing.Point(4, 3);
            labelAddress.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            labelAddress.Name = "labelAddress";
            labelAddress.Size = new System.Drawing.Size(68, 37);
            labelAddress.TabIndex = 34;
            labelAddress.Text = "--";
            labelAddress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelDevice
            // 
            labelDevice.BackColor = System.Drawing.Color.FromArgb(60, 60, 60);
            labelDevice.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            labelDevice.Font = new System.Drawing.Font("OCR A Extended", 10F);
            labelDevice.ForeColor = System.Drawing.Color.Yellow;
            labelDevice.Location = new System.Drawing.Point(80, 3);
            labelDevice.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            labelDevice.Name = "labelDevice";
            labelDevice.Padding = new System.Windows.Forms.Padding(1);
            labelDevice.Size = new System.Drawing.Size(102, 23);
            labelDevice.TabIndex = 38;
            labelDevice.Text = "ECAT Device";
            // 
            // slaveContext
            // 
            slaveContext.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripMenuItem1, readWriteSDOToolStripMenuItem });
            slaveContext.Name = "slaveContext";
            slaveContext.Size = new System.Drawing.Size(160, 48);
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Size = new System.Drawing.Size(159, 22);
            toolStripMenuItem1.Text = "Create Override";
            toolStripMenuItem1.Visible = false;
            toolStripMenuItem1.Click += toolStripMenuItem1_Click;
            // 
            // readWriteSDOToolStripMenuItem
            // 
            readWriteSDOToolStripMenuItem.Name = "readWriteSDOToolStripMenuItem";
            readWriteSDOToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
            readWriteSDOToolStripMenuItem.Text = "Read/Write SDO";
            readWriteSDOToolStripMenuItem.Click += readWriteSDOToolStripMenuItem_Click;
            // 
            // labelStatus
            // 
            labelStatus.BackColor = System.Drawing.Color.FromArgb(100, 0, 0);
            labelStatus.Font = new System.Drawing.Font("OCR A Extended", 10F);
            labelStatus.ForeColor = System.Drawing.Color.Yellow;
            labelStatus.Location = new System.Drawing.Point(4, 44);
            labelStatus.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            labelStatus.Name = "labelStatus";
            labelStatus.Size = new System.Drawing.Size(68, 21);
            labelStatus.TabIndex = 52;
            labelStatus.Text = "OFFLINE";
            labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buttonExtData
            // 
            buttonExtData.AutoSize = true;
            buttonExtData.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            buttonExtData.BackColor = System.Drawing.Color.FromArgb(50, 50, 50);
            buttonExtData.Enabled = false;
            buttonExtData.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            buttonExtData.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            buttonExtData.ForeColor = System.Drawing.Color.LimeGreen;
            buttonExtData.Location = new System.Drawing.Point(10, 120);
            buttonExtData.Margin = new System.Windows.Forms.Padding(3, 0, 3, 10);
            buttonExtData.MinimumSize = new System.Drawing.Size(330, 0);
            buttonExtData.Name = "buttonExtData";
            buttonExtData.Size = new System.Drawing.Size(330, 25);
            buttonExtData.TabIndex = 54;
            buttonExtData.Text = "Display Extended Data";
            buttonExtData.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            buttonExtData.UseVisualStyleBackColor = false;
            buttonExtData.Click += buttonExtData_Click;
            // 
            // ledGridInputs
            // 
            ledGridInputs.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            ledGridInputs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            ledGridInputs.CellCount = 8;
            ledGridInputs.ColumnCount = 8;
            ledGridInputs.ColumnHeader = HeaderType.Text;
            ledGridInputs.ColumnText = new string[] { "1", "2", "3", "4", "5", "6" };
            ledGridInputs.Font = new System.Drawing.Font("OCR A Extended", 10F);
            ledGridInputs.ForeColor = System.Drawing.Color.Yellow;
            ledGridInputs.GridPadding = new System.Drawing.Size(30, 20);
            ledGridInputs.LEDActiveColor = System.Drawing.Color.FromArgb(255, 128, 0);
            ledGridInputs.LEDInactiveColor = System.Drawing.Color.DarkSlateGray;
            ledGridInputs.LEDSize = new System.Drawing.Size(15, 15);
            ledGridInputs.Location = new System.Drawing.Point(80, 25);
            ledGridInputs.Margin = new System.Windows.Forms.Padding(4);
            ledGridInputs.Name = "ledGridInputs";
            ledGridInputs.ReverseOrder = false;
            ledGridInputs.RowHeader = HeaderType.Text;
            ledGridInputs.RowText = new string[] { "IN" };
            ledGridInputs.Size = new System.Drawing.Size(260, 40);
            ledGridInputs.TabIndex = 39;
            // 
            // ledGridOutputs
            // 
            ledGridOutputs.BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            ledGridOutputs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            ledGridOutputs.CellCount = 8;
            ledGridOutputs.ColumnCount = 8;
            ledGridOutputs.ColumnHeader = HeaderType.Text;
            ledGridOutputs.ColumnText = new string[] { "1", "2", "3", "4", "5", "6" };
            ledGridOutputs.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            ledGridOutputs.ForeColor = System.Drawing.Color.Yellow;
            ledGridOutputs.GridPadding = new System.Drawing.Size(30, 20);
            ledGridOutputs.LEDActiveColor = System.Drawing.Color.FromArgb(255, 128, 0);
            ledGridOutputs.LEDInactiveColor = System.Drawing.Color.DarkSlateGray;
            ledGridOutputs.LEDSize = new System.Drawing.Size(15, 15);
            ledGridOutputs.Location = new System.Drawing.Point(80, 73);
            ledGridOutputs.Margin = new System.Windows.Forms.Padding(4);
            ledGridOutputs.Name = "ledGridOutputs";
            ledGridOutputs.ReverseOrder = false;
            ledGridOutputs.RowHeader = HeaderType.Text;
            ledGridOutputs.RowText = new string[] { "OUT" };
            ledGridOutputs.Size = new System.Drawing.Size(260, 40);
            ledGridOutputs.TabIndex = 40;
            // 
            // labelVersion
            // 
            labelVersion.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            labelVersion.ForeColor = System.Drawing.Color.Yellow;
            labelVersion.Location = new System.Drawing.Point(258, 6);
            labelVersion.Name = "labelVersion";
            labelVersion.Size = new System.Drawing.Size(82, 15);
            labelVersion.TabIndex = 55;
            labelVersion.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ECATSlaveControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            BackColor = System.Drawing.Color.FromArgb(45, 45, 45);
            BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            ContextMenuStrip = slaveContext;
            Controls.Add(labelVersion);
            Controls.Add(buttonExtData);
            Controls.Add(labelStatus);
            Controls.Add(ledGridInputs);
            Controls.Add(ledGridOutputs);
            Controls.Add(labelDevice);
            Controls.Add(labelAddress);
            Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            Margin = new System.Windows.Forms.Padding(5, 4, 5, 4);
            MinimumSize = new System.Drawing.Size(355, 123);
            Name = "ECATSlaveControl";
            Size = new System.Drawing.Size(353, 155);
            Click += ASISlaveControl_Click;
            slaveContext.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

    #endregion
    private System.Windows.Forms.Label labelStatus;
    private System.Windows.Forms.Button buttonExtData;
    private System.Windows.Forms.ToolStripMenuItem readWriteSDOToolStripMenuItem;
    private System.Windows.Forms.Label labelVersion;
}
}
