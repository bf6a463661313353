/*
 * Builds the right-click menu for one ladder instance. The constructor hides items for the main
 * instance and for read-only use. Each time the menu opens, OnOpened recomputes which items are
 * enabled from the monitor state and the device session. The click handlers pass the instance to
 * the IDE, the device session, the ladder view or the project's instance library. After a delete
 * or rename they raise FileManager.SaveRequired.
 */
using System.Diagnostics.CodeAnalysis;
using MelsaVio.Ladder;

namespace MelsaVio
{
    internal class InstanceContextMenu : ContextMenuStrip
    {
        private ToolStripMenuItem menuEditIOMap;
        private ToolStripMenuItem menuEditInitParams;
        private ToolStripMenuItem menuRunLadder;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem menuDelete;
        private ToolStripMenuItem menuMonitor;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem menuRename;
        private ToolStripMenuItem menuHelp;
        private ToolStripSeparator toolStripSeparator3;

        /// <summary>
        /// Set only by the three-argument constructor. Every handler except Help reads
        /// ladderInstance.
        /// </summary>
        LadderInstance ladderInstance;
        Project project;

        public InstanceContextMenu()
        {
            InitializeComponent();
        }

        public InstanceContextMenu(Project project, LadderInstance instance, bool readOnly) : this()
        {
            ladderInstance = instance;
            this.project = project;

            // The main instance can be neither renamed nor deleted. toolStripSeparator1 sits
            // between Monitor and Delete, so it is hidden along with Delete to avoid two
            // separators in a row.
            if (instance.Main)
            {
                menuRename.Visible = false;
                menuDelete.Visible = false;
                toolStripSeparator1.Visible = false;
            }

            // In read-only mode only Run Ladder, Monitor, toolStripSeparator3 and Help stay
            // visible.
            if (readOnly)
            {
                menuEditIOMap.Visible = false;
                menuEditInitParams.Visible = false;
                toolStripSeparator1.Visible = false;
                toolStripSeparator2.Visible = false;
                menuRename.Visible = false;
                menuDelete.Visible = false;
            }

            // Enabling is redone on every open rather than in the constructor, because monitoring
            // and the connection can change while the menu object lives.
            Opened += new EventHandler(this.OnOpened);
        }

        public void OnOpened(object sender, EventArgs args)
        {
            menuEditIOMap.Enabled = !Device.Monitor.Monitoring;
            menuEditInitParams.Enabled = !Device.Monitor.Monitoring;
            menuDelete.Enabled = !Device.Monitor.Monitoring;
            // Scope.ID is used as an index into the device's instance list, so the device must
            // report more entries than the ID. For example, ID 3 needs a length of at least 4.
            // When Session.Instance is null, the lifted comparison with null is false and the item
            // stays disabled.
            menuMonitor.Enabled = Device.Session.Online && Device.Session.Instance?.Device.Instances.Length > ladderInstance.Scope.ID;
            menuRunLadder.Enabled = Device.Session.Online && Device.Session.Instance?.Device.Instances.Length > ladderInstance.Scope.ID;
            // The label follows the device's running flag, matching what RunLadder sends for the
            // same instance.
            if( menuRunLadder.Enabled && Device.Session.Get( out Device.Session session ) )
            {
                menuRunLadder.Text = session.Device.Instances[ ladderInstance.Scope.ID ].Running ? "Stop Ladder" : "Run Ladder";
            }
        }

        public void EditIOMap(object sender, EventArgs e)
        {
            IDE.GetSlaveEditor(ladderInstance);
        }

        public void EditInitParams(object sender, EventArgs e)
        {
            IDE.ShowEditorInitParams(ladderInstance);
        }

        public void RunLadder(object sender, EventArgs e)
        {
            // Each instance owns one bit of a 64-bit mask, chosen by its Scope.ID; for example, ID
            // 5 gives 0x20. The second argument is true only when the device reports this instance
            // stopped, so one item toggles between start and stop. A null session instance makes
            // the comparison false.
            ulong instanceMask = 1UL << ladderInstance.Scope.ID;
            Device.Session.RunPrograms(instanceMask, Device.Session.Instance?.Device.Instances[ ladderInstance.Scope.ID ].Running == false);
        }

        public void MonitorInstance(object sender, EventArgs e)
        {
            LadderView.GetMonitorView(project, ladderInstance, true);
        }

