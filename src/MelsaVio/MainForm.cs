using MelsaVio.Device;
using MelsaVio.Ladder;
using MelsaVio.Studio.Windows;
using WeifenLuo.WinFormsUI.Docking;

namespace MelsaVio
{
    /// <summary>
    /// The main window: menu, toolbar and the dock panel that holds every tool and editor window.
    /// Project files are opened, created, imported and saved through FileManager.
    /// </summary>
    public class MainForm : Form
    {
        public static MainForm? Instance { get; private set; }

        public DockPanel dockPanel;
        public MenuStrip mainMenu;
        public ToolStrip toolBar;

        private ToolStripMenuItem helpMenu;
        private LadderViewMenu? ladderViewMenu;

        /// <summary>
        /// Project file given on the command line; opened once the window exists.
        /// </summary>
        private readonly string? startupProjectPath;

        public MainForm(string? projectPath)
        {
            Instance = this;
            startupProjectPath = projectPath;

            InitializeComponent();
            IDE.Initialize(this, ShowWindow);
            FileManager.OnProjectDisposeEnd += result => UpdateTitle();
            UpdateTitle();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            IDE.GetProjectExplorer();
            // Creating these windows also makes them the Debugger's output and build windows.
            OutputWindow.Instance.Show(dockPanel);
            DebugWindow.Instance.Show(dockPanel);
            // The output window drops lines while it has no handle, and an auto-hidden window gets
            // none until it is first slid out, so it is given one now.
            _ = OutputWindow.Instance.Handle;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Errors are shown over this window, so the file is opened once the window is up.
            if (!string.IsNullOrEmpty(startupProjectPath) && FileManager.OpenProject(startupProjectPath))
                ProjectLoaded();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!ConfirmCloseProject())
            {
                e.Cancel = true;
                return;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Shows a window in the dock panel, floating or where its ShowHint puts it.
        /// </summary>
        private void ShowWindow(DockContent content, bool floating)
        {
            if (floating)
                content.Show(dockPanel, DockState.Float);
            else
                content.Show(dockPanel);
        }

        /// <summary>
        /// Shows a tool window; an auto-hidden one is also slid out, which Show alone does not do
        /// under Mono.
        /// </summary>
        private void ShowToolWindow(DockContent content)
        {
            content.Show(dockPanel);
            if (DockHelper.IsDockStateAutoHide(content.DockState))
                dockPanel.ActiveAutoHideContent = content;
        }

        #region Project files
        /// <summary>
        /// Saves the project to its file, first asking for a file when saveAs is set or the
        /// project has none yet. The open editors write their edits into the project first.
        /// Returns false when there is no project, the user cancels or the save fails.
        /// </summary>
        public bool SaveProject(bool saveAs)
        {
            if (FileManager.ActiveProject == null)
                return false;

            foreach (var editor in dockPanel.Contents.OfType<EditorWindow>().ToArray())
            {
                if (editor.SaveRequired)
                    editor.Save();
            }

            var path = FileManager.ActiveProjectPath;
            if (saveAs || string.IsNullOrEmpty(path))
            {
                using var dialog = new SaveFileDialog
                {
                    Filter = FileManager.ProjectFilter,
                    DefaultExt = "vslgx",
                    AddExtension = true,
                    FileName = string.IsNullOrEmpty(path) ? "New Project" : Path.GetFileName(path),
                };
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return false;
                path = dialog.FileName;
            }

            var saved = FileManager.SaveProject(path!);
            // The explorer and the title show the file name.
            ProjectLoaded();
            return saved;
        }

        /// <summary>
        /// Asks to save unsaved changes before the project is closed. False means the user
        /// cancelled, or the save failed.
        /// </summary>
        private bool ConfirmCloseProject()
        {
            if (FileManager.ActiveProject == null)
                return true;
            if (!FileManager.SaveRequired && !dockPanel.Contents.OfType<EditorWindow>().Any(editor => editor.SaveRequired))
                return true;

            return (DialogResult)IDE.NotifyUser(NotifyType.REQUEST_SAVE_PROJECT) switch
            {
                DialogResult.Yes => SaveProject(false),
                DialogResult.No => true,
                _ => false,
            };
        }

        private void ProjectLoaded()
        {
            ProjectExplorer.Instance.LoadProject(FileManager.ActiveProject);
            IDE.GetProjectExplorer();
            UpdateTitle();
        }

        private void UpdateTitle()
        {
            var title = $"MelsaVio {Ladder.Program.Version}";
            if (FileManager.ActiveProject != null)
                title += " - " + (FileManager.ActiveProjectPath != null ? Path.GetFileName(FileManager.ActiveProjectPath) : "New Project");
            Text = title;
        }

        /// <summary>
        /// A new project on the platform's default project, or an empty one when the platform has
        /// none. The default project is copied through its XML form, so the platform's own copy is
        /// never edited.
        /// </summary>
        private static Project CreateProject(string platformName)
        {
            if (PlatformDefinition.Platforms.TryGetValue(platformName, out var definition) &&
                Platform.Create(definition, definition.SupportedVersion, out var platform))
            {
                if (PlatformDefinition.GetDefaultProject(platform, out var defaultProject) &&
                    FileManager.ObjToXML(new XMLProject(defaultProject), out _) is string xml &&
                    FileManager.XMLToObj<XMLProject>(xml, out _) is XMLProject copy &&
                    copy.ConvertFromXML(out var project))
                {
                    return project;
                }

                var emptyProject = Project.Create();
                emptyProject.ProjectSettings.Platform = platform;
                return emptyProject;
            }
            return Project.Create();
        }

        private void OnNewProject(object? sender, EventArgs e)
        {
            if (!ConfirmCloseProject())
                return;

            using var dialog = new CreateProjectForm();
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return;

            FileManager.NewProject(CreateProject(dialog.PlatformName), dialog.ProjectPath);
            ProjectLoaded();
        }

        private void OnOpenProject(object? sender, EventArgs e)
        {
            if (!ConfirmCloseProject())
                return;

            using var dialog = new OpenFileDialog { Filter = FileManager.ProjectFilter };
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return;

            if (FileManager.OpenProject(dialog.FileName))
                ProjectLoaded();
        }

        private void OnCloseProject(object? sender, EventArgs e)
        {
            // The explorer, the editors and the title follow through OnProjectDisposeEnd.
            if (ConfirmCloseProject())
                FileManager.CloseProject();
        }

        private void OnImportLegacyProject(object? sender, EventArgs e)
        {
            if (!ConfirmCloseProject())
                return;

            using var dialog = new OpenFileDialog { Filter = FileManager.LegacyProjectFilter };
            if (dialog.ShowDialog(this) != DialogResult.OK)
                return;

            if (FileManager.ImportLegacyProject(dialog.FileName))
                ProjectLoaded();
        }
        #endregion

        #region Windows and device commands
        private void OnShowDeviceList(object? sender, EventArgs e)
        {
            IDE.GetSlaveEditor();
            // The explorer lists the mapped devices.
            ProjectExplorer.Instance.LoadProject(FileManager.ActiveProject);
        }

        private void OnConnect(object? sender, EventArgs e)
        {
            using var dialog = new ConnectionDialog();
            dialog.ShowDialog(this);
        }

        private void OnNetworkDiagnostics(object? sender, EventArgs e)
        {
            if (!Session.Get(out var session))
            {
                IDE.NotifyUser(NotifyType.ERROR_CONNECTION_REQUIRED, "Connect to a device to run the network diagnostics.");
                return;
            }
            new Diagnostics(session.AdapterIP, session.DeviceIP).Show(this);
        }

        private void OnSlaveProgramming(object? sender, EventArgs e)
        {
            new SlaveProgrammingWindow().Show(this);
        }

        /// <summary>
        /// While a ladder editor is the active document, its menu (Compile) sits in the main menu.
        /// </summary>
        private void OnActiveDocumentChanged(object? sender, EventArgs e)
        {
            if (ladderViewMenu != null)
            {
                mainMenu.Items.Remove(ladderViewMenu);
                ladderViewMenu.Dispose();
                ladderViewMenu = null;
            }

            if (dockPanel.ActiveDocument is LadderView { LadderInstance: null } ladderView)
            {
                ladderViewMenu = new LadderViewMenu(ladderView) { Enabled = true };
                foreach (ToolStripItem item in ladderViewMenu.DropDownItems)
                    item.Enabled = true;
                mainMenu.Items.Insert(mainMenu.Items.IndexOf(helpMenu), ladderViewMenu);
            }
        }
        #endregion

        private static ToolStripMenuItem MenuItem(string text, EventHandler onClick, Keys shortcut = Keys.None)
        {
            var item = new ToolStripMenuItem(text, null, onClick);
            if (shortcut != Keys.None)
                item.ShortcutKeys = shortcut;
            return item;
        }

        private static ToolStripButton ToolButton(string text, string toolTip, EventHandler onClick)
        {
            return new ToolStripButton(text, null, onClick) { DisplayStyle = ToolStripItemDisplayStyle.Text, ToolTipText = toolTip };
        }

        private void InitializeComponent()
        {
            dockPanel = new DockPanel();
            mainMenu = new MenuStrip();
            toolBar = new ToolStrip();
            SuspendLayout();
            //
            // dockPanel
            //
            dockPanel.Dock = DockStyle.Fill;
            dockPanel.DocumentStyle = DocumentStyle.DockingWindow;
            dockPanel.Name = "dockPanel";
            // The theme must be set before any window is shown in the panel.
            dockPanel.Theme = new PlainTheme();
            dockPanel.ActiveDocumentChanged += OnActiveDocumentChanged;
            //
            // mainMenu
            //
            var fileMenu = new ToolStripMenuItem("&File");
            fileMenu.DropDownItems.AddRange(new ToolStripItem[]
            {
                MenuItem("&New Project...", OnNewProject, Keys.Control | Keys.N),
                MenuItem("&Open Project...", OnOpenProject, Keys.Control | Keys.O),
                MenuItem("&Save Project", (s, e) => SaveProject(false), Keys.Control | Keys.S),
                MenuItem("Save Project &As...", (s, e) => SaveProject(true)),
                MenuItem("&Close Project", OnCloseProject),
                new ToolStripSeparator(),
                MenuItem("&Import Legacy Project...", OnImportLegacyProject),
                new ToolStripSeparator(),
                MenuItem("E&xit", (s, e) => Close()),
            });

            var viewMenu = new ToolStripMenuItem("&View");
            viewMenu.DropDownItems.AddRange(new ToolStripItem[]
            {
                MenuItem("&Project Explorer", (s, e) => IDE.GetProjectExplorer()),
                MenuItem("&Conveyor Layout", (s, e) => IDE.GetInterlockEditorWindow()),
                MenuItem("&Device List...", OnShowDeviceList),
                new ToolStripSeparator(),
                MenuItem("&Toolbox", (s, e) => Toolbox.Instance.Show(dockPanel, DockState.DockRight)),
                MenuItem("&Output", (s, e) => ShowToolWindow(OutputWindow.Instance)),
                MenuItem("De&bug", (s, e) => ShowToolWindow(DebugWindow.Instance)),
                MenuItem("Device &Status", (s, e) => IDE.GetStatusView()),
            });

            var deviceMenu = new ToolStripMenuItem("&Device");
            deviceMenu.DropDownItems.AddRange(new ToolStripItem[]
            {
                MenuItem("&Connect...", OnConnect),
                new ToolStripSeparator(),
                MenuItem("&Network Diagnostics...", OnNetworkDiagnostics),
                MenuItem("&Slave Firmware Programming...", OnSlaveProgramming),
            });

            helpMenu = new ToolStripMenuItem("&Help");
            helpMenu.DropDownItems.AddRange(new ToolStripItem[]
            {
                MenuItem("&Help", (s, e) => IDE.ShowHelp(IDE.Help_Menu), Keys.F1),
                MenuItem("&User Guide", (s, e) => IDE.GetHelpWindow()),
            });

            mainMenu.Items.AddRange(new ToolStripItem[] { fileMenu, viewMenu, deviceMenu, helpMenu });
            mainMenu.Name = "mainMenu";
            //
            // toolBar
            //
            toolBar.Items.AddRange(new ToolStripItem[]
            {
                ToolButton("New", "New Project", OnNewProject),
                ToolButton("Open", "Open Project", OnOpenProject),
                ToolButton("Save", "Save Project", (s, e) => SaveProject(false)),
                new ToolStripSeparator(),
                ToolButton("Explorer", "Project Explorer", (s, e) => IDE.GetProjectExplorer()),
                ToolButton("Layout", "Conveyor Layout", (s, e) => IDE.GetInterlockEditorWindow()),
                ToolButton("Devices", "Device List", OnShowDeviceList),
                ToolButton("Status", "Device Status", (s, e) => IDE.GetStatusView()),
                new ToolStripSeparator(),
                ToolButton("Connect", "Connect to a Device", OnConnect),
                new ToolStripSeparator(),
                ToolButton("Help", "Help", (s, e) => IDE.ShowHelp(IDE.Help_Menu)),
            });
            toolBar.Name = "toolBar";
            //
            // MainForm
            //
            ClientSize = new Size(1200, 800);
            // The dock panel comes first: it fills what the menu and toolbar leave, and it is the
            // control the tool windows hand the focus back to (Controls[0]).
            Controls.Add(dockPanel);
            Controls.Add(toolBar);
            Controls.Add(mainMenu);
            MainMenuStrip = mainMenu;
            Name = "MainForm";
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
