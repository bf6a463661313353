using System.ComponentModel;
using System.Windows.Forms;

namespace MelsaVio
{
    partial class LadderInstanceStatusView
    {
        private IContainer components = null;

        protected TabControl regTabControl;
        private TabPage tabPageBIN;
        private LEDGrid registerGridBIN;
        private TabPage tabPageREG;
        private RegisterGrid registerGridREG;
        private TabPage tabPageFLT;
        private RegisterGrid registerGridFLT;
        private TabPage tabPageILK;
        private Label label1;
        private LEDControl ledRunning;
        private Button button1;
        private Panel panel1;
        private LEDGrid registerGridXLK;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            label1 = new Label();
            ledRunning = new LEDControl();
            regTabControl = new TabControl();
            tabPageBIN = new TabPage();
            registerGridBIN = new LEDGrid();
            tabPageREG = new TabPage();
            registerGridREG = new RegisterGrid();
            tabPageFLT = new TabPage();
            registerGridFLT = new RegisterGrid();
            tabPageILK = new TabPage();
            registerGridXLK = new LEDGrid();
            button1 = new Button();
            panel1 = new Panel();
            regTabControl.SuspendLayout();
            tabPageBIN.SuspendLayout();
            tabPageREG.SuspendLayout();
            tabPageFLT.SuspendLayout();
            tabPageILK.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            //
            // label1
            //
            label1.AutoSize = true;
            label1.BackColor = System.Drawing.Color.FromArgb(10, 64, 84);
            label1.Font = new System.Drawing.Font("OCR A Extended", 10F);
            label1.ForeColor = System.Drawing.Color.Yellow;
            label1.Location = new System.Drawing.Point(38, 10);
            label1.Margin = new Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(63, 15);
            label1.TabIndex = 4;
            label1.Text = "Running";
            //
            // ledRunning
            //
            ledRunning.ActiveColor = System.Drawing.Color.Lime;
            ledRunning.BackColor = System.Drawing.Color.FromArgb(10, 64, 84);
            ledRunning.InactiveColor = System.Drawing.Color.DarkSlateGray;
            ledRunning.Location = new System.Drawing.Point(19, 12);
            ledRunning.Margin = new Padding(4, 3, 4, 3);
            ledRunning.Name = "ledRunning";
            ledRunning.Shape = LED.DrawShape.Circle;
            ledRunning.Size = new System.Drawing.Size(16, 16);
            ledRunning.State = false;
            ledRunning.TabIndex = 3;
            //
            // regTabControl
            //
            regTabControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            regTabControl.Appearance = TabAppearance.FlatButtons;
            regTabControl.Controls.Add(tabPageBIN);
            regTabControl.Controls.Add(tabPageREG);
            regTabControl.Controls.Add(tabPageFLT);
            regTabControl.Controls.Add(tabPageILK);
            regTabControl.Font = new System.Drawing.Font("OCR A Extended", 10F);
            regTabControl.Location = new System.Drawing.Point(0, 46);
            regTabControl.Margin = new Padding(4, 3, 4, 3);
            regTabControl.Name = "regTabControl";
            regTabControl.SelectedIndex = 0;
            regTabControl.Size = new System.Drawing.Size(499, 246);
            regTabControl.TabIndex = 5;
            //
            // tabPageBIN
            //
            tabPageBIN.AutoScroll = true;
            tabPageBIN.BackColor = System.Drawing.Color.FromArgb(10, 64, 84);
            tabPageBIN.BorderStyle = BorderStyle.Fixed3D;
            tabPageBIN.Controls.Add(registerGridBIN);
            tabPageBIN.Location = new System.Drawing.Point(4, 26);
            tabPageBIN.Margin = new Padding(4, 3, 4, 3);
            tabPageBIN.Name = "tabPageBIN";
            tabPageBIN.Size = new System.Drawing.Size(491, 216);
            tabPageBIN.TabIndex = 3;
            tabPageBIN.Text = "BIN";
            //
            // registerGridBIN
            //
            registerGridBIN.BackColor = System.Drawing.Color.FromArgb(10, 64, 84);
            registerGridBIN.CellCount = 64;
            registerGridBIN.ColumnCount = 10;
            registerGridBIN.ColumnHeader = HeaderType.Index;
            registerGridBIN.ForeColor = System.Drawing.Color.Lime;
            registerGridBIN.GridPadding = new System.Drawing.Size(30, 20);
            registerGridBIN.LEDActiveColor = System.Drawing.Color.Lime;
            registerGridBIN.LEDInactiveColor = System.Drawing.Color.DarkSlateGray;
            registerGridBIN.LEDSize = new System.Drawing.Size(14, 14);
            registerGridBIN.Location = new System.Drawing.Point(14, 16);
            registerGridBIN.Margin = new Padding(0);
            registerGridBIN.Name = "registerGridBIN";
            registerGridBIN.ReverseOrder = false;
            registerGridBIN.RowHeader = HeaderType.Index;
            registerGridBIN.Size = new System.Drawing.Size(408, 185);
            registerGridBIN.TabIndex = 0;
            //
            // tabPageREG
            //
            tabPageREG.AutoScroll = true;
            tabPageREG.BackColor = System.Drawing.Color.FromArgb(10, 64, 84);
            tabPageREG.BorderStyle = BorderStyle.Fixed3D;
            tabPageREG.CausesValidation = false;
            tabPageREG.Controls.Add(registerGridREG);
            tabPageREG.Location = new System.Drawing.Point(4, 26);
            tabPageREG.Margin = new Padding(4, 3, 4, 3);
            tabPageREG.Name = "tabPageREG";
            tabPageREG.Size = new System.Drawing.Size(491, 216);
            tabPageREG.TabIndex = 1;
            tabPageREG.Text = "REG";
            //
            // registerGridREG
            //
            registerGridREG.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            registerGridREG.AutoValidate = AutoValidate.Disable;
            registerGridREG.BackColor = System.Drawing.Color.FromArgb(10, 64, 84);
            registerGridREG.CellCount = 64;
            registerGridREG.ColumnCount = 10;
            registerGridREG.ColumnHeader = HeaderType.Index;
            registerGridREG.ForeColor = System.Drawing.Color.Lime;
            registerGridREG.GridPadding = new System.Drawing.Size(30, 20);
            registerGridREG.Location = new System.Drawing.Point(0, 0);
            registerGridREG.Margin = new Padding(5);
            registerGridREG.Name = "registerGridREG";
            registerGridREG.ReverseOrder = false;
            registerGridREG.RowHeader = HeaderType.Index;
            registerGridREG.Size = new System.Drawing.Size(482, 188);
            registerGridREG.TabIndex = 1;
            //
            // tabPageFLT
            //
            tabPageFLT.AutoScroll = true;
            tabPageFLT.BackColor = System.Drawing.Color.FromArgb(10, 64, 84);
            tabPageFLT.BorderStyle = BorderStyle.Fixed3D;
            tabPageFLT.Controls.Add(registerGridFLT);
            tabPageFLT.Location = new System.Drawing.Point(4, 26);
            tabPageFLT.Margin = new Padding(4, 3, 4, 3);
            tabPageFLT.Name = "tabPageFLT";
            tabPageFLT.Size = new System.Drawing.Size(491, 216);
            tabPageFLT.TabIndex = 2;
            tabPageFLT.Text = "FLT";
            //
            // registerGridFLT
            //
            registerGridFLT.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            registerGridFLT.BackColor = System.Drawing.Color.FromArgb(10, 64, 84);
            registerGridFLT.CellCount = 10;
            registerGridFLT.ColumnCount = 10;
            registerGridFLT.ColumnHeader = HeaderType.Index;
            registerGridFLT.ForeColor = System.Drawing.Color.Lime;
            registerGridFLT.GridPadding = new System.Drawing.Size(30, 20);
            registerGridFLT.Location = new System.Drawing.Point(0, 0);
            registerGridFLT.Margin = new Padding(5);
            registerGridFLT.Name = "registerGridFLT";
            registerGridFLT.ReverseOrder = false;
            registerGridFLT.RowHeader = HeaderType.Index;
            registerGridFLT.Size = new System.Drawing.Size(484, 46);
            registerGridFLT.TabIndex = 1;
            //
            // tabPageILK
            //
            tabPageILK.AutoScroll = true;
            tabPageILK.BackColor = System.Drawing.Color.FromArgb(10, 64, 84);
            tabPageILK.BorderStyle = BorderStyle.Fixed3D;
            tabPageILK.Controls.Add(registerGridXLK);
            tabPageILK.Location = new System.Drawing.Point(4, 26);
            tabPageILK.Margin = new Padding(4, 3, 4, 3);
            tabPageILK.Name = "tabPageILK";
            tabPageILK.Padding = new Padding(4, 3, 4, 3);
            tabPageILK.Size = new System.Drawing.Size(491, 216);
            tabPageILK.TabIndex = 5;
            tabPageILK.Text = "Interlock";
            //
            // registerGridXLK
            //
            registerGridXLK.BackColor = System.Drawing.Color.FromArgb(10, 64, 84);
            registerGridXLK.CellCount = 32;
            registerGridXLK.ColumnCount = 16;
            registerGridXLK.ColumnHeader = HeaderType.Text;
            registerGridXLK.ColumnText = new string[] { "UP", "DN", "LF", "RT", "A0", "A1", "A2", "A3", "A4", "A5", "A6", "A7", "A8", "A9" };
            registerGridXLK.ForeColor = System.Drawing.Color.Lime;
            registerGridXLK.GridPadding = new System.Drawing.Size(40, 20);
            registerGridXLK.LEDActiveColor = System.Drawing.Color.Lime;
            registerGridXLK.LEDInactiveColor = System.Drawing.Color.DarkSlateGray;
            registerGridXLK.LEDSize = new System.Drawing.Size(13, 13);
            registerGridXLK.Location = new System.Drawing.Point(14, 27);
            registerGridXLK.Margin = new Padding(5, 3, 5, 3);
            registerGridXLK.Name = "registerGridXLK";
            registerGridXLK.ReverseOrder = false;
            registerGridXLK.RowHeader = HeaderType.Text;
            registerGridXLK.RowText = new string[] { "IN", "OUT" };
            registerGridXLK.Size = new System.Drawing.Size(541, 60);
            registerGridXLK.TabIndex = 0;
            //
            // button1
            //
            button1.BackColor = System.Drawing.Color.FromArgb(10, 64, 84);
            button1.Dock = DockStyle.Fill;
            button1.FlatAppearance.BorderSize = 0;
            button1.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(2, 58, 70);
            button1.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(26, 80, 100);
            button1.FlatStyle = FlatStyle.Flat;
            button1.Location = new System.Drawing.Point(0, 0);
            button1.Margin = new Padding(4, 3, 4, 3);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(491, 42);
            button1.TabIndex = 2;
            button1.UseVisualStyleBackColor = false;
            button1.Click += button1_Click;
            //
            // panel1
            //
            panel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            panel1.BorderStyle = BorderStyle.Fixed3D;
            panel1.Controls.Add(ledRunning);
            panel1.Controls.Add(label1);
            panel1.Controls.Add(button1);
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Margin = new Padding(4, 3, 4, 3);
            panel1.MinimumSize = new System.Drawing.Size(466, 46);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(495, 46);
            panel1.TabIndex = 2;
            //
            // LadderInstanceStatusView
            //
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(panel1);
            this.Controls.Add(regTabControl);
            Margin = new Padding(4, 3, 4, 3);
            Name = "LadderInstanceStatusView";
            Size = new System.Drawing.Size(500, 295);
            regTabControl.ResumeLayout(false);
            tabPageBIN.ResumeLayout(false);
            tabPageREG.ResumeLayout(false);
            tabPageFLT.ResumeLayout(false);
            tabPageILK.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
