/*
 * A dockable tool window that collects text output as rows, keeps at most 200 of them, and manages
 * when focus leaves it. Write splits text into rows, shows lines that start with '!' as red
 * errors, scrolls to the end and restarts the countdown in Counter. A timer counts Counter down
 * and restarts it while the mouse is over the window. When the count reaches zero, the timer moves
 * focus to the main form unless LockOpen is set. Display brings the window into view. One shared
 * instance is exposed through Instance and registered with Debugger.
 */
namespace Studio
{
    public class OutputWindow : ToolWindow, IDebuggerDisplay
    {
        #region Properties

        private static OutputWindow instance;
        /// <summary>
        /// A window is created on first access. The constructor also stores itself here, so the
        /// most recently constructed window is the one returned.
        /// </summary>
        public static OutputWindow Instance
        {
            get { return instance ?? (instance = new OutputWindow()); }
        }

        private bool lockOpen = false;
        /// <summary>
        /// This defines whether Outputs window should be kept opened even though user is not using this window.
        /// </summary>
        public bool LockOpen
        {
            get { return this.lockOpen; }
            set
            {
                // Unlocking restarts the countdown at 10, so focus is not taken away on the very
                // next tick.
                if (this.lockOpen == true && value == false)
                {
                    this.Counter = 10;
                }
                this.lockOpen = value;
            }
        }

        /// <summary>
        /// Counter holds the ticks left before focus is handed back. The timer acts once at 0 and
        /// then stops at -1, the idle state. With the timer's default 100 ms interval, a value of
        /// 10 gives about one second.
        /// </summary>
        public int Counter { get; set; } = -1;
        #endregion

        private System.ComponentModel.IContainer components = null;
        private ListView outputListView;
        private ColumnHeader categoryColumn;
        private ColumnHeader descriptionColumn;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem clearToolStripMenuItem;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.Timer timer1;

        #region Constructors
        public OutputWindow()
        {
            InitializeComponent();

            this.categoryColumn.Width = 50;
            // The description column takes the remaining width minus 25. At a 255-pixel client
            // width that is 255-50-25 = 180.
            this.descriptionColumn.Width = this.ClientSize.Width - this.categoryColumn.Width - 25;

            instance = this;

            Debugger.outputWindow = this;
        }
        #endregion

        #region Events

        private bool loaded = false;
        protected override void OnLoad(EventArgs e)
        {
            if (this.loaded) return;
            this.loaded = true;

            // Double buffer the list view
            UIUtility.SetDoubleBuffered(this.outputListView, true);
        } // End of OnLoad

        protected override void OnSizeChanged(EventArgs e)
        {
            // The list is null until InitializeComponent has created it, so any resize before then
            // is ignored.
            if (this.outputListView == null) return;

            this.outputListView.Location = Point.Empty;
            this.outputListView.Size = this.ClientSize;
            this.descriptionColumn.Width = this.ClientSize.Width - this.categoryColumn.Width - 25;
        } // End of OnSizeChanged
        #endregion


        public void Display()
        {
            if (this.outputListView.Items == null || this.outputListView.Items.Count == 0) return;

            this.SafeInvoke(() =>
            {
                // A hidden window, or one not attached to a dock panel, is shown in the main
                // form's dock panel and given focus.
                if (false == this.Visible || this.DockPanel == null)
                {
                    this.Show(MainForm.Instance?.dockPanel);
                    this.Focus();
                    this.Select();
                }
                if (null != this.DockPanel && this.DockPanel.ActiveAutoHideContent != this)
                {
                    // In any of the four auto-hide states, making this the active auto-hide
                    // content brings it out from the panel edge.
                    if (this.DockState == WeifenLuo.WinFormsUI.Docking.DockState.DockTopAutoHide
                        || this.DockState == WeifenLuo.WinFormsUI.Docking.DockState.DockBottomAutoHide
                        || this.DockState == WeifenLuo.WinFormsUI.Docking.DockState.DockLeftAutoHide
                        || this.DockState == WeifenLuo.WinFormsUI.Docking.DockState.DockRightAutoHide)
                    {
                        this.DockPanel.ActiveAutoHideContent = this;
                    }
                }
            });
        }

