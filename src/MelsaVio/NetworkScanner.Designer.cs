namespace MelsaVio
{
    partial class NetworkScanner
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
            components = new System.ComponentModel.Container();
            gridSlaves = new DataGridView();
            ColumnAddress = new DataGridViewTextBoxColumn();
            ColumnConfig = new DataGridViewTextBoxColumn();
            ColumnProfile = new DataGridViewComboBoxColumn();
            contextGridSlaves = new ContextMenuStrip(components);
            toolStripMenuItem1 = new ToolStripMenuItem();
            buttonProfileEditor = new Button();
            buttonClose = new Button();
            buttonScan = new Button();
            button2 = new Button();
            SelectBox = new ComboBox();
            AssignBox = new ComboBox();
            label1 = new Label();
            label2 = new Label();
            tableLayoutPanel1 = new TableLayoutPanel();
            panel3 = new Panel();
            panel1 = new Panel();
            ((System.ComponentModel.ISupportInitialize)gridSlaves).BeginInit();
            contextGridSlaves.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            panel3.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // gridSlaves
            // 
            gridSlaves.AllowUserToAddRows = false;
            gridSlaves.AllowUserToDeleteRows = false;
            gridSlaves.AllowUserToResizeColumns = false;
            gridSlaves.AllowUserToResizeRows = false;
            gridSlaves.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            gridSlaves.Columns.AddRange(new DataGridViewColumn[] { ColumnAddress, ColumnConfig, ColumnProfile });
            gridSlaves.ContextMenuStrip = contextGridSlaves;
            gridSlaves.Dock = DockStyle.Fill;
            gridSlaves.Location = new System.Drawing.Point(0, 0);
            gridSlaves.Margin = new Padding(4, 3, 4, 3);
            gridSlaves.Name = "gridSlaves";
            gridSlaves.RowHeadersVisible = false;
            gridSlaves.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gridSlaves.Size = new System.Drawing.Size(933, 462);
            gridSlaves.TabIndex = 0;
            gridSlaves.SelectionChanged += gridSlaves_SelectionChanged;
            gridSlaves.MouseDown += SlaveGrid_MouseDown;
            // 
            // ColumnAddress
            // 
            ColumnAddress.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            ColumnAddress.HeaderText = "Address";
            ColumnAddress.Name = "ColumnAddress";
            ColumnAddress.ReadOnly = true;
            // 
            // ColumnConfig
            // 
            ColumnConfig.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            ColumnConfig.HeaderText = "Model";
            ColumnConfig.Name = "ColumnConfig";
            ColumnConfig.ReadOnly = true;
            // 
            // ColumnProfile
            // 
            ColumnProfile.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            ColumnProfile.HeaderText = "Profile";
            ColumnProfile.Name = "ColumnProfile";
            // 
            // contextGridSlaves
            // 
            contextGridSlaves.Items.AddRange(new ToolStripItem[] { toolStripMenuItem1 });
            contextGridSlaves.Name = "contextGridSlaves";
            contextGridSlaves.Size = new System.Drawing.Size(164, 26);
            contextGridSlaves.Opening += Context_OnOpening;
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Size = new System.Drawing.Size(163, 22);
            toolStripMenuItem1.Text = "Edit Slave Config";
            toolStripMenuItem1.Click += Context_ChangeAddress;
            // 
            // buttonProfileEditor
            // 
            buttonProfileEditor.Anchor = AnchorStyles.None;
            buttonProfileEditor.Location = new System.Drawing.Point(314, 15);
            buttonProfileEditor.Margin = new Padding(4, 3, 4, 3);
            buttonProfileEditor.Name = "buttonProfileEditor";
            buttonProfileEditor.Size = new System.Drawing.Size(94, 27);
            buttonProfileEditor.TabIndex = 3;
            buttonProfileEditor.Text = "Profile Editor";
            buttonProfileEditor.UseVisualStyleBackColor = true;
            buttonProfileEditor.Click += ButtonEditProfiles_Click;
            // 
            // buttonClose
            // 
            buttonClose.Anchor = AnchorStyles.None;
            buttonClose.Location = new System.Drawing.Point(834, 15);
            buttonClose.Margin = new Padding(4, 3, 4, 3);
            buttonClose.Name = "buttonClose";
            buttonClose.Size = new System.Drawing.Size(88, 27);
            buttonClose.TabIndex = 2;
            buttonClose.Text = "Close";
            buttonClose.UseVisualStyleBackColor = true;
            buttonClose.Click += ButtonClose_Click;
            // 
            // buttonScan
            // 
            buttonScan.Anchor = AnchorStyles.None;
            buttonScan.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            buttonScan.Location = new System.Drawing.Point(21, 15);
            buttonScan.Margin = new Padding(4, 3, 4, 3);
            buttonScan.Name = "buttonScan";
            buttonScan.Size = new System.Drawing.Size(164, 27);
            buttonScan.TabIndex = 0;
            buttonScan.Text = "Scan EtherCAT Network";
            buttonScan.UseVisualStyleBackColor = true;
            buttonScan.Click += ButtonScan_Click;
            // 
            // button2
            // 
            button2.Anchor = AnchorStyles.None;
            button2.Location = new System.Drawing.Point(212, 15);
            button2.Margin = new Padding(4, 3, 4, 3);
            button2.Name = "button2";
            button2.Size = new System.Drawing.Size(92, 27);
            button2.TabIndex = 5;
            button2.Text = "SlaveList";
            button2.UseVisualStyleBackColor = true;
            button2.Click += button2_Click;
            // 
            // SelectBox
            // 
            SelectBox.Dock = DockStyle.Fill;
            SelectBox.DropDownStyle = ComboBoxStyle.DropDownList;
            SelectBox.Enabled = false;
            SelectBox.FormattingEnabled = true;
            SelectBox.Location = new System.Drawing.Point(0, 15);
            SelectBox.Margin = new Padding(4, 3, 4, 3);
            SelectBox.Name = "SelectBox";
            SelectBox.Size = new System.Drawing.Size(197, 23);
            SelectBox.TabIndex = 5;
            SelectBox.SelectedIndexChanged += SelectBox_SelectedIndexChanged;
            // 
            // AssignBox
            // 
            AssignBox.Dock = DockStyle.Fill;
            AssignBox.DropDownStyle = ComboBoxStyle.DropDownList;
            AssignBox.Enabled = false;
            AssignBox.FormattingEnabled = true;
            AssignBox.Location = new System.Drawing.Point(0, 15);
            AssignBox.Margin = new Padding(4, 3, 4, 3);
            AssignBox.Name = "AssignBox";
            AssignBox.Size = new System.Drawing.Size(197, 23);
            AssignBox.TabIndex = 6;
            AssignBox.SelectedIndexChanged += AssignBox_SelectedIndexChanged;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Dock = DockStyle.Top;
            label1.Location = new System.Drawing.Point(0, 0);
            label1.Margin = new Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(38, 15);
            label1.TabIndex = 7;
            label1.Text = "Select";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Dock = DockStyle.Top;
            label2.Location = new System.Drawing.Point(0, 0);
            label2.Margin = new Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(89, 15);
            label2.TabIndex = 7;
            label2.Text = "Assign Selected";
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
            tableLayoutPanel1.ColumnCount = 6;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 22.22222F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 11.11111F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 11.11111F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 22.22222F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 22.22222F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 11.11111F));
            tableLayoutPanel1.Controls.Add(buttonProfileEditor, 2, 0);
            tableLayoutPanel1.Controls.Add(button2, 1, 0);
            tableLayoutPanel1.Controls.Add(buttonScan, 0, 0);
            tableLayoutPanel1.Controls.Add(panel3, 4, 0);
            tableLayoutPanel1.Controls.Add(buttonClose, 5, 0);
            tableLayoutPanel1.Controls.Add(panel1, 3, 0);
            tableLayoutPanel1.Dock = DockStyle.Bottom;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 462);
            tableLayoutPanel1.Margin = new Padding(4, 3, 4, 3);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.Size = new System.Drawing.Size(933, 57);
            tableLayoutPanel1.TabIndex = 8;
            // 
            // panel3
            // 
            panel3.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panel3.Controls.Add(AssignBox);
            panel3.Controls.Add(label2);
            panel3.Location = new System.Drawing.Point(623, 4);
            panel3.Margin = new Padding(4, 3, 4, 3);
            panel3.Name = "panel3";
            panel3.Size = new System.Drawing.Size(197, 49);
            panel3.TabIndex = 2;
            // 
            // panel1
            // 
            panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panel1.Controls.Add(SelectBox);
            panel1.Controls.Add(label1);
            panel1.Location = new System.Drawing.Point(417, 4);
            panel1.Margin = new Padding(4, 3, 4, 3);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(197, 49);
            panel1.TabIndex = 6;
            // 
            // NetworkScanner
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(933, 519);
            Controls.Add(gridSlaves);
            Controls.Add(tableLayoutPanel1);
            DoubleBuffered = true;
            Margin = new Padding(4, 3, 4, 3);
            Name = "NetworkScanner";
            Text = "EtherCAT Network Browser";
            ((System.ComponentModel.ISupportInitialize)gridSlaves).EndInit();
            contextGridSlaves.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            panel3.ResumeLayout(false);
            panel3.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }

        private DataGridView gridSlaves;
        private Button buttonClose;
        private Button buttonScan;
        private Button buttonProfileEditor;
        private ContextMenuStrip contextGridSlaves;
        private ToolStripMenuItem toolStripMenuItem1;
        private Button button2;
        private Label label2;
        private Label label1;
        private ComboBox AssignBox;
        private ComboBox SelectBox;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel3;
        private Panel panel1;
        private DataGridViewTextBoxColumn ColumnAddress;
        private DataGridViewTextBoxColumn ColumnConfig;
        private DataGridViewComboBoxColumn ColumnProfile;
    }
}
