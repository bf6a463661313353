/*
 * A dockable tool window that lists error, warning and info messages in a details ListView and, on
 * double-click, navigates to where a message came from. Write and WriteLine wrap a bare message in
 * a locator without rung or contact and pass it to WriteError, which builds the row and adds it
 * through SafeInvoke. One shared instance lives in a static field and is registered as the
 * debugger's build window when constructed. A timer counts down after each message or while the
 * mouse is over the window, and at zero hands focus back to the main form's first control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace MelsaVio
{
    public class DebugWindow : ToolWindow, IDebuggerDisplay
    {
        /// <summary>
        /// Assigned by the Instance getter and by every constructor call, so the most recently
        /// constructed window is the one returned.
        /// </summary>
        static DebugWindow instance;
        private IContainer components;
        private ListView debugListView;
        private ColumnHeader categoryColumn;
        private ColumnHeader descriptionColumn;
        private ColumnHeader fileColumn;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ColumnHeader rungColumn;
        private ColumnHeader positionColumn;
        private ColumnHeader levelColumn;
        private ImageList imageList;
        private Timer timer1;

        public static DebugWindow Instance => instance ?? (instance = new DebugWindow());
        public static ImageList ImageList => Instance.imageList;

        /// <summary>
        /// Timer ticks left before focus is handed back; -1 means idle, and the timer stops
        /// decrementing there.
        /// </summary>
        int Counter = -1;

        public DebugWindow()
        {
            InitializeComponent();
            HideOnClose = true;

            debugListView.DoubleClick += OnListViewDoubleClick;

            categoryColumn.Width = 50;
            // With the designer's 700-pixel client width this gives 700 - 50 - 25 = 625 pixels for
            // the description.
            descriptionColumn.Width = ClientSize.Width - categoryColumn.Width - 25;

            instance = this;
            Debugger.buildWindow = this;

            // Order matters: these become image indices 0, 1 and 2, which WriteError picks for
            // ERROR, WARNING and INFO.
            imageList.Images.Add(Properties.Resources.error);
            imageList.Images.Add(Properties.Resources.warning);
            imageList.Images.Add(Properties.Resources.info);

            debugListView.SmallImageList = ImageList;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        public void Display()
        {
            // An empty log never pops the window up.
            if (debugListView.Items == null || debugListView.Items.Count == 0) return;

            if (!Visible && MainForm.Instance != null)
                Show(MainForm.Instance.dockPanel);

            // An auto-hidden window stays collapsed unless it is the active auto-hide content, so
            // it is slid out only in the four auto-hide states.
            if (DockPanel != null && DockPanel.ActiveAutoHideContent != this)
                if (DockState == DockState.DockLeftAutoHide || DockState == DockState.DockRightAutoHide ||
                    DockState == DockState.DockTopAutoHide || DockState == DockState.DockBottomAutoHide)
                    DockPanel.ActiveAutoHideContent = this;

            Show();
            Focus();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // Guards against size events raised before InitializeComponent has created the list
            // view.
            if (debugListView == null) return;
            debugListView.Location = Point.Empty;
            debugListView.Size = ClientSize;
            // Any resize sets the image column back to 30 pixels, replacing the 50 set in the
            // constructor.
            debugListView.Columns[0].Width = 30;
        }

        public void Write(DebugMessage debugMessage)
        {
            WriteLine(debugMessage);
        }

        public void WriteLine(DebugMessage debugMessage)
        {
            var debugLocator = new DebugLocator(debugMessage, null);
            WriteError(debugLocator);
        }

        public void WriteError(DebugLocator debugLocator)
        {
            var items = new System.Collections.Generic.List<string>();
            var color = Color.Black;
            int imageKey = 0;

            switch (debugLocator.Message.Type)
            {
                case MessageType.ERROR:
                    imageKey = 0; // Use reference to error image list
                    break;

                case MessageType.WARNING:
                    imageKey = 1;
                    break;

                case MessageType.INFO:
                    imageKey = 2;
                    break;
            }

            // Cells follow the column order: an empty category cell that shows only the image,
            // then description and file. Rung, position and level are added only when both rung
            // and contact exist, so other rows have three cells.
            items.Add("");
            items.Add(debugLocator.Message.MessageString);
            items.Add(debugLocator.Ladder?.Name ?? "");

            if (debugLocator.Contact != null && debugLocator.Rung != null)
            {
                items.Add(debugLocator.Rung.RungNumber.ToString());
                items.Add(debugLocator.Contact.Position.ToString());
                items.Add(debugLocator.Contact.Level.ToString());
            }

            // The locator kept in Tag is what a double-click uses to navigate back.
            var item = new ListViewItem(items.ToArray()) { ForeColor = color, ImageIndex = imageKey, Tag = debugLocator};

            this.SafeInvoke(() => 
            {
                debugListView.Items.Add(item);
                debugListView.EnsureVisible(debugListView.Items.Count - 1);
            });

            // Restarts the countdown so focus stays here for ten ticks after the newest message.
            Counter = 10;
        }

        public void Clear()
        {
            if (debugListView.Items.Count == 0) return;

            this.SafeInvoke(() => debugListView.Items.Clear());
        }

        void OnListViewDoubleClick(object sender, EventArgs e)
        {
            // Only the first selected row is used, and rows without a locator are ignored.
            if (debugListView.SelectedItems == null || debugListView.SelectedItems.Count == 0 || debugListView.SelectedItems[0].Tag == null)
                return;

            var locator = debugListView.SelectedItems[0].Tag as DebugLocator;

            if (locator == null) return;

            var project = FileManager.ActiveProject;
            if (project == null) return;

            LadderView.LocateErrorSource(project, locator);
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (debugListView.SelectedItems == null || debugListView.SelectedItems.Count == 0)
                return;

            // Each selected row becomes one line with a tab after every cell, including the last.
            // A row without rung data gives empty text, tab, description, tab, file, tab, newline.
            string copiedText = "";
            foreach (ListViewItem item in debugListView.SelectedItems)
            {
                foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
                {
                    copiedText += subItem.Text + "\t";
                }
                copiedText += Environment.NewLine;
            }
            Clipboard.SetText(copiedText);
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Hovering keeps the count at 10, so focus is not taken away while the user is over
            // the window.
            if (ClientRectangle.Contains(PointToClient(MousePosition)))
                Counter = 10;

            // Runs once per countdown: the decrement below takes 0 to -1, where it stays until the
            // next reset.
            if(Visible && Counter == 0)
            {
                this.SafeInvoke(() => 
                {
                    MainForm.Instance?.Controls[0].Select();
                });
            }

            if (Counter >= 0) Counter--;
        }

        protected override void Dispose(bool disposing)
        {
            // The container owns the context menu, image list and timer created in
            // InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DebugWindow));
            debugListView = new ListView();
            categoryColumn = new ColumnHeader();
            descriptionColumn = new ColumnHeader();
            fileColumn = new ColumnHeader();
            rungColumn = new ColumnHeader();
            positionColumn = new ColumnHeader();
            levelColumn = new ColumnHeader();
            contextMenuStrip = new ContextMenuStrip(components);
            copyToolStripMenuItem = new ToolStripMenuItem();
            imageList = new ImageList(components);
            timer1 = new Timer(components);
            contextMenuStrip.SuspendLayout();
            SuspendLayout();
            // 
            // debugListView
            // 
            debugListView.Columns.AddRange(new ColumnHeader[] { categoryColumn, descriptionColumn, fileColumn, rungColumn, positionColumn, levelColumn });
            debugListView.ContextMenuStrip = contextMenuStrip;
            debugListView.Dock = DockStyle.Fill;
            debugListView.FullRowSelect = true;
            debugListView.HideSelection = false;
            debugListView.Location = new Point(0, 0);
            debugListView.Name = "debugListView";
            debugListView.Size = new Size(700, 286);
            debugListView.TabIndex = 0;
            debugListView.UseCompatibleStateImageBehavior = false;
            debugListView.View = System.Windows.Forms.View.Details;
            // 
            // categoryColumn
            // 
            categoryColumn.Text = "";
            categoryColumn.Width = 30;
            // 
            // descriptionColumn
            // 
            descriptionColumn.Text = "Description";
            descriptionColumn.Width = 151;
            // 
            // fileColumn
            // 
            fileColumn.Text = "File";
            fileColumn.Width = 77;
            // 
            // rungColumn
            // 
            rungColumn.Text = "Rung";
            // 
            // positionColumn
            // 
            positionColumn.Text = "Position";
            // 
            // levelColumn
            // 
            levelColumn.Text = "Level";
            // 
            // contextMenuStrip
            // 
            contextMenuStrip.Items.AddRange(new ToolStripItem[] { copyToolStripMenuItem });
            contextMenuStrip.Name = "contextMenuStrip";
            contextMenuStrip.Size = new Size(103, 26);
            // 
            // copyToolStripMenuItem
            // 
            copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            copyToolStripMenuItem.Size = new Size(102, 22);
            copyToolStripMenuItem.Text = "Copy";
            copyToolStripMenuItem.Click += copyToolStripMenuItem_Click;
            // 
            // imageList
            // 
            imageList.ColorDepth = ColorDepth.Depth8Bit;
            imageList.ImageSize = new Size(16, 16);
            imageList.TransparentColor = Color.Transparent;
            // 
            // timer1
            // 
            timer1.Enabled = true;
            timer1.Tick += timer1_Tick;
            // 
            // DebugWindow
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            ClientSize = new Size(700, 286);
            Controls.Add(debugListView);
            Icon = ((Icon)(resources.GetObject("$this.Icon")));
            Name = "DebugWindow";
            ShowHint = DockState.DockBottomAutoHide;
            TabText = "Debug";
            Text = "DebugWindow";
            contextMenuStrip.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
