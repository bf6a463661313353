namespace MelsaVio.Controls
{
    partial class SlaveMapEditor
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
            this.slaveMapGrid = new System.Windows.Forms.DataGridView();
            this.columnSlave = new System.Windows.Forms.DataGridViewComboBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.slaveMapGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // slaveMapGrid
            // 
            this.slaveMapGrid.AllowUserToAddRows = false;
            this.slaveMapGrid.AllowUserToDeleteRows = false;
            this.slaveMapGrid.AllowUserToResizeColumns = false;
            this.slaveMapGrid.AllowUserToResizeRows = false;
            this.slaveMapGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.slaveMapGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.slaveMapGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.slaveMapGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.columnSlave});
            this.slaveMapGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.slaveMapGrid.Location = new System.Drawing.Point(0, 0);
            this.slaveMapGrid.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.slaveMapGrid.MultiSelect = false;
            this.slaveMapGrid.Name = "slaveMapGrid";
            this.slaveMapGrid.RowHeadersWidth = 100;
            this.slaveMapGrid.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.slaveMapGrid.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.slaveMapGrid.Size = new System.Drawing.Size(738, 513);
            this.slaveMapGrid.TabIndex = 6;
            // 
            // columnSlave
            // 
            this.columnSlave.DataPropertyName = "Slave";
            this.columnSlave.HeaderText = "Device";
            this.columnSlave.Name = "columnSlave";
            // 
            // SlaveMapEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.slaveMapGrid);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "SlaveMapEditor";
            this.Size = new System.Drawing.Size(738, 513);
            ((System.ComponentModel.ISupportInitialize)(this.slaveMapGrid)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.DataGridView slaveMapGrid;
        private System.Windows.Forms.DataGridViewComboBoxColumn columnSlave;
    }
}
