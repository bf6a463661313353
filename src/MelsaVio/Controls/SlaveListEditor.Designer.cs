namespace MelsaVio.Controls
{
    partial class SlaveListEditor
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
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.slaveListGrid = new System.Windows.Forms.DataGridView();
            this.columnProfile = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.columnDesc = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnButtonRemove = new System.Windows.Forms.DataGridViewButtonColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.slaveListGrid)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // slaveListGrid
            // 
            this.slaveListGrid.AllowUserToAddRows = false;
            this.slaveListGrid.AllowUserToDeleteRows = false;
            this.slaveListGrid.AllowUserToResizeColumns = false;
            this.slaveListGrid.AllowUserToResizeRows = false;
            this.slaveListGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.slaveListGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.slaveListGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.slaveListGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnProfile,
            this.columnDesc,
            this.ColumnButtonRemove});
            this.slaveListGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.slaveListGrid.Location = new System.Drawing.Point(0, 35);
            this.slaveListGrid.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.slaveListGrid.MultiSelect = false;
            this.slaveListGrid.Name = "slaveListGrid";
            this.slaveListGrid.RowHeadersWidth = 60;
            this.slaveListGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.slaveListGrid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.slaveListGrid.Size = new System.Drawing.Size(678, 519);
            this.slaveListGrid.TabIndex = 5;
            this.slaveListGrid.TabStop = false;
            this.slaveListGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnCellClick);
            this.slaveListGrid.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.slaveListGrid_CellContentClick);
            this.slaveListGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.slaveListGrid_KeyDown);
            // 
            // columnProfile
            // 
            this.columnProfile.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.columnProfile.DataPropertyName = "\"Profile\"";
            this.columnProfile.FillWeight = 50F;
            this.columnProfile.Frozen = true;
            this.columnProfile.HeaderText = "Profile";
            this.columnProfile.Name = "columnProfile";
            this.columnProfile.ToolTipText = "Slave Device Profile that defines protocol and available IO.";
            this.columnProfile.Width = 173;
            // 
            // columnDesc
            // 
            this.columnDesc.FillWeight = 70F;
            this.columnDesc.HeaderText = "Description";
            this.columnDesc.Name = "columnDesc";
            this.columnDesc.ToolTipText = "Slave Description. Editor use only.";
            // 
            // ColumnButtonRemove
            // 
            this.ColumnButtonRemove.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.ColumnButtonRemove.FillWeight = 30F;
            this.ColumnButtonRemove.HeaderText = "";
            this.ColumnButtonRemove.MinimumWidth = 100;
            this.ColumnButtonRemove.Name = "ColumnButtonRemove";
            this.ColumnButtonRemove.Text = "Clear";
            this.ColumnButtonRemove.UseColumnTextForButtonValue = true;
            this.ColumnButtonRemove.Width = 132;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.checkBox1);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(678, 35);
            this.panel1.TabIndex = 6;
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(237, 8);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(156, 19);
            this.checkBox1.TabIndex = 3;
            this.checkBox1.Text = "Hide Unmapped Devices";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(4, 3);
            this.button2.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(105, 27);
            this.button2.TabIndex = 2;
            this.button2.Text = "Device Report";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(556, 3);
            this.button1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(118, 27);
            this.button1.TabIndex = 0;
            this.button1.Text = "Clear All";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // SlaveListEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.slaveListGrid);
            this.Controls.Add(this.panel1);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "SlaveListEditor";
            this.Size = new System.Drawing.Size(678, 554);
            ((System.ComponentModel.ISupportInitialize)(this.slaveListGrid)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView slaveListGrid;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.DataGridViewComboBoxColumn columnProfile;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnDesc;
        private System.Windows.Forms.DataGridViewButtonColumn ColumnButtonRemove;
    }
}
