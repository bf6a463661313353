/*
 * Keeps a tree view in step with the loaded project by rebuilding it from the project's libraries
 * rather than patching single nodes. LoadProject moves the library event handlers from the old
 * project to the new one and rebuilds at once; later ladder and section events go through
 * QueueRebuild, which folds them into one posted rebuild. Rebuild disposes the previous nodes and
 * the menus it made, then builds a root with Ladders, Sections and Devices folders. The tree's
 * mouse, key and label-edit events are handed on to the ExplorerNode under them, and ladder
 * renames are checked before the ladder's name changes.
 */
using MelsaVio.Device;
using MelsaVio.Ladder;
using MelsaVio.Properties;
using WeifenLuo.WinFormsUI.Docking;

namespace MelsaVio
{
    /// <summary>
    /// Tree of the active project: its ladder programs, its sections (ladder instances) and its
    /// mapped devices. Ladder nodes carry the LadderContextMenu and open the ladder editor on
    /// double-click; they can also be dragged onto the conveyor layout. Section nodes carry the
    /// InstanceContextMenu.
    /// </summary>
    public class ProjectExplorer : ToolWindow
    {
        /// <summary>
        /// Created on first use; the constructor also stores itself here, so Instance returns the
        /// most recently constructed explorer.
        /// </summary>
        private static ProjectExplorer? instance;
        public static ProjectExplorer Instance => instance ??= new();

        private TreeView treeView;
        private ImageList imageList;

        private Project? project;
        private LadderContextMenu? ladderContextMenu;
        /// <summary>
        /// Menus owned by the current tree and disposed on every rebuild; the shared ladder menu is
        /// not kept here.
        /// </summary>
        private readonly List<ContextMenuStrip> nodeMenus = [];
        /// <summary>
        /// True while a posted rebuild has not yet run, so several changes in one pass post only
        /// one.
        /// </summary>
        private bool rebuildQueued;

        /// <summary>
        /// The node the node menus act on. A right-click selects the node under the pointer first.
        /// </summary>
        public TreeNode? SelectedNode => treeView.SelectedNode;

        public ProjectExplorer()
        {
            InitializeComponent();
            instance = this;
            // After a project is disposed the tree is emptied and the old project's handlers are
            // removed.
            FileManager.OnProjectDisposeEnd += OnProjectDisposeEnd;
        }

        /// <summary>
        /// Shows the project (null empties the tree) and follows its ladder and section changes.
        /// </summary>
        public void LoadProject(Project? project)
        {
            // Old handlers are removed first so events from a project no longer shown do not
            // rebuild this tree.
            if (this.project != null)
            {
                this.project.LadderLibrary.PropertyChanged -= OnLaddersChanged;
                this.project.LadderLibrary.NameUpdated -= OnLadderRenamed;
                this.project.InstanceLibrary.InstancesUpdated -= OnInstancesUpdated;
            }

            this.project = project;
            // The ladder menu is built for one project, so it is replaced on every load.
            ladderContextMenu?.Dispose();
            ladderContextMenu = null;

            if (project != null)
            {
                project.LadderLibrary.PropertyChanged += OnLaddersChanged;
                project.LadderLibrary.NameUpdated += OnLadderRenamed;
                project.InstanceLibrary.InstancesUpdated += OnInstancesUpdated;
                ladderContextMenu = new LadderContextMenu(project);
            }

            // Unlike library events, a load rebuilds at once rather than through the queue.
            Rebuild();
        }

        private void OnProjectDisposeEnd(bool result)
        {
            LoadProject(null);
        }

        private void OnLaddersChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Changes to other library properties leave the tree as it is.
            if (e.PropertyName == nameof(LadderLibrary.Ladders))
                LaddersUpdated();
        }

        private void OnLadderRenamed(string oldName, string newName) => LaddersUpdated();

        /// <summary>
        /// The views of a ladder that is gone, or that are kept under its old name, are closed.
        /// </summary>
        private void LaddersUpdated()
        {
            // Reached only through handlers that are attached while a project is loaded.
            LadderView.ProjectLaddersUpdated(project!.LadderLibrary.Ladders);
            QueueRebuild();
        }

        private void OnInstancesUpdated(IEnumerable<LadderInstance> instances) => QueueRebuild();

        /// <summary>
        /// Changes often arrive in the middle of a tree event (a rename from a label edit, a delete
        /// from a node menu), so the tree is rebuilt once those have returned.
        /// </summary>
        private void QueueRebuild()
        {
            // BeginInvoke needs a window handle, so before the handle exists the tree is rebuilt
            // at once.
            if (!IsHandleCreated)
            {
                Rebuild();
                return;
            }
            if (rebuildQueued)
                return;
            rebuildQueued = true;
            BeginInvoke(new Action(() =>
            {
                // Cleared before rebuilding so a change raised during the rebuild can post another
                // one.
                rebuildQueued = false;
                Rebuild();
            }));
        }

