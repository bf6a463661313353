namespace MelsaVio
{
	partial class CrossRefWindow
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
			fileUsageListView = new System.Windows.Forms.ListView();
			fileTypeColumn = new System.Windows.Forms.ColumnHeader();
			fileUsageColumn = new System.Windows.Forms.ColumnHeader();
			rungReferenceListView = new System.Windows.Forms.ListView();
			addressColumn = new System.Windows.Forms.ColumnHeader();
			commentColumn = new System.Windows.Forms.ColumnHeader();
			locationColumn = new System.Windows.Forms.ColumnHeader();
			ladderReferenceColumn = new System.Windows.Forms.ColumnHeader();
			System.Windows.Forms.ListViewGroup tagListViewGroup = new System.Windows.Forms.ListViewGroup("Tags", System.Windows.Forms.HorizontalAlignment.Left);
			toolStrip1 = new System.Windows.Forms.ToolStrip();
			toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
			ladderProgramCombobox = new System.Windows.Forms.ToolStripComboBox();
			toolStripButton1 = new System.Windows.Forms.ToolStripButton();
			toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
			fileTypeCombobox = new System.Windows.Forms.ToolStripComboBox();
			splitContainer2 = new System.Windows.Forms.SplitContainer();
			toolStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)splitContainer2).BeginInit();
			splitContainer2.Panel1.SuspendLayout();
			splitContainer2.Panel2.SuspendLayout();
			splitContainer2.SuspendLayout();
			SuspendLayout();
			// 
			// fileUsageListView
			// 
			fileUsageListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { fileTypeColumn, fileUsageColumn });
			fileUsageListView.Dock = System.Windows.Forms.DockStyle.Fill;
			fileUsageListView.FullRowSelect = true;
			fileUsageListView.Location = new System.Drawing.Point(0, 0);
			fileUsageListView.MultiSelect = false;
			fileUsageListView.Name = "fileUsageListView";
			fileUsageListView.Size = new System.Drawing.Size(674, 317);
			fileUsageListView.TabIndex = 0;
			fileUsageListView.UseCompatibleStateImageBehavior = false;
			fileUsageListView.View = System.Windows.Forms.View.Details;
			// 
			// fileTypeColumn
			// 
			fileTypeColumn.Text = "File Type";
			fileTypeColumn.Width = 85;
			// 
			// fileUsageColumn
			// 
			fileUsageColumn.Text = "Files in Use";
			fileUsageColumn.Width = 202;
			// 
			// rungReferenceListView
			// 
			rungReferenceListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { addressColumn, commentColumn, locationColumn, ladderReferenceColumn });
			rungReferenceListView.Dock = System.Windows.Forms.DockStyle.Fill;
			rungReferenceListView.FullRowSelect = true;
			rungReferenceListView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] { tagListViewGroup });
			rungReferenceListView.HideSelection = false;
			rungReferenceListView.LabelWrap = false;
			rungReferenceListView.Location = new System.Drawing.Point(0, 0);
			rungReferenceListView.MultiSelect = false;
			rungReferenceListView.Name = "rungReferenceListView";
			rungReferenceListView.Size = new System.Drawing.Size(674, 314);
			rungReferenceListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			rungReferenceListView.TabIndex = 0;
			rungReferenceListView.UseCompatibleStateImageBehavior = false;
			rungReferenceListView.View = System.Windows.Forms.View.Details;
			rungReferenceListView.MouseDoubleClick += OnRungReferenceDoubleClick;
			// 
			// addressColumn
			// 
			addressColumn.Text = "Address";
			addressColumn.Width = 94;
			// 
			// locationColumn
			// 
			locationColumn.Text = "Location";
			locationColumn.Width = 126;
			// 
			// ladderReferenceColumn
			// 
			ladderReferenceColumn.Text = "Ladder Program";
			ladderReferenceColumn.Width = 136;
			// 
			// tagListViewGroup
			// 
			tagListViewGroup.Header = "Tags";
			tagListViewGroup.Name = "tagListViewGroup";
			// 
			// toolStrip1
			// 
			toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripLabel1, ladderProgramCombobox, toolStripButton1, toolStripSeparator1, toolStripLabel2, fileTypeCombobox });
			toolStrip1.Location = new System.Drawing.Point(0, 0);
			toolStrip1.Name = "toolStrip1";
			toolStrip1.Size = new System.Drawing.Size(674, 25);
			toolStrip1.TabIndex = 1;
			toolStrip1.Text = "toolStrip1";
			// 
			// toolStripLabel1
			// 
			toolStripLabel1.Name = "toolStripLabel1";
			toolStripLabel1.Size = new System.Drawing.Size(98, 22);
			toolStripLabel1.Text = "Ladder Program: ";
			// 
			// ladderProgramCombobox
			// 
			ladderProgramCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			ladderProgramCombobox.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
			ladderProgramCombobox.Name = "ladderProgramCombobox";
			ladderProgramCombobox.Size = new System.Drawing.Size(150, 25);
			ladderProgramCombobox.SelectedIndexChanged += OnSelectedLadderProgramChanged;
			// 
			// toolStripButton1
			// 
			toolStripButton1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			toolStripButton1.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
			toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
			toolStripButton1.Name = "toolStripButton1";
			toolStripButton1.Size = new System.Drawing.Size(50, 22);
			toolStripButton1.Text = "Refresh";
			toolStripButton1.Click += toolStripButton1_Click;
			// 
			// toolStripSeparator1
			// 
			toolStripSeparator1.Name = "toolStripSeparator1";
			toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripLabel2
			// 
			toolStripLabel2.Name = "toolStripLabel2";
			toolStripLabel2.Size = new System.Drawing.Size(54, 22);
			toolStripLabel2.Text = "File Type";
			// 
			// fileTypeCombobox
			// 
			fileTypeCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			fileTypeCombobox.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
			fileTypeCombobox.Name = "fileTypeCombobox";
			fileTypeCombobox.Size = new System.Drawing.Size(75, 25);
			fileTypeCombobox.SelectedIndexChanged += OnSelectedFileTypeChanged;
			fileTypeCombobox.TextUpdate += OnSelectedFileTypeChanged;
			// 
			// splitContainer2
			// 
			splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
			splitContainer2.Location = new System.Drawing.Point(0, 25);
			splitContainer2.Name = "splitContainer2";
			splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer2.Panel1
			// 
			splitContainer2.Panel1.Controls.Add(fileUsageListView);
			// 
			// splitContainer2.Panel2
			// 
			splitContainer2.Panel2.Controls.Add(rungReferenceListView);
			splitContainer2.Size = new System.Drawing.Size(674, 635);
			splitContainer2.SplitterDistance = 317;
			splitContainer2.TabIndex = 2;
			// 
			// commentColumn
			// 
			commentColumn.Text = "Comment";
			commentColumn.Width = 152;
			// 
			// CrossRefWindow
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			AutoScroll = true;
			ClientSize = new System.Drawing.Size(674, 660);
			Controls.Add(splitContainer2);
			Controls.Add(toolStrip1);
			Cursor = System.Windows.Forms.Cursors.Arrow;
			Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			Name = "CrossRefWindow";
			Text = "Cross Reference";
			toolStrip1.ResumeLayout(false);
			toolStrip1.PerformLayout();
			splitContainer2.Panel1.ResumeLayout(false);
			splitContainer2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)splitContainer2).EndInit();
			splitContainer2.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion

		private System.Windows.Forms.ListView fileUsageListView;
		private System.Windows.Forms.ColumnHeader fileTypeColumn;
		private System.Windows.Forms.ColumnHeader fileUsageColumn;
		private System.Windows.Forms.ListView rungReferenceListView;
		private System.Windows.Forms.ColumnHeader addressColumn;
		private System.Windows.Forms.ColumnHeader locationColumn;
		private System.Windows.Forms.ColumnHeader ladderReferenceColumn;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripLabel toolStripLabel1;
		private System.Windows.Forms.ToolStripComboBox ladderProgramCombobox;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private System.Windows.Forms.ToolStripButton toolStripButton1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripLabel toolStripLabel2;
		private System.Windows.Forms.ToolStripComboBox fileTypeCombobox;
		private System.Windows.Forms.ColumnHeader commentColumn;
	}
}
