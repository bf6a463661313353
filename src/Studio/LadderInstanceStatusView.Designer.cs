namespace Studio
{
  partial class LadderInstanceStatusView
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose( bool disposing )
    {
      if( disposing && ( components != null ) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Component Designer generated code

    private void InitializeComponent()
    {
      this.label1 = new System.Windows.Forms.Label();
      this.ledRunning = new Studio.LEDControl();
      this.regTabControl = new System.Windows.Forms.TabControl();
      this.tabPageBIN = new System.Windows.Forms.TabPage();
      this.registerGridBIN = new Studio.LEDGrid();
      this.tabPageREG = new System.Windows.Forms.TabPage();
      this.registerGridREG = new Studio.RegisterGrid();
      this.tabPageFLT = new System.Windows.Forms.TabPage();
      this.registerGridFLT = new Studio.RegisterGrid();
      this.tabPageILK = new System.Windows.Forms.TabPage();
      this.registerGridXLK = new Studio.LEDGrid();
      this.button1 = new System.Windows.Forms.Button();
      this.panel1 = new System.Windows.Forms.Panel();
      this.regTabControl.SuspendLayout();
      this.tabPageBIN.SuspendLayout();
      this.tabPageREG.SuspendLayout();
      this.tabPageFLT.SuspendLayout();
      this.tabPageILK.SuspendLayout();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(64)))), ((int)(((byte)(84)))));
      this.label1.Font = new System.Drawing.Font("OCR A Extended", 10F);
      this.label1.ForeColor = System.Drawing.Color.Yellow;
      this.label1.Location = new System.Drawing.Point(38, 10);
      this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(63, 15);
      this.label1.TabIndex = 4;
      this.label1.Text = "Running";
      // 
      // ledRunning
      // 
      this.ledRunning.ActiveColor = System.Drawing.Color.Lime;
      this.ledRunning.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(64)))), ((int)(((byte)(84)))));
      this.ledRunning.InactiveColor = System.Drawing.Color.DarkSlateGray;
      this.ledRunning.Location = new System.Drawing.Point(19, 12);
      this.ledRunning.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
      this.ledRunning.Name = "ledRunning";
      this.ledRunning.Shape = Studio.LED.DrawShape.Circle;
      this.ledRunning.Size = new System.Drawing.Size(16, 16);
      this.ledRunning.State = false;
      this.ledRunning.TabIndex = 3;
      // 
      // regTabControl
      // 
      this.regTabControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.regTabControl.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
      this.regTabControl.Controls.Add(this.tabPageBIN);
      this.regTabControl.Controls.Add(this.tabPageREG);
      this.regTabControl.Controls.Add(this.tabPageFLT);
      this.regTabControl.Controls.Add(this.tabPageILK);
      this.regTabControl.Font = new System.Drawing.Font("OCR A Extended", 10F);
      this.regTabControl.Location = new System.Drawing.Point(0, 46);
      this.regTabControl.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
      this.regTabControl.Name = "regTabControl";
      this.regTabControl.SelectedIndex = 0;
      this.regTabControl.Size = new System.Drawing.Size(499, 246);
      this.regTabControl.TabIndex = 5;
      // 
      // tabPageBIN
      // 
      this.tabPageBIN.AutoScroll = true;
      this.tabPageBIN.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(64)))), ((int)(((byte)(84)))));
      this.tabPageBIN.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.tabPageBIN.Controls.Add(this.registerGridBIN);
      this.tabPageBIN.Location = new System.Drawing.Point(4, 26);
      this.tabPageBIN.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
      this.tabPageBIN.Name = "tabPageBIN";
      this.tabPageBIN.Size = new System.Drawing.Size(491, 216);
      this.tabPageBIN.TabIndex = 3;
      this.tabPageBIN.Text = "BIN";
      // 
      // registerGridBIN
      // 
      this.registerGridBIN.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(64)))), ((int)(((byte)(84)))));
      this.registerGridBIN.CellCount = 64;
      this.registerGridBIN.ColumnCount = 10;
      this.registerGridBIN.ColumnHeader = Studio.HeaderType.Index;
      this.registerGridBIN.ForeColor = System.Drawing.Color.Lime;
      this.registerGridBIN.GridPadding = new System.Drawing.Size(30, 20);
      this.registerGridBIN.LEDActiveColor = System.Drawing.Color.Lime;
      this.registerGridBIN.LEDInactiveColor = System.Drawing.Color.DarkSlateGray;
      this.registerGridBIN.LEDSize = new System.Drawing.Size(14, 14);
      this.registerGridBIN.Location = new System.Drawing.Point(14, 16);
      this.registerGridBIN.Margin = new System.Windows.Forms.Padding(0);
      this.registerGridBIN.Name = "registerGridBIN";
      this.registerGridBIN.ReverseOrder = false;
      this.registerGridBIN.RowHeader = Studio.HeaderType.Index;
      this.registerGridBIN.Size = new System.Drawing.Size(408, 185);
      this.registerGridBIN.TabIndex = 0;
      // 
      // tabPageREG
      // 
      this.tabPageREG.AutoScroll = true;
      this.tabPageREG.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(64)))), ((int)(((byte)(84)))));
      this.tabPageREG.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.tabPageREG.CausesValidation = false;
      this.tabPageREG.Controls.Add(this.registerGridREG);
      this.tabPageREG.Location = new System.Drawing.Point(4, 26);
      this.tabPageREG.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
      this.tabPageREG.Name = "tabPageREG";
      this.tabPageREG.Size = new System.Drawing.Size(491, 216);
      this.tabPageREG.TabIndex = 1;
      this.tabPageREG.Text = "REG";
      // 
      // registerGridREG
      // 
      this.registerGridREG.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.registerGridREG.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
      this.registerGridREG.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(64)))), ((int)(((byte)(84)))));
      this.registerGridREG.CellCount = 64;
      this.registerGridREG.ColumnCount = 10;
      this.registerGridREG.ColumnHeader = Studio.HeaderType.Index;
      this.registerGridREG.ForeColor = System.Drawing.Color.Lime;
      this.registerGridREG.GridPadding = new System.Drawing.Size(30, 20);
      this.registerGridREG.Location = new System.Drawing.Point(0, 0);
      this.registerGridREG.Margin = new System.Windows.Forms.Padding(5);
      this.registerGridREG.Name = "registerGridREG";
      this.registerGridREG.ReverseOrder = false;
      this.registerGridREG.RowHeader = Studio.HeaderType.Index;
      this.registerGridREG.Size = new System.Drawing.Size(482, 188);
      this.registerGridREG.TabIndex = 1;
      // 
      // tabPageFLT
      // 
      this.tabPageFLT.AutoScroll = true;
      this.tabPageFLT.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(64)))), ((int)(((byte)(84)))));
      this.tabPageFLT.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.tabPageFLT.Controls.Add(this.registerGridFLT);
      this.tabPageFLT.Location = new System.Drawing.Point(4, 26);
      this.tabPageFLT.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
      this.tabPageFLT.Name = "tabPageFLT";
      this.tabPageFLT.Size = new System.Drawing.Size(491, 216);
      this.tabPageFLT.TabIndex = 2;
      this.tabPageFLT.Text = "FLT";
      // 
      // registerGridFLT
      // 
      this.registerGridFLT.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.registerGridFLT.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(64)))), ((int)(((byte)(84)))));
      this.registerGridFLT.CellCount = 10;
      this.registerGridFLT.ColumnCount = 10;
      this.registerGridFLT.ColumnHeader = Studio.HeaderType.Index;
      this.registerGridFLT.ForeColor = System.Drawing.Color.Lime;
      this.registerGridFLT.GridPadding = new System.Drawing.Size(30, 20);
      this.registerGridFLT.Location = new System.Drawing.Point(0, 0);
      this.registerGridFLT.Margin = new System.Windows.Forms.Padding(5);
      this.registerGridFLT.Name = "registerGridFLT";
      this.registerGridFLT.ReverseOrder = false;
      this.registerGridFLT.RowHeader = Studio.HeaderType.Index;
      this.registerGridFLT.Size = new System.Drawing.Size(484, 46);
      this.registerGridFLT.TabIndex = 1;
      // 
      // tabPageILK
      // 
      this.tabPageILK.AutoScroll = true;
      this.tabPageILK.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(64)))), ((int)(((byte)(84)))));
      this.tabPageILK.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.tabPageILK.Controls.Add(this.registerGridXLK);
      this.tabPageILK.Location = new System.Drawing.Point(4, 26);
      this.tabPageILK.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
      this.tabPageILK.Name = "tabPageILK";
      this.tabPageILK.Padding = new System.Windows.Forms.Padding(4, 3, 4, 3);
      this.tabPageILK.Size = new System.Drawing.Size(491, 216);
      this.tabPageILK.TabIndex = 5;
      this.tabPageILK.Text = "Interlock";
      // 
      // registerGridXLK
      // 
      this.registerGridXLK.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(64)))), ((int)(((byte)(84)))));
      this.registerGridXLK.CellCount = 16;
      this.registerGridXLK.ColumnCount = 8;
      this.registerGridXLK.ColumnHeader = Studio.HeaderType.Text;
      this.registerGridXLK.ColumnText = new string[] {
        "UP",
        "DN",
        "LF",
        "RT",
        "A1",
        "A2",
        "A3",
        "A4"};
      this.registerGridXLK.ForeColor = System.Drawing.Color.Lime;
      this.registerGridXLK.GridPadding = new System.Drawing.Size(40, 20);
      this.registerGridXLK.LEDActiveColor = System.Drawing.Color.Lime;
      this.registerGridXLK.LEDInactiveColor = System.Drawing.Color.DarkSlateGray;
      this.registerGridXLK.LEDSize = new System.Drawing.Size(13, 13);
      this.registerGridXLK.Location = new System.Drawing.Point(14, 27);
      this.registerGridXLK.Margin = new System.Windows.Forms.Padding(5, 3, 5, 3);
      this.registerGridXLK.Name = "registerGridXLK";
      this.registerGridXLK.ReverseOrder = false;
      this.registerGridXLK.RowHeader = Studio.HeaderType.Text;
      this.registerGridXLK.RowText = new string[] {
        "IN",
        "OUT"};
      this.registerGridXLK.Size = new System.Drawing.Size(336, 69);
      this.registerGridXLK.TabIndex = 0;
      // 
      // button1
      // 
      this.button1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(10)))), ((int)(((byte)(64)))), ((int)(((byte)(84)))));
      this.button1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.button1.FlatAppearance.BorderSize = 0;
      this.button1.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(2)))), ((int)(((byte)(58)))), ((int)(((byte)(70)))));
      this.button1.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(26)))), ((int)(((byte)(80)))), ((int)(((byte)(100)))));
      this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.button1.Location = new System.Drawing.Point(0, 0);
      this.button1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
      this.button1.Name = "button1";
      this.button1.Size = new System.Drawing.Size(491, 42);
      this.button1.TabIndex = 2;
      this.button1.UseVisualStyleBackColor = false;
      this.button1.Click += new System.EventHandler(this.button1_Click);
      // 
      // panel1
      // 
      this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
      this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.panel1.Controls.Add(this.ledRunning);
      this.panel1.Controls.Add(this.label1);
      this.panel1.Controls.Add(this.button1);
      this.panel1.Location = new System.Drawing.Point(0, 0);
      this.panel1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
      this.panel1.MinimumSize = new System.Drawing.Size(466, 46);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(495, 46);
      this.panel1.TabIndex = 2;
      // 
      // LadderInstanceStatusView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.regTabControl);
      this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
      this.Name = "LadderInstanceStatusView";
      this.Size = new System.Drawing.Size(500, 295);
      this.regTabControl.ResumeLayout(false);
      this.tabPageBIN.ResumeLayout(false);
      this.tabPageREG.ResumeLayout(false);
      this.tabPageFLT.ResumeLayout(false);
      this.tabPageILK.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion

    protected System.Windows.Forms.TabControl regTabControl;
    private System.Windows.Forms.TabPage tabPageBIN;
    private LEDGrid registerGridBIN;
    private System.Windows.Forms.TabPage tabPageREG;
    private RegisterGrid registerGridREG;
    private System.Windows.Forms.TabPage tabPageFLT;
    private RegisterGrid registerGridFLT;
    private System.Windows.Forms.Label label1;
    private LEDControl ledRunning;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.TabPage tabPageILK;
    private LEDGrid registerGridXLK;
  }
}
