namespace MelsaVio
{
	partial class OutputWindow
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ListView outputListView;
		private ColumnHeader categoryColumn;
		private ColumnHeader descriptionColumn;
		private ContextMenuStrip contextMenuStrip;
		private ToolStripMenuItem clearToolStripMenuItem;
		private ToolStripMenuItem copyToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.Timer timer1;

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
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(OutputWindow));
			outputListView = new System.Windows.Forms.ListView();
			categoryColumn = new System.Windows.Forms.ColumnHeader();
			descriptionColumn = new System.Windows.Forms.ColumnHeader();
			contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(components);
			copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			timer1 = new System.Windows.Forms.Timer(components);
			contextMenuStrip.SuspendLayout();
			SuspendLayout();
			// 
			// outputListView
			// 
			outputListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { categoryColumn, descriptionColumn });
			outputListView.ContextMenuStrip = contextMenuStrip;
			outputListView.Dock = System.Windows.Forms.DockStyle.Fill;
			outputListView.FullRowSelect = true;
			outputListView.Location = new System.Drawing.Point(0, 2);
			outputListView.Name = "outputListView";
			outputListView.Size = new System.Drawing.Size(255, 361);
			outputListView.TabIndex = 0;
			outputListView.UseCompatibleStateImageBehavior = false;
			outputListView.View = System.Windows.Forms.View.Details;
			// 
			// categoryColumn
			// 
			categoryColumn.Text = "";
			categoryColumn.Width = 100;
			// 
			// descriptionColumn
			// 
			descriptionColumn.Text = "Description";
			descriptionColumn.Width = 162;
			// 
			// contextMenuStrip
			// 
			contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { copyToolStripMenuItem, toolStripSeparator1, clearToolStripMenuItem });
			contextMenuStrip.Name = "contextMenuStrip";
			contextMenuStrip.Size = new System.Drawing.Size(103, 54);
			contextMenuStrip.Opening += contextMenuStrip_Opening;
			// 
			// copyToolStripMenuItem
			// 
			copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			copyToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
			copyToolStripMenuItem.Text = "Copy";
			copyToolStripMenuItem.Click += copyToolStripMenuItem_Click;
			// 
			// toolStripSeparator1
			// 
			toolStripSeparator1.Name = "toolStripSeparator1";
			toolStripSeparator1.Size = new System.Drawing.Size(99, 6);
			// 
			// clearToolStripMenuItem
			// 
			clearToolStripMenuItem.Name = "clearToolStripMenuItem";
			clearToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
			clearToolStripMenuItem.Text = "Clear";
			clearToolStripMenuItem.Click += clearToolStripMenuItem_Click;
			// 
			// timer1
			// 
			timer1.Enabled = true;
			timer1.Tick += timer1_Tick;
			// 
			// OutputWindow
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			ClientSize = new System.Drawing.Size(255, 365);
			Controls.Add(outputListView);
			Font = new System.Drawing.Font("Segoe UI", 9F);
			HideOnClose = true;
			Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			Name = "OutputWindow";
			Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
			ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockBottomAutoHide;
			this.TabText = "Output";
			this.Text = "Output";
			contextMenuStrip.ResumeLayout(false);
			ResumeLayout(false);

		}

		#endregion

	}
}
