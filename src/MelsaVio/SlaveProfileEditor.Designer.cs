namespace MelsaVio
{
    using System.Drawing;
    using System.Windows.Forms;

    partial class SlaveProfileEditor
    {
        private System.ComponentModel.IContainer? components = null;
        private Panel panel5; private Panel panel6; private Button buttonImport; private Button buttonRemove; private Button buttonAdd; private ListView listProfiles; private ColumnHeader columnHeader1; private ColumnHeader columnHeader2; private Panel panelOptions; private DataGridView gridShortTags; private GroupBox groupBox2; private DataGridViewTextBoxColumn ColumnText; private DataGridViewTextBoxColumn ColumnType; private DataGridViewTextBoxColumn ColumnIndex; private DataGridViewTextBoxColumn ColumnAttribute; private DataGridViewTextBoxColumn ColumnBitmask;
        protected override void Dispose(bool disposing) { if (disposing && components != null) { components.Dispose(); } base.Dispose(disposing); }
        private void InitializeComponent()
        {
            panel5 = new Panel();
            panel6 = new Panel();
            buttonImport = new Button();
            buttonRemove = new Button();
            buttonAdd = new Button();
            listProfiles = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            panelOptions = new Panel();
            groupBox2 = new GroupBox();
            gridShortTags = new DataGridView();
            ColumnText = new DataGridViewTextBoxColumn();
            ColumnType = new DataGridViewTextBoxColumn();
            ColumnIndex = new DataGridViewTextBoxColumn();
            ColumnAttribute = new DataGridViewTextBoxColumn();
            ColumnBitmask = new DataGridViewTextBoxColumn();
            panel5.SuspendLayout(); panel6.SuspendLayout(); panelOptions.SuspendLayout(); groupBox2.SuspendLayout(); ((System.ComponentModel.ISupportInitialize)gridShortTags).BeginInit();
            SuspendLayout();
            // panel5
            panel5.Controls.Add(panel6);
            panel5.Controls.Add(listProfiles);
            panel5.Dock = DockStyle.Left;
            panel5.Location = new Point(0, 0);
            panel5.Margin = new Padding(4, 3, 4, 3);
            panel5.Name = "panel5";
            panel5.Padding = new Padding(6);
            panel5.Size = new Size(233, 584);
            panel5.TabIndex = 2;
            // panel6
            panel6.Controls.Add(buttonImport);
            panel6.Controls.Add(buttonRemove);
            panel6.Controls.Add(buttonAdd);
            panel6.Dock = DockStyle.Bottom;
            panel6.Location = new Point(6, 542);
            panel6.Margin = new Padding(4, 3, 4, 3);
            panel6.Name = "panel6";
            panel6.Padding = new Padding(4, 3, 4, 3);
            panel6.Size = new Size(221, 36);
            panel6.TabIndex = 1;
            panel6.Visible = false;
            // buttonImport
            buttonImport.Dock = DockStyle.Right;
            buttonImport.Location = new Point(152, 3);
            buttonImport.Margin = new Padding(4, 3, 4, 3);
            buttonImport.Name = "buttonImport";
            buttonImport.Size = new Size(65, 30);
            buttonImport.TabIndex = 2;
            buttonImport.Text = "Import";
            buttonImport.UseVisualStyleBackColor = true;
            buttonImport.Visible = false;
            // buttonRemove
            buttonRemove.Dock = DockStyle.Left;
            buttonRemove.Location = new Point(60, 3);
            buttonRemove.Margin = new Padding(4, 3, 4, 3);
            buttonRemove.Name = "buttonRemove";
            buttonRemove.Size = new Size(57, 30);
            buttonRemove.TabIndex = 1;
            buttonRemove.Text = "-";
            buttonRemove.UseVisualStyleBackColor = true;
            buttonRemove.Click += buttonRemove_Click;
            // buttonAdd
            buttonAdd.Dock = DockStyle.Left;
            buttonAdd.Location = new Point(4, 3);
            buttonAdd.Margin = new Padding(4, 3, 4, 3);
            buttonAdd.Name = "buttonAdd";
            buttonAdd.Size = new Size(56, 30);
            buttonAdd.TabIndex = 0;
            buttonAdd.Text = "+";
            buttonAdd.UseVisualStyleBackColor = true;
            buttonAdd.Click += buttonAdd_Click;
            // listProfiles
            listProfiles.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            listProfiles.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
            listProfiles.FullRowSelect = true;
            listProfiles.Location = new Point(0, 0);
            listProfiles.Margin = new Padding(4, 3, 4, 3);
            listProfiles.MultiSelect = false;
            listProfiles.Name = "listProfiles";
            listProfiles.Size = new Size(233, 535);
            listProfiles.TabIndex = 0;
            listProfiles.UseCompatibleStateImageBehavior = false;
            listProfiles.View = View.Details;
            // columnHeader1
            columnHeader1.Text = "Name";
            columnHeader1.Width = 76;
            // columnHeader2
            columnHeader2.Text = "Model";
            columnHeader2.Width = 111;
            // panelOptions
            panelOptions.Controls.Add(groupBox2);
            panelOptions.Dock = DockStyle.Fill;
            panelOptions.Enabled = false;
            panelOptions.Location = new Point(233, 0);
            panelOptions.Margin = new Padding(4, 3, 4, 3);
            panelOptions.Name = "panelOptions";
            panelOptions.Size = new Size(654, 584);
            panelOptions.TabIndex = 3;
            // groupBox2
            groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            groupBox2.Controls.Add(gridShortTags);
            groupBox2.Location = new Point(7, 3);
            groupBox2.Margin = new Padding(4, 3, 4, 3);
            groupBox2.Name = "groupBox2";
            groupBox2.Padding = new Padding(4, 3, 4, 3);
            groupBox2.Size = new Size(631, 571);
            groupBox2.TabIndex = 7;
            groupBox2.TabStop = false;
            groupBox2.Text = "Settings";
            // gridShortTags
            gridShortTags.AllowUserToAddRows = false;
            gridShortTags.AllowUserToDeleteRows = false;
            gridShortTags.AllowUserToResizeRows = false;
            gridShortTags.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            gridShortTags.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            gridShortTags.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            gridShortTags.Columns.AddRange(new DataGridViewColumn[] { ColumnText, ColumnType, ColumnIndex, ColumnAttribute, ColumnBitmask });
            gridShortTags.Location = new Point(14, 22);
            gridShortTags.Margin = new Padding(4, 3, 4, 3);
            gridShortTags.Name = "gridShortTags";
            gridShortTags.RowHeadersVisible = false;
            gridShortTags.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToAllHeaders;
            gridShortTags.Size = new Size(598, 525);
            gridShortTags.TabIndex = 3;
            gridShortTags.CellValidating += gridShortTags_CellValidating;
            gridShortTags.CellValueChanged += gridShortTags_CellValueChanged;
            gridShortTags.KeyDown += gridShortTags_KeyDown;
            // ColumnText
            ColumnText.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            ColumnText.DataPropertyName = "SearchText";
            ColumnText.FillWeight = 200F;
            ColumnText.HeaderText = "Tag Text";
            ColumnText.Name = "ColumnText";
            // ColumnType
            ColumnType.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            ColumnType.DataPropertyName = "Type";
            ColumnType.HeaderText = "Type";
            ColumnType.Name = "ColumnType";
            // ColumnIndex
            ColumnIndex.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            ColumnIndex.DataPropertyName = "Index";
            ColumnIndex.HeaderText = "Index";
            ColumnIndex.Name = "ColumnIndex";
            // ColumnAttribute
            ColumnAttribute.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            ColumnAttribute.DataPropertyName = "Attribute";
            ColumnAttribute.HeaderText = "Attribute";
            ColumnAttribute.Name = "ColumnAttribute";
            // ColumnBitmask
            ColumnBitmask.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            ColumnBitmask.DataPropertyName = "Bitmask";
            ColumnBitmask.HeaderText = "BitMask";
            ColumnBitmask.Name = "ColumnBitmask";
            // SlaveProfileEditor
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panelOptions);
            Controls.Add(panel5);
            Margin = new Padding(4, 3, 4, 3);
            MinimumSize = new Size(887, 462);
            Name = "SlaveProfileEditor";
            Size = new Size(887, 584);
            panel5.ResumeLayout(false); panel6.ResumeLayout(false); panelOptions.ResumeLayout(false); groupBox2.ResumeLayout(false); ((System.ComponentModel.ISupportInitialize)gridShortTags).EndInit();
            ResumeLayout(false);
        }
    }
}
