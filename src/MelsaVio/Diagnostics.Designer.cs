namespace MelsaVio;

partial class Diagnostics
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing )
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose( disposing );
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        StartButton = new System.Windows.Forms.Button();
        StatsLabel = new System.Windows.Forms.Label();
        timer1 = new System.Windows.Forms.Timer( components );
        button1 = new System.Windows.Forms.Button();
        textBox1 = new System.Windows.Forms.TextBox();
        label1 = new System.Windows.Forms.Label();
        checkBoxUDP = new System.Windows.Forms.CheckBox();
        checkBoxEIP = new System.Windows.Forms.CheckBox();
        checkBoxLadderTest = new System.Windows.Forms.CheckBox();
        textBoxRungCount = new System.Windows.Forms.TextBox();
        SuspendLayout();
        // 
        // StartButton
        // 
        StartButton.Location = new System.Drawing.Point( 106, 24 );
        StartButton.Name = "StartButton";
        StartButton.Size = new System.Drawing.Size( 75, 23 );
        StartButton.TabIndex = 0;
        StartButton.Text = "Start";
        StartButton.UseVisualStyleBackColor = true;
        StartButton.Click += StartButton_Click;
        // 
        // StatsLabel
        // 
        StatsLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        StatsLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        StatsLabel.Font = new System.Drawing.Font( "Courier New", 9F );
        StatsLabel.Location = new System.Drawing.Point( 106, 67 );
        StatsLabel.Margin = new System.Windows.Forms.Padding( 3, 0, 20, 20 );
        StatsLabel.Name = "StatsLabel";
        StatsLabel.Size = new System.Drawing.Size( 227, 143 );
        StatsLabel.TabIndex = 1;
        StatsLabel.Text = "---";
        // 
        // timer1
        // 
        timer1.Enabled = true;
        timer1.Interval = 50;
        timer1.Tick += timer1_Tick;
        // 
        // button1
        // 
        button1.Location = new System.Drawing.Point( 187, 24 );
        button1.Name = "button1";
        button1.Size = new System.Drawing.Size( 75, 23 );
        button1.TabIndex = 2;
        button1.Text = "Stop";
        button1.UseVisualStyleBackColor = true;
        button1.Click += button1_Click;
        // 
        // textBox1
        // 
        textBox1.Location = new System.Drawing.Point( 15, 24 );
        textBox1.Name = "textBox1";
        textBox1.Size = new System.Drawing.Size( 74, 20 );
        textBox1.TabIndex = 3;
        textBox1.Text = "500";
        textBox1.KeyDown += textBox1_KeyDown;
        textBox1.Validating += textBox1_Validating;
        // 
        // label1
        // 
        label1.Location = new System.Drawing.Point( 12, 6 );
        label1.Name = "label1";
        label1.Size = new System.Drawing.Size( 74, 18 );
        label1.TabIndex = 4;
        label1.Text = "Period (us)";
        // 
        // checkBoxUDP
        // 
        checkBoxUDP.AutoSize = true;
        checkBoxUDP.Location = new System.Drawing.Point( 12, 65 );
        checkBoxUDP.Name = "checkBoxUDP";
        checkBoxUDP.Size = new System.Drawing.Size( 73, 17 );
        checkBoxUDP.TabIndex = 5;
        checkBoxUDP.Text = "UDP Test";
        checkBoxUDP.UseVisualStyleBackColor = true;
        // 
        // checkBoxEIP
        // 
        checkBoxEIP.AutoSize = true;
        checkBoxEIP.Location = new System.Drawing.Point( 12, 88 );
        checkBoxEIP.Name = "checkBoxEIP";
        checkBoxEIP.Size = new System.Drawing.Size( 67, 17 );
        checkBoxEIP.TabIndex = 6;
        checkBoxEIP.Text = "EIP Test";
        checkBoxEIP.UseVisualStyleBackColor = true;
        // 
        // checkBoxLadderTest
        // 
        checkBoxLadderTest.AutoSize = true;
        checkBoxLadderTest.Location = new System.Drawing.Point( 12, 111 );
        checkBoxLadderTest.Name = "checkBoxLadderTest";
        checkBoxLadderTest.Size = new System.Drawing.Size( 83, 17 );
        checkBoxLadderTest.TabIndex = 7;
        checkBoxLadderTest.Text = "Ladder Test";
        checkBoxLadderTest.UseVisualStyleBackColor = true;
        checkBoxLadderTest.CheckedChanged += checkBoxLadderTest_CheckedChanged;
        // 
        // textBoxRungCount
        // 
        textBoxRungCount.Enabled = false;
        textBoxRungCount.Location = new System.Drawing.Point( 12, 134 );
        textBoxRungCount.Name = "textBoxRungCount";
        textBoxRungCount.Size = new System.Drawing.Size( 74, 20 );
        textBoxRungCount.TabIndex = 8;
        textBoxRungCount.Text = "100";
        textBoxRungCount.KeyDown += textBoxRungCount_KeyDown;
        textBoxRungCount.Validating += textBoxRungCount_Validating;
        // 
        // Diagnostics
        // 
        AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size( 345, 220 );
        Controls.Add( textBoxRungCount );
        Controls.Add( checkBoxLadderTest );
        Controls.Add( checkBoxEIP );
        Controls.Add( checkBoxUDP );
        Controls.Add( label1 );
        Controls.Add( textBox1 );
        Controls.Add( button1 );
        Controls.Add( StatsLabel );
        Controls.Add( StartButton );
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        MinimumSize = new System.Drawing.Size( 290, 127 );
        Name = "Diagnostics";
        Text = "Diagnostics";
        TopMost = true;
        ResumeLayout( false );
        PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Button StartButton;
    private System.Windows.Forms.Label StatsLabel;
    private System.Windows.Forms.Timer timer1;
    private System.Windows.Forms.Button button1;
    private System.Windows.Forms.TextBox textBox1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.CheckBox checkBoxUDP;
    private System.Windows.Forms.CheckBox checkBoxEIP;
    private System.Windows.Forms.CheckBox checkBoxLadderTest;
    private System.Windows.Forms.TextBox textBoxRungCount;
}