        private void Rebuild()
        {
            treeView.BeginUpdate();
            // Only top-level nodes are disposed here before the collection is cleared.
            foreach (var node in treeView.Nodes.OfType<ExplorerNode>())
                node.Dispose();
            treeView.Nodes.Clear();
            foreach (var menu in nodeMenus)
                menu.Dispose();
            nodeMenus.Clear();

            // The lambdas below capture this local, so each node keeps the project it was built
            // for.
            var project = this.project;
            if (project != null)
            {
                // A project with no saved path is shown as "New Project".
                var projectName = FileManager.ActiveProjectPath != null ? Path.GetFileNameWithoutExtension(FileManager.ActiveProjectPath) : "New Project";
                var root = new ExplorerNode("project", Resources.blank, treeView) { Text = projectName, Name = projectName, ContextMenuStrip = NodeMenu(new HelpContextMenu(IDE.Help_Explorer)) };

                var laddersNode = new ExplorerNode("folder", Resources.blank, root) { Text = "Ladders", Name = "Ladders", ContextMenuStrip = NodeMenu(new HelpContextMenu(IDE.Help_Explorer)) };
                foreach (var program in project.LadderLibrary.Ladders)
                {
                    // Ladder nodes share ladderContextMenu rather than using NodeMenu, because
                    // that menu is disposed in LoadProject and not per rebuild.
                    var node = new ExplorerNode("ladder", Resources.Ladder, laddersNode)
                    {
                        Text = program.Name,
                        Name = program.Name,
                        Tag = program,
                        // The main ladder keeps its name.
                        EnableRename = !program.Main,
                        ContextMenuStrip = ladderContextMenu,
                    };
                    node.OnDoubleClick += (sender, e) => LadderView.GetLadderEditor(project, program, true);
                    node.OnLabelChanged += OnLadderLabelChanged;
                }

                var sectionsNode = new ExplorerNode("folder", Resources.blank, root) { Text = "Sections", Name = "Sections", ContextMenuStrip = NodeMenu(new HelpContextMenu(IDE.Help_Explorer)) };
                foreach (var section in project.InstanceLibrary.AllInstances)
                {
                    // Each section gets its own InstanceContextMenu, registered through NodeMenu
                    // so the next rebuild disposes it.
                    new ExplorerNode("section", Resources.conveyor, sectionsNode)
                    {
                        Text = section.Name,
                        Name = section.Name,
                        Tag = section,
                        ContextMenuStrip = NodeMenu(new InstanceContextMenu(project, section, false)),
                    };
                }

                var devicesNode = new ExplorerNode("folder", Resources.blank, root) { Text = "Devices", Name = "Devices", ContextMenuStrip = NodeMenu(new HelpContextMenu(IDE.Help_Explorer)) };
                // Only mapped configurations are listed; ECAT devices get the ECAT icon and every
                // other protocol the 3g icon.
                foreach (var config in project.SlaveLibrary.AllExplicitConfigs.Where(config => config.Mapped))
                {
                    var node = config.Protocol == SlaveProtocol.ECAT
                        ? new ExplorerNode("ecat", Resources.ECAT, devicesNode)
                        : new ExplorerNode("3g", Resources.Icon3g, devicesNode);
                    node.Text = config.DisplayName;
                    node.Tag = config;
                    // The device list is edited in the slave editor; the tree follows its result.
                    node.OnDoubleClick += (sender, e) =>
                    {
                        // The rebuild is queued after the editor call returns, so the tree reads
                        // the device list as it stands then.
                        IDE.GetSlaveEditor();
                        QueueRebuild();
                    };
                }

                // All folders are expanded after every rebuild, so earlier expand or collapse
                // state is not kept.
                root.Expand();
                laddersNode.Expand();
                sectionsNode.Expand();
                devicesNode.Expand();
            }
            // Runs for a null project too, keeping BeginUpdate and EndUpdate paired.
            treeView.EndUpdate();
        }

        /// <summary>
        /// Keeps a menu made for one node, so it is disposed with the tree.
        /// </summary>
        private ContextMenuStrip NodeMenu(ContextMenuStrip menu)
        {
            nodeMenus.Add(menu);
            return menu;
        }