        public void WriteLine(string text)
        {
            this.Write(text);
        }
        public void WriteError(DebugLocator locator)
        {
            this.Write(locator.ToString());
        }
        public void Write(string text)
        {
            // Output written before the window handle exists is dropped.
            if (this.IsHandleCreated == false) return;

            try
            {
                this.SafeInvoke(() =>
                {
                    // Split the string to handle multiple commands simultaneously
                    string[] lines = text.Split("\n".ToCharArray());

                    foreach (string line in lines)
                    {
                        // Limit the maximum output to 200 items
                        if (this.outputListView.Items.Count >= 200)
                        {
                            this.outputListView.Items.RemoveAt(0);
                        }

                        bool isError = false;
                        if (!string.IsNullOrEmpty(line) && line[0] == '!')
                        {
                            isError = true;
                        }
                        
                        // A leading '!' marks an error: "!file not found" becomes a red row with
                        // "ERROR" in the first column and "file not found" as its text. An empty
                        // line stays a plain empty row.
                        string showline = isError ? line.Remove(0, 1) : line;

                        // Tag keeps the text without the '!' marker, and the copy handler reads
                        // Tag.
                        ListViewItem item = new ListViewItem(new string[] { isError ? "ERROR" : "", showline }) { Tag = showline };

                        if (isError)
                        {
                            item.ForeColor = Color.Red;
                        }

                        this.outputListView.Items.Add(item);

                        // This replaces the 50-pixel width set in the constructor with 75 on the
                        // first write.
                        if (this.outputListView.Columns[0].Width != 75)
                            this.outputListView.Columns[0].Width = 75;
                    }
                    


                    this.outputListView.EnsureVisible(this.outputListView.Items.Count - 1);
                    this.Select();
                    this.Focus();
                });
            }
            catch (InvalidOperationException)
            {
                // Invoke failed
            }

            // Every write that passes the handle check restarts the countdown, even one whose
            // invoke failed.
            this.Counter = 10;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }
        public void Clear()
        {
            if (this.outputListView.Items.Count == 0) return;
            this.outputListView.Items.Clear();
        }
        public void clearToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.outputListView.Items.Clear();
        }
        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each selected row's Tag text is copied followed by a newline, so the "ERROR" label
            // is not included.
            if (this.outputListView.SelectedItems == null || this.outputListView.SelectedItems.Count == 0) return;
            string text = "";
            foreach (ListViewItem item in this.outputListView.SelectedItems)
            {
                text += item.Tag?.ToString() + Environment.NewLine;
            }

            Clipboard.SetText(text);
        }
        private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Nothing to do here right now
        }
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            // While the mouse is over the window, the countdown keeps restarting, so focus is
            // never handed away during hovering.
            if (this.ClientRectangle.Contains(this.PointToClient(Cursor.Position)))
                this.Counter = 10;

            if (this.lockOpen)
            {// This is to prevent other windows taking the focus
                this.Select();
                this.Focus();
            }

            // At exactly zero, focus moves to the main form's first control. The count then falls
            // to -1 and this branch stays idle until something resets Counter.
            if (this.Visible && this.Counter == 0 && !this.lockOpen)
            {
                this.SafeInvoke(() =>
                {
                    MainForm.Instance?.Controls[0].Select();
                });
            }

            if (this.Counter >= 0)
                this.Counter--;
        }

        #region Designer

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The timer is enabled here with no interval set, so it ticks at the default rate from
        /// construction onward.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutputWindow));
            this.outputListView = new ListView();
            this.categoryColumn = new ColumnHeader();
            this.descriptionColumn = new ColumnHeader();
            this.contextMenuStrip = new ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.clearToolStripMenuItem = new ToolStripMenuItem();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            //
            // outputListView
            //
            this.outputListView.Columns.AddRange(new ColumnHeader[] { this.categoryColumn, this.descriptionColumn });
            this.outputListView.ContextMenuStrip = this.contextMenuStrip;
            this.outputListView.Dock = DockStyle.Fill;
            this.outputListView.FullRowSelect = true;
            this.outputListView.Location = new Point(0, 2);
            this.outputListView.Name = "outputListView";
            this.outputListView.Size = new Size(255, 361);
            this.outputListView.TabIndex = 0;
            this.outputListView.UseCompatibleStateImageBehavior = false;
            this.outputListView.View = View.Details;
            //
            // categoryColumn
            //
            this.categoryColumn.Text = "";
            this.categoryColumn.Width = 100;
            //
            // descriptionColumn
            //
            this.descriptionColumn.Text = "Description";
            this.descriptionColumn.Width = 162;
            //
            // contextMenuStrip
            //
            this.contextMenuStrip.Items.AddRange(new ToolStripItem[] { this.copyToolStripMenuItem, this.toolStripSeparator1, this.clearToolStripMenuItem });
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new Size(103, 54);
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip_Opening);
            //
            // copyToolStripMenuItem
            //
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new Size(102, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new EventHandler(this.copyToolStripMenuItem_Click);
            //
            // toolStripSeparator1
            //
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(99, 6);
            //
            // clearToolStripMenuItem
            //
            this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
            this.clearToolStripMenuItem.Size = new Size(102, 22);
            this.clearToolStripMenuItem.Text = "Clear";
            this.clearToolStripMenuItem.Click += new EventHandler(this.clearToolStripMenuItem_Click);
            //
            // timer1
            //
            this.timer1.Enabled = true;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            //
            // OutputWindow
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.ClientSize = new Size(255, 365);
            this.Controls.Add(this.outputListView);
            this.Font = new Font("Segoe UI", 9F);
            this.HideOnClose = true;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = "OutputWindow";
            this.Padding = new Padding(0, 2, 0, 2);
            this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockBottomAutoHide;
            this.TabText = "Output";
            this.Text = "Output";
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