        /// <summary>
        /// Removes the instance through the project passed to the constructor and then flags the
        /// project for saving.
        /// </summary>
        public void DeleteInstance(object sender, EventArgs e)
        {
            // This uses the project given to the constructor, not ladderInstance.InstanceLibrary.
            project.InstanceLibrary.RemoveInstance(ladderInstance);
            FileManager.SaveRequired = true;
        }

        public void RenameInstance(object sender, EventArgs e)
        {
            // The dialog starts with the current name filled in.
            string name = TextDialog.Show("", "Enter a new Section Name:", ladderInstance.Name);
            // A null name means the dialog was cancelled.
            if (name == null)
                return;

            if (ladderInstance.InstanceLibrary != null)
            {
                // With |= an earlier pending save stays flagged, and the library's result can only
                // add to it. Without a library the name is set directly and a save is always
                // flagged.
                FileManager.SaveRequired |= ladderInstance.InstanceLibrary.RenameInstance(ladderInstance, name);
            }
            else
            {
                ladderInstance.Name = name;
                FileManager.SaveRequired = true;
            }
        }

        public void Help(object sender, EventArgs e)
        {
            IDE.ShowHelp("3_II.BasicConcepts.htm");
        }

        /// <summary>
        /// Items.AddRange fixes the shown order, which differs from the order the items are
        /// created. MemberNotNull lets nullable analysis treat every item field as assigned once
        /// this method returns.
        /// </summary>
        [MemberNotNull(nameof(menuEditIOMap), nameof(menuEditInitParams), nameof(menuRunLadder), nameof(menuDelete), nameof(toolStripSeparator1), nameof(menuMonitor), nameof(toolStripSeparator2), nameof(menuRename), nameof(menuHelp), nameof(toolStripSeparator3))]
        private void InitializeComponent()
        {
            menuEditIOMap = new ToolStripMenuItem();
            menuEditInitParams = new ToolStripMenuItem();
            menuRunLadder = new ToolStripMenuItem();
            menuDelete = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            menuMonitor = new ToolStripMenuItem();
            toolStripSeparator2 = new ToolStripSeparator();
            menuRename = new ToolStripMenuItem();
            menuHelp = new ToolStripMenuItem();
            toolStripSeparator3 = new ToolStripSeparator();
            SuspendLayout();
            // 
            // menuEditIOMap
            // 
            menuEditIOMap.Name = "menuEditIOMap";
            menuEditIOMap.Size = new Size(153, 22);
            menuEditIOMap.Text = "Edit Device Map";
            menuEditIOMap.Click += EditIOMap;
            // 
            // menuEditInitParams
            // 
            menuEditInitParams.Name = "menuEditInitParams";
            menuEditInitParams.Size = new Size(153, 22);
            menuEditInitParams.Text = "Edit InitParams";
            menuEditInitParams.Click += EditInitParams;
            // 
            // menuRunLadder
            // 
            menuRunLadder.Name = "menuRunLadder";
            menuRunLadder.Size = new Size(153, 22);
            menuRunLadder.Text = "Run Ladder";
            menuRunLadder.Click += RunLadder;
            // 
            // menuDelete
            // 
            menuDelete.Name = "menuDelete";
            menuDelete.Size = new Size(153, 22);
            menuDelete.Text = "Delete";
            menuDelete.Click += DeleteInstance;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(150, 6);
            // 
            // menuMonitor
            // 
            menuMonitor.Name = "menuMonitor";
            menuMonitor.Size = new Size(153, 22);
            menuMonitor.Text = "Monitor";
            menuMonitor.Click += MonitorInstance;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(150, 6);
            // 
            // menuRename
            // 
            menuRename.Name = "menuRename";
            menuRename.Size = new Size(153, 22);
            menuRename.Text = "Rename";
            menuRename.Click += RenameInstance;
            // 
            // menuHelp
            // 
            menuHelp.Name = "menuHelp";
            menuHelp.Size = new Size(153, 22);
            menuHelp.Text = "Help";
            menuHelp.Click += Help;
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new Size(6, 6);
            // 
            // InstanceContextMenu
            // 
            Items.AddRange(new ToolStripItem[] { menuRename, menuEditIOMap, menuEditInitParams, toolStripSeparator2, menuRunLadder, menuMonitor, toolStripSeparator1, menuDelete, toolStripSeparator3, menuHelp });
            Size = new Size(154, 170);
            ResumeLayout(false);
        }
    }
}