        /// <summary>
        /// Renames the ladder behind an edited node, if the new name is valid and free.
        /// </summary>
        private void OnLadderLabelChanged(object sender, NodeLabelEditEventArgs e)
        {
            // An edit with no project or on a node not tied to a ladder is rejected and the old
            // label stays.
            if (project == null || (sender as ExplorerNode)?.Tag is not LadderProgram program)
            {
                e.CancelEdit = true;
                return;
            }

            // A non-empty result is the message shown to the user.
            var error = Compiler.Instance.CheckValidName(e.Label);
            if (!string.IsNullOrEmpty(error))
            {
                IDE.NotifyUser(NotifyType.ERROR_MISC, error);
                e.CancelEdit = true;
                return;
            }
            // Names clash regardless of case, e.g. "conveyor" against "Conveyor"; the ladder
            // itself is skipped so it may change only the case of its own name.
            if (project.LadderLibrary.Ladders.Any(ladder => ladder != program && string.Equals(ladder.Name, e.Label, StringComparison.OrdinalIgnoreCase)))
            {
                IDE.NotifyUser(NotifyType.ERROR_MISC, $"A ladder named \"{e.Label}\" already exists within the project.");
                e.CancelEdit = true;
                return;
            }

            // The edit is left uncancelled so the node keeps the typed label; the project is
            // marked as needing a save.
            program.Name = e.Label;
            FileManager.SaveRequired = true;
        }

        private void treeView_MouseDown(object? sender, MouseEventArgs e)
        {
            // Selected before the node's menu opens, which reads the selection.
            if (e.Button == MouseButtons.Right && treeView.GetNodeAt(e.Location) is TreeNode node)
                treeView.SelectedNode = node;
        }

        private void treeView_NodeMouseClick(object? sender, TreeNodeMouseClickEventArgs e)
        {
            (e.Node as ExplorerNode)?.Click(e);
        }

        private void treeView_NodeMouseDoubleClick(object? sender, TreeNodeMouseClickEventArgs e)
        {
            (e.Node as ExplorerNode)?.DoubleClick(e);
        }

        private void treeView_BeforeLabelEdit(object? sender, NodeLabelEditEventArgs e)
        {
            // Blocks edits on nodes that are not ExplorerNodes or do not allow rename, such as the
            // main ladder.
            if (e.Node is not ExplorerNode { EnableRename: true })
                e.CancelEdit = true;
        }

        private void treeView_AfterLabelEdit(object? sender, NodeLabelEditEventArgs e)
        {
            (e.Node as ExplorerNode)?.LabelChange(e);
        }

        private void treeView_ItemDrag(object? sender, ItemDragEventArgs e)
        {
            // Ladder nodes are dropped on the conveyor layout to create a section.
            if (e.Item is ExplorerNode { Tag: LadderProgram } node)
                treeView.DoDragDrop(node, DragDropEffects.Copy);
        }

        private void treeView_KeyDown(object? sender, KeyEventArgs e)
        {
            // F2 starts an edit under the same rule as BeforeLabelEdit.
            if (e.KeyCode == Keys.F2 && treeView.SelectedNode is ExplorerNode { EnableRename: true } node)
                node.BeginEdit();
        }

        /// <summary>
        /// LabelEdit is switched on for the whole tree, while BeforeLabelEdit and F2 limit it to
        /// nodes that allow rename.
        /// </summary>
        private void InitializeComponent()
        {
            treeView = new TreeView();
            imageList = new ImageList();
            SuspendLayout();
            //
            // imageList
            //
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            imageList.ImageSize = new Size(16, 16);
            //
            // treeView
            //
            treeView.Dock = DockStyle.Fill;
            treeView.HideSelection = false;
            treeView.ImageList = imageList;
            treeView.LabelEdit = true;
            treeView.Name = "treeView";
            treeView.MouseDown += treeView_MouseDown;
            treeView.NodeMouseClick += treeView_NodeMouseClick;
            treeView.NodeMouseDoubleClick += treeView_NodeMouseDoubleClick;
            treeView.BeforeLabelEdit += treeView_BeforeLabelEdit;
            treeView.AfterLabelEdit += treeView_AfterLabelEdit;
            treeView.ItemDrag += treeView_ItemDrag;
            treeView.KeyDown += treeView_KeyDown;
            //
            // ProjectExplorer
            //
            ClientSize = new Size(250, 500);
            Controls.Add(treeView);
            DockAreas = DockAreas.Float | DockAreas.DockLeft | DockAreas.DockRight;
            HideOnClose = true;
            Name = "ProjectExplorer";
            ShowHint = DockState.DockLeft;
            TabText = "Project Explorer";
            Text = "Project Explorer";
            ResumeLayout(false);
        }
    }
}
