namespace MelsaVio
{
    partial class IPAddressControl
    {
        private System.ComponentModel.IContainer? components = null;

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
            ip1Textbox = new TextBox();
            label12 = new Label();
            label11 = new Label();
            ip0Textbox = new TextBox();
            ip2Textbox = new TextBox();
            ip3Textbox = new TextBox();
            tableLayoutPanel1 = new TableLayoutPanel();
            label1 = new Label();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // ip1Textbox
            // 
            ip1Textbox.Anchor = AnchorStyles.Top;
            ip1Textbox.BackColor = Color.White;
            ip1Textbox.BorderStyle = BorderStyle.None;
            ip1Textbox.Location = new Point(71, 3);
            ip1Textbox.MaxLength = 3;
            ip1Textbox.Name = "ip1Textbox";
            ip1Textbox.Size = new Size(18, 13);
            ip1Textbox.TabIndex = 3;
            ip1Textbox.Text = "0";
            ip1Textbox.TextAlign = HorizontalAlignment.Center;
            ip1Textbox.Click += OnIPTextBoxSelected;
            ip1Textbox.TextChanged += OnIPTextboxTextChanged;
            ip1Textbox.Enter += OnIPTextBoxSelected;
            ip1Textbox.Leave += OnIPTextboxDeselect;
            // 
            // label12
            // 
            label12.AutoSize = true;
            label12.BackColor = Color.White;
            label12.Dock = DockStyle.Bottom;
            label12.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label12.Location = new Point(24, 2);
            label12.Margin = new Padding(0);
            label12.Name = "label12";
            label12.Padding = new Padding(0, 0, 0, 3);
            label12.Size = new Size(10, 19);
            label12.TabIndex = 7;
            label12.Text = ".";
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.BackColor = Color.White;
            label11.Dock = DockStyle.Bottom;
            label11.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label11.Location = new Point(58, 2);
            label11.Margin = new Padding(0);
            label11.Name = "label11";
            label11.Padding = new Padding(0, 0, 0, 3);
            label11.Size = new Size(10, 19);
            label11.TabIndex = 6;
            label11.Text = ".";
            // 
            // ip0Textbox
            // 
            ip0Textbox.Anchor = AnchorStyles.Top;
            ip0Textbox.BackColor = Color.White;
            ip0Textbox.BorderStyle = BorderStyle.None;
            ip0Textbox.Location = new Point(105, 3);
            ip0Textbox.MaxLength = 3;
            ip0Textbox.Name = "ip0Textbox";
            ip0Textbox.Size = new Size(19, 13);
            ip0Textbox.TabIndex = 4;
            ip0Textbox.Text = "0";
            ip0Textbox.TextAlign = HorizontalAlignment.Center;
            ip0Textbox.Click += OnIPTextBoxSelected;
            ip0Textbox.TextChanged += OnIPTextboxTextChanged;
            ip0Textbox.Enter += OnIPTextBoxSelected;
            ip0Textbox.Leave += OnIPTextboxDeselect;
            // 
            // ip2Textbox
            // 
            ip2Textbox.Anchor = AnchorStyles.Top;
            ip2Textbox.BackColor = Color.White;
            ip2Textbox.BorderStyle = BorderStyle.None;
            ip2Textbox.Location = new Point(37, 3);
            ip2Textbox.MaxLength = 3;
            ip2Textbox.Name = "ip2Textbox";
            ip2Textbox.Size = new Size(18, 13);
            ip2Textbox.TabIndex = 2;
            ip2Textbox.Text = "0";
            ip2Textbox.TextAlign = HorizontalAlignment.Center;
            ip2Textbox.Click += OnIPTextBoxSelected;
            ip2Textbox.TextChanged += OnIPTextboxTextChanged;
            ip2Textbox.Enter += OnIPTextBoxSelected;
            ip2Textbox.Leave += OnIPTextboxDeselect;
            // 
            // ip3Textbox
            // 
            ip3Textbox.Anchor = AnchorStyles.Top;
            ip3Textbox.BackColor = Color.White;
            ip3Textbox.BorderStyle = BorderStyle.None;
            ip3Textbox.Location = new Point(3, 3);
            ip3Textbox.MaxLength = 3;
            ip3Textbox.Name = "ip3Textbox";
            ip3Textbox.Size = new Size(18, 13);
            ip3Textbox.TabIndex = 1;
            ip3Textbox.Text = "0";
            ip3Textbox.TextAlign = HorizontalAlignment.Center;
            ip3Textbox.Click += OnIPTextBoxSelected;
            ip3Textbox.TextChanged += OnIPTextboxTextChanged;
            ip3Textbox.Enter += OnIPTextBoxSelected;
            ip3Textbox.Leave += OnIPTextboxDeselect;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.BackColor = Color.White;
            tableLayoutPanel1.ColumnCount = 7;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            tableLayoutPanel1.Controls.Add(ip3Textbox, 0, 0);
            tableLayoutPanel1.Controls.Add(label11, 3, 0);
            tableLayoutPanel1.Controls.Add(label12, 1, 0);
            tableLayoutPanel1.Controls.Add(ip0Textbox, 6, 0);
            tableLayoutPanel1.Controls.Add(ip2Textbox, 2, 0);
            tableLayoutPanel1.Controls.Add(ip1Textbox, 4, 0);
            tableLayoutPanel1.Controls.Add(label1, 5, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(2, 2);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(127, 21);
            tableLayoutPanel1.TabIndex = 10;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.BackColor = Color.White;
            label1.Dock = DockStyle.Bottom;
            label1.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label1.Location = new Point(92, 2);
            label1.Margin = new Padding(0);
            label1.Name = "label1";
            label1.Padding = new Padding(0, 0, 0, 3);
            label1.Size = new Size(10, 19);
            label1.TabIndex = 10;
            label1.Text = ".";
            // 
            // IPAddressControl
            // 
            AutoScaleMode = AutoScaleMode.None;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BackColor = Color.White;
            BorderStyle = BorderStyle.Fixed3D;
            Controls.Add(tableLayoutPanel1);
            MinimumSize = new Size(135, 25);
            Name = "IPAddressControl";
            Padding = new Padding(2);
            Size = new Size(131, 25);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }

        private TextBox ip1Textbox;
        private Label label12;
        private Label label11;
        private TextBox ip0Textbox;
        private TextBox ip2Textbox;
        private TextBox ip3Textbox;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
    }
}
