using System.Windows.Forms;

namespace Studio
{
    partial class LadderView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null; 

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LadderView));
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.headerEditTextBox = new System.Windows.Forms.TextBox();
            this.commentEditTextBox = new System.Windows.Forms.TextBox();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.findToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyContactToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyRungToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteContactToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteRungToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteRungAboveToolStrip = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteRungBelowToolStrip = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteContactToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteBranchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteRungToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.ladderCommentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.propertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addressToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.monitoringLabel = new System.Windows.Forms.Label();
            this.fileSystemWatcher1 = new System.IO.FileSystemWatcher();
            this.canvasPanel = new Studio.CustomControls.DrawPanel();
            this.labelSlaves = new System.Windows.Forms.Label();
            this.RAMText = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.button1 = new System.Windows.Forms.Button();
            this.contextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).BeginInit();
            this.canvasPanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // headerEditTextBox
            // 
            this.headerEditTextBox.BackColor = System.Drawing.SystemColors.WindowText;
            this.headerEditTextBox.Enabled = false;
            this.headerEditTextBox.ForeColor = System.Drawing.Color.LightBlue;
            this.headerEditTextBox.Location = new System.Drawing.Point(153, 23);
            this.headerEditTextBox.Margin = new System.Windows.Forms.Padding(0);
            this.headerEditTextBox.Name = "headerEditTextBox";
            this.headerEditTextBox.Size = new System.Drawing.Size(86, 23);
            this.headerEditTextBox.TabIndex = 0;
            this.toolTip.SetToolTip(this.headerEditTextBox, "Enter to confirm, ESC to cancel");
            this.headerEditTextBox.Visible = false;
            this.headerEditTextBox.TextChanged += new System.EventHandler(this.headerEditTextBox_TextChanged);
            // 
            // commentEditTextBox
            // 
            this.commentEditTextBox.BackColor = System.Drawing.SystemColors.WindowText;
            this.commentEditTextBox.Enabled = false;
            this.commentEditTextBox.ForeColor = System.Drawing.Color.LightBlue;
            this.commentEditTextBox.Location = new System.Drawing.Point(153, 40);
            this.commentEditTextBox.Margin = new System.Windows.Forms.Padding(0);
            this.commentEditTextBox.Multiline = true;
            this.commentEditTextBox.Name = "commentEditTextBox";
            this.commentEditTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.commentEditTextBox.Size = new System.Drawing.Size(86, 18);
            this.commentEditTextBox.TabIndex = 1;
            this.toolTip.SetToolTip(this.commentEditTextBox, "Enter to confirm, ESC to cancel");
            this.commentEditTextBox.Visible = false;
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.findToolStripMenuItem,
            this.toolStripSeparator1,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.deleteToolStripMenuItem,
            this.toolStripSeparator4,
            this.ladderCommentToolStripMenuItem,
            this.propertiesToolStripMenuItem,
            this.toolStripSeparator5,
            this.printToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(181, 220);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            // 
            // findToolStripMenuItem
            // 
            this.findToolStripMenuItem.Name = "findToolStripMenuItem";
            this.findToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.findToolStripMenuItem.Text = "Find";
            this.findToolStripMenuItem.Click += new System.EventHandler(this.findToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(177, 6);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyContactToolStripMenuItem,
            this.copyRungToolStripMenuItem});
            this.copyToolStripMenuItem.MergeIndex = 200;
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            // 
            // copyContactToolStripMenuItem
            // 
            this.copyContactToolStripMenuItem.MergeIndex = 0;
            this.copyContactToolStripMenuItem.Name = "copyContactToolStripMenuItem";
            this.copyContactToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.copyContactToolStripMenuItem.Text = "Contact";
            this.copyContactToolStripMenuItem.Click += new System.EventHandler(this.copyContactToolStripMenuItem_Click);
            // 
            // copyRungToolStripMenuItem
            // 
            this.copyRungToolStripMenuItem.MergeIndex = 2;
            this.copyRungToolStripMenuItem.Name = "copyRungToolStripMenuItem";
            this.copyRungToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.copyRungToolStripMenuItem.Text = "Rung";
            this.copyRungToolStripMenuItem.Click += new System.EventHandler(this.copyRungToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            this.pasteToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pasteContactToolStripMenuItem,
            this.pasteRungToolStripMenuItem});
            this.pasteToolStripMenuItem.MergeIndex = 200;
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            this.pasteToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.pasteToolStripMenuItem.Text = "Paste";
            // 
            // pasteContactToolStripMenuItem
            // 
            this.pasteContactToolStripMenuItem.MergeIndex = 0;
            this.pasteContactToolStripMenuItem.Name = "pasteContactToolStripMenuItem";
            this.pasteContactToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.pasteContactToolStripMenuItem.Text = "Contact";
            this.pasteContactToolStripMenuItem.Click += new System.EventHandler(this.pasteContactToolStripMenuItem_Click);
            // 
            // pasteRungToolStripMenuItem
            // 
            this.pasteRungToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pasteRungAboveToolStrip,
            this.pasteRungBelowToolStrip});
            this.pasteRungToolStripMenuItem.MergeIndex = 2;
            this.pasteRungToolStripMenuItem.Name = "pasteRungToolStripMenuItem";
            this.pasteRungToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.pasteRungToolStripMenuItem.Text = "Rung";
            // 
            // pasteRungAboveToolStrip
            // 
            this.pasteRungAboveToolStrip.MergeIndex = 2;
            this.pasteRungAboveToolStrip.Name = "pasteRungAboveToolStrip";
            this.pasteRungAboveToolStrip.Size = new System.Drawing.Size(108, 22);
            this.pasteRungAboveToolStrip.Text = "Above";
            this.pasteRungAboveToolStrip.Click += new System.EventHandler(this.pasteAboveSelectedToolStrip_Click);
            // 
            // pasteRungBelowToolStrip
            // 
            this.pasteRungBelowToolStrip.MergeIndex = 2;
            this.pasteRungBelowToolStrip.Name = "pasteRungBelowToolStrip";
            this.pasteRungBelowToolStrip.Size = new System.Drawing.Size(108, 22);
            this.pasteRungBelowToolStrip.Text = "Below";
            this.pasteRungBelowToolStrip.Click += new System.EventHandler(this.pasteBelowSelectedToolStrip_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteContactToolStripMenuItem,
            this.deleteBranchToolStripMenuItem,
            this.deleteRungToolStripMenuItem});
            this.deleteToolStripMenuItem.MergeIndex = 200;
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            // 
            // deleteContactToolStripMenuItem
            // 
            this.deleteContactToolStripMenuItem.MergeIndex = 0;
            this.deleteContactToolStripMenuItem.Name = "deleteContactToolStripMenuItem";
            this.deleteContactToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.deleteContactToolStripMenuItem.Text = "Contact";
            this.deleteContactToolStripMenuItem.Click += new System.EventHandler(this.deleteContactToolStripMenuItem_Click);
            // 
            // deleteBranchToolStripMenuItem
            // 
            this.deleteBranchToolStripMenuItem.MergeIndex = 1;
            this.deleteBranchToolStripMenuItem.Name = "deleteBranchToolStripMenuItem";
            this.deleteBranchToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.deleteBranchToolStripMenuItem.Text = "Branch";
            this.deleteBranchToolStripMenuItem.Click += new System.EventHandler(this.deleteBranchToolStripMenuItem_Click);
            // 
            // deleteRungToolStripMenuItem
            // 
            this.deleteRungToolStripMenuItem.MergeIndex = 2;
            this.deleteRungToolStripMenuItem.Name = "deleteRungToolStripMenuItem";
            this.deleteRungToolStripMenuItem.Size = new System.Drawing.Size(116, 22);
            this.deleteRungToolStripMenuItem.Text = "Rung";
            this.deleteRungToolStripMenuItem.Click += new System.EventHandler(this.deleteRungToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(177, 6);
            // 
            // ladderCommentToolStripMenuItem
            // 
            this.ladderCommentToolStripMenuItem.MergeIndex = 255;
            this.ladderCommentToolStripMenuItem.Name = "ladderCommentToolStripMenuItem";
            this.ladderCommentToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.ladderCommentToolStripMenuItem.Text = "Ladder Description";
            this.ladderCommentToolStripMenuItem.Click += new System.EventHandler(this.rungCommentToolStripMenuItem_Click);
            // 
            // propertiesToolStripMenuItem
            // 
            this.propertiesToolStripMenuItem.MergeIndex = 255;
            this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            this.propertiesToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.propertiesToolStripMenuItem.Text = "Ladder Properties";
            this.propertiesToolStripMenuItem.Visible = false;
            this.propertiesToolStripMenuItem.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(177, 6);
            this.toolStripSeparator5.Visible = false;
            // 
            // printToolStripMenuItem
            // 
            this.printToolStripMenuItem.Name = "printToolStripMenuItem";
            this.printToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.printToolStripMenuItem.Text = "Print &Preview";
            this.printToolStripMenuItem.Visible = false;
            this.printToolStripMenuItem.Click += new System.EventHandler(this.OnPrintLadderClicked);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
            this.helpToolStripMenuItem.Text = "Help";
            this.helpToolStripMenuItem.Click += new System.EventHandler(this.helpToolStripMenuItem_Click);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // mainMenu
            // 
            this.mainMenu.Location = new System.Drawing.Point(0, 3);
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Padding = new System.Windows.Forms.Padding(5, 2, 0, 2);
            this.mainMenu.Size = new System.Drawing.Size(965, 21);
            this.mainMenu.TabIndex = 1;
            this.mainMenu.Visible = false;
            // 
            // monitoringLabel
            // 
            this.monitoringLabel.AutoSize = true;
            this.monitoringLabel.BackColor = System.Drawing.Color.Lime;
            this.monitoringLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.monitoringLabel.ForeColor = System.Drawing.Color.Black;
            this.monitoringLabel.Location = new System.Drawing.Point(13, 10);
            this.monitoringLabel.Name = "monitoringLabel";
            this.monitoringLabel.Size = new System.Drawing.Size(102, 16);
            this.monitoringLabel.TabIndex = 5;
            this.monitoringLabel.Text = "MONITORVIEW";
            this.monitoringLabel.Visible = false;
            // 
            // fileSystemWatcher1
            // 
            this.fileSystemWatcher1.EnableRaisingEvents = true;
            this.fileSystemWatcher1.SynchronizingObject = this;
            // 
            // canvasPanel
            // 
            this.canvasPanel.BackColor = System.Drawing.Color.Black;
            this.canvasPanel.Canvas = ((System.Drawing.Bitmap)(resources.GetObject("canvasPanel.Canvas")));
            this.canvasPanel.Controls.Add(this.headerEditTextBox);
            this.canvasPanel.Controls.Add(this.commentEditTextBox);
            this.canvasPanel.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.canvasPanel.Location = new System.Drawing.Point(-3, 0);
            this.canvasPanel.MinimumSize = new System.Drawing.Size(686, 347);
            this.canvasPanel.Name = "canvasPanel";
            this.canvasPanel.Size = new System.Drawing.Size(686, 347);
            this.canvasPanel.TabIndex = 7;
            this.canvasPanel.OnCanvasInitialized += new System.Windows.Forms.PaintEventHandler(this.OnCanvasInitialized);
            this.canvasPanel.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.OnMouseDoubleClick);
            this.canvasPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.canvasPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
            this.canvasPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
            // 
            // labelSlaves
            // 
            this.labelSlaves.AutoSize = true;
            this.labelSlaves.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelSlaves.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSlaves.ForeColor = System.Drawing.SystemColors.ControlLight;
            this.labelSlaves.Location = new System.Drawing.Point(9, 37);
            this.labelSlaves.Name = "labelSlaves";
            this.labelSlaves.Size = new System.Drawing.Size(67, 53);
            this.labelSlaves.TabIndex = 8;
            this.labelSlaves.Text = "Mapped\r\nSlaves\r\n---------";
            // 
            // RAMText
            // 
            this.RAMText.AutoSize = true;
            this.RAMText.BackColor = System.Drawing.Color.Black;
            this.RAMText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.RAMText.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RAMText.ForeColor = System.Drawing.Color.Red;
            this.RAMText.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.RAMText.Location = new System.Drawing.Point(9, 6);
            this.RAMText.Name = "RAMText";
            this.RAMText.Size = new System.Drawing.Size(140, 22);
            this.RAMText.TabIndex = 8;
            this.RAMText.Text = "RAM Usage: (--/--)";
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.AutoScrollMinSize = new System.Drawing.Size(1, 1);
            this.panel1.Controls.Add(this.canvasPanel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 1);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(758, 572);
            this.panel1.TabIndex = 6;
            this.panel1.MouseEnter += new System.EventHandler(this.LadderView_MouseEnter);
            this.panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Panel1_OnMouseMove);
            this.panel1.Resize += new System.EventHandler(this.panel1_Resize);
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("button1.BackgroundImage")));
            this.button1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.button1.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Highlight;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.Location = new System.Drawing.Point(711, 5);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(23, 20);
            this.button1.TabIndex = 8;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // LadderView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = false;
            this.BackColor = System.Drawing.SystemColors.ControlText;
            this.ClientSize = new System.Drawing.Size(758, 573);
            this.ContextMenuStrip = this.contextMenuStrip;
            this.Controls.Add(this.button1);
            this.Controls.Add(this.RAMText);
            this.Controls.Add(this.monitoringLabel);
            this.Controls.Add(this.labelSlaves);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.mainMenu);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.mainMenu;
            this.Name = "LadderView";
            this.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
            this.contextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).EndInit();
            this.canvasPanel.ResumeLayout(false);
            this.canvasPanel.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        private ToolTip toolTip;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem findToolStripMenuItem;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripMenuItem pasteToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private TextBox commentEditTextBox;
        private ToolStripMenuItem ladderCommentToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem propertiesToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripSeparator toolStripSeparator5;
        private Label monitoringLabel;
        private TextBox headerEditTextBox;
        private ToolTip addressToolTip;
        private ImageList imageList1;
        private ToolStripMenuItem copyContactToolStripMenuItem;
        private ToolStripMenuItem copyRungToolStripMenuItem;
        private ToolStripMenuItem pasteContactToolStripMenuItem;
        private ToolStripMenuItem pasteRungToolStripMenuItem;
        private ToolStripMenuItem deleteContactToolStripMenuItem;
        private ToolStripMenuItem deleteRungToolStripMenuItem;
        private ToolStripMenuItem deleteBranchToolStripMenuItem;
        private ToolStripMenuItem pasteRungAboveToolStrip;
        private ToolStripMenuItem pasteRungBelowToolStrip;
        private System.IO.FileSystemWatcher fileSystemWatcher1;
        private ToolStripMenuItem printToolStripMenuItem;
        private CustomControls.DrawPanel canvasPanel;
        private Label RAMText;
        private Label labelSlaves;
        private Panel panel1;
        private MenuStrip mainMenu;
        private Button button1;
        private ToolStripMenuItem helpToolStripMenuItem;
    }
}
