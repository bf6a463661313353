namespace MelsaVio;

partial class Toolbox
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
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Toolbox));
		toolTreeView = new System.Windows.Forms.TreeView();
		tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
		propertyGrid = new System.Windows.Forms.PropertyGrid();
		panel1 = new System.Windows.Forms.Panel();
		toolStrip1 = new System.Windows.Forms.ToolStrip();
		toolStripButton1 = new System.Windows.Forms.ToolStripButton();
		tableLayoutPanel1.SuspendLayout();
		panel1.SuspendLayout();
		toolStrip1.SuspendLayout();
		SuspendLayout();
		// 
		// toolTreeView
		// 
		toolTreeView.BackColor = System.Drawing.SystemColors.MenuBar;
		toolTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
		toolTreeView.FullRowSelect = true;
		toolTreeView.HideSelection = false;
		toolTreeView.Indent = 19;
		toolTreeView.ItemHeight = 24;
		toolTreeView.Location = new System.Drawing.Point(0, 25);
		toolTreeView.Name = "toolTreeView";
		toolTreeView.ShowLines = false;
		toolTreeView.ShowNodeToolTips = true;
		toolTreeView.Size = new System.Drawing.Size(186, 274);
		toolTreeView.TabIndex = 3;
		toolTreeView.AfterSelect += toolTreeView_AfterSelect;
		toolTreeView.MouseClick += toolTreeView_MouseClick;
		// 
		// tableLayoutPanel1
		// 
		tableLayoutPanel1.ColumnCount = 1;
		tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
		tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
		tableLayoutPanel1.Controls.Add(propertyGrid, 0, 1);
		tableLayoutPanel1.Controls.Add(panel1, 0, 0);
		tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
		tableLayoutPanel1.Location = new System.Drawing.Point(5, 5);
		tableLayoutPanel1.Name = "tableLayoutPanel1";
		tableLayoutPanel1.RowCount = 2;
		tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
		tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
		tableLayoutPanel1.Size = new System.Drawing.Size(192, 611);
		tableLayoutPanel1.TabIndex = 4;
		// 
		// propertyGrid
		// 
		propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
		propertyGrid.Location = new System.Drawing.Point(3, 308);
		propertyGrid.Name = "propertyGrid";
		propertyGrid.Size = new System.Drawing.Size(186, 300);
		propertyGrid.TabIndex = 4;
		// 
		// panel1
		// 
		panel1.Controls.Add(toolTreeView);
		panel1.Controls.Add(toolStrip1);
		panel1.Dock = System.Windows.Forms.DockStyle.Fill;
		panel1.Location = new System.Drawing.Point(3, 3);
		panel1.Name = "panel1";
		panel1.Size = new System.Drawing.Size(186, 299);
		panel1.TabIndex = 5;
		// 
		// toolStrip1
		// 
		toolStrip1.BackColor = System.Drawing.SystemColors.MenuBar;
		toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripButton1 });
		toolStrip1.Location = new System.Drawing.Point(0, 0);
		toolStrip1.Name = "toolStrip1";
		toolStrip1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
		toolStrip1.Size = new System.Drawing.Size(186, 25);
		toolStrip1.TabIndex = 0;
		toolStrip1.Text = "toolStrip1";
		// 
		// toolStripButton1
		// 
		toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
		toolStripButton1.Image = (System.Drawing.Image)resources.GetObject("toolStripButton1.Image");
		toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
		toolStripButton1.Name = "toolStripButton1";
		toolStripButton1.Size = new System.Drawing.Size(23, 22);
		toolStripButton1.Text = "toolStripButton1";
		toolStripButton1.Click += toolStripButton1_Click;
		// 
		// Toolbox
		// 
		AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		ClientSize = new System.Drawing.Size(202, 621);
		Controls.Add(tableLayoutPanel1);
		Font = new System.Drawing.Font("Segoe UI", 9F);
		HideOnClose = true;
		Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
		Name = "Toolbox";
		Padding = new System.Windows.Forms.Padding(5);
		ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockLeftAutoHide;
		TabText = "Toolbox";
		Text = "Toolbox";
		tableLayoutPanel1.ResumeLayout(false);
		panel1.ResumeLayout(false);
		panel1.PerformLayout();
		toolStrip1.ResumeLayout(false);
		toolStrip1.PerformLayout();
		ResumeLayout(false);
	}

	#endregion

	private System.Windows.Forms.TreeView toolTreeView;
	private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
	private System.Windows.Forms.PropertyGrid propertyGrid;
	private System.Windows.Forms.Panel panel1;
	private System.Windows.Forms.ToolStrip toolStrip1;
	private System.Windows.Forms.ToolStripButton toolStripButton1;
}
