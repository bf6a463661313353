namespace MelsaVio
{
	partial class ProgressDialog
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
			components = new System.ComponentModel.Container();
			progressTimer = new System.Windows.Forms.Timer(components);
			progressBar = new System.Windows.Forms.ProgressBar();
			messageLabel = new System.Windows.Forms.Label();
			SuspendLayout();
			// 
			// progressTimer
			// 
			progressTimer.Interval = 20;
			progressTimer.Tick += OnProgressTimerTick;
			// 
			// progressBar
			// 
			progressBar.Location = new System.Drawing.Point(14, 14);
			progressBar.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			progressBar.MarqueeAnimationSpeed = 0;
			progressBar.Maximum = 10000;
			progressBar.Name = "progressBar";
			progressBar.Size = new System.Drawing.Size(303, 27);
			progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			progressBar.TabIndex = 0;
			progressBar.Value = 50;
			// 
			// messageLabel
			// 
			messageLabel.AutoSize = true;
			messageLabel.Location = new System.Drawing.Point(14, 44);
			messageLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			messageLabel.Name = "messageLabel";
			messageLabel.Size = new System.Drawing.Size(53, 15);
			messageLabel.TabIndex = 1;
			messageLabel.Text = "message";
			// 
			// ProgressDialog
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(331, 82);
			Controls.Add(messageLabel);
			Controls.Add(progressBar);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
			Name = "ProgressDialog";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			TopMost = true;
			ResumeLayout(false);
			PerformLayout();

		}

		#endregion
		private System.Windows.Forms.Timer progressTimer;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label messageLabel;
	}
}
