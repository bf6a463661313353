/*
 * Gives static access to the main window's environment: it opens tool and editor windows, shows
 * help, forwards user notifications and locks the UI during long work. The status and explorer
 * windows come from shared Instance objects and are docked into the main form's dock panel the
 * first time they are shown. The slave editor and options dialogs need an active project and
 * return quietly without one. LockEnvironment allows one owner at a time through lockRequestor.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace Studio
{
    public static class IDE
    {
        #region Static Properties

        public static string RegistryPath
        {
            get => "Software\\TelvoTix\\MelsaVio\\";
        }

        internal static KeyMessageFilter keyMessageFilter = new KeyMessageFilter();
        // Object that has requested the lock to the application UI. No other object can make UI changes (like opening a form)
        private static object lockRequestor = null;
        // Reference to the Main Form object of the appliation

        public static MainForm ApplicationForm { get; set; }

        #endregion
        #region Help Topic Index

        /// <summary>
        /// Topic page names inside the compiled help file, passed as the search argument to
        /// ShowHelp, for example by HelpContextMenu.
        /// </summary>
        public const string Help_Menu = "5_MenuBar.htm";
        public const string Help_Concepts = "3_II.BasicConcepts.htm";
        public const string Help_Explorer = "6_ProjectExplorerWindow.htm";
        public const string Help_LadderLibrary = "7_LadderLibraryWindow.htm";
        public const string Help_LadderEditor = "8_LadderEditor.htm";
        public const string Help_Toolbox = "10_ToolboxWindow.htm";
        public const string Help_ConveyorLayout = "14_ConveyorLayoutWindow.htm";
        public const string Help_SlaveEditor = "17_SlaveEditor.htm";
        public const string Help_Status = "20_DeviceStatusWindow.htm";
        public const string Help_NO = "42_NormallyOpenCommand.htm";
        public const string Help_NC = "43_NormallyClosedCommand.htm";
        public const string Help_Compare = "44_CompareCommand.htm";
        public const string Help_Output = "46_OutputCommand.htm";
        public const string Help_TC = "47_TimerCounterCommand.htm";
        public const string Help_Move = "48_MoveCommand.htm";
        public const string Help_Math = "49_MathCommand.htm";
        public const string Help_Reset = "50_ResetCommand.htm";
        public const string Help_Send = "51_SendMessageCommand.htm";

        #endregion

        #region Internal Methods

        // This method is called by MainForm to let the IDE know and initialize after creation
        public static void Initialize(MainForm applicationForm, ShowWindowAction OnShowWindow)
        {
            ApplicationForm = applicationForm;
        }

        public static LadderInstanceStatusView GetLadderStatusView(LadderInstance instance)
        {
            // A new status view is created on every call, unlike the shared Instance windows
            // below.
            return new LadderInstanceStatusView(instance);
        }

        #endregion
        #region Environment Members

        public static void ShowHelp(string search = "")
        {
            try
            {
                // HelpNavigator.Topic opens the page named by search; any exception is caught and
                // reported as ERROR_MISC instead of reaching the caller.
                Help.ShowHelp(MainForm.Instance, "MelsaVioUserguide.chm", HelpNavigator.Topic, search);
            }
            catch (Exception ex)
            {
                NotifyUser(NotifyType.ERROR_MISC, ex);
            }
        }

        #endregion
        #region Edit Environemnts Members

        public static MasterStatusView GetStatusView(bool displayInEnvironment = true)
        {
            MasterStatusView window = MasterStatusView.Instance;

            // Nothing is shown when displayInEnvironment is false or the window is already
            // visible; the instance is returned either way.
            if (displayInEnvironment && !window.Visible)
            {
                if (window.DockPanel == null && MainForm.Instance?.dockPanel != null)
                {
                    // The width is read before Show because docking can resize the window, and it
                    // is then applied as the right dock portion to keep that width.
                    int size = window.Width;
                    window.Show(MainForm.Instance.dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.DockRight);
                    MainForm.Instance.dockPanel.DockRightPortion = size;
                }
                else
                {
                    // A window already in a dock panel is shown in its existing place; without a
                    // main dock panel it opens as a separate window.
                    window.Show();
                }
            }

            return window;
        }

        public static ProjectExplorer GetProjectExplorer(bool displayInEnvironment = true)
        {
            ProjectExplorer window = ProjectExplorer.Instance;

            if (displayInEnvironment && !window.Visible)
            {
                // Same first-show docking as GetStatusView, but on the left side with the left
                // portion.
                if (window.DockPanel == null && MainForm.Instance?.dockPanel != null)
                {
                    int size = window.Width;
                    window.Show(MainForm.Instance.dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.DockLeft);
                    MainForm.Instance.dockPanel.DockLeftPortion = size;
                }
                else
                {
                    window.Show();
                }
            }

            return window;
        }

        public static InterlockLayoutEditor GetInterlockEditorWindow()
        {
            // Returns null when there is no active project or Get yields no editor for it.
            if (FileManager.ActiveProject != null)
            {
                InterlockLayoutEditor window = InterlockLayoutEditor.Get(FileManager.ActiveProject);


                if (window != null)
                {
                    if (window.DockPanel == null && MainForm.Instance?.dockPanel != null)
                    {
                        window.Show(MainForm.Instance.dockPanel, WeifenLuo.WinFormsUI.Docking.DockState.Document);
                    }
                    else
                    {
                        window.Show();
                    }

                    return window;
                }
            }
            return null;
        }

        public static void ShowEditorInitParams(LadderInstance instance)
        {
            if (instance == null)
            {
                return;
            }

            // The form is disposed when the using block ends, after the editor has saved.
            using (Form form = new Form() { Size = new System.Drawing.Size(600, 300) })
            {
                form.Text = "Parameters : " + instance.Name;

                // Add the editor
                InitParamEditor editor = new InitParamEditor() { Dock = DockStyle.Fill };
                editor.Initialize(instance.InitParams, new Ladder.AddressFilter(Ladder.Address.InstanceFiles.Keys, "Instance"));
                form.Controls.Add(editor);

                form.ShowDialog();
                // Save runs after the modal dialog closes, whichever way it was closed.
                editor.Save();
            }
        }

        public static void GetSlaveEditor(LadderInstance instance = null)
        {
            if (FileManager.ActiveProject == null)
            {
                return;
            }

            using (SlaveEditor form = new SlaveEditor(FileManager.ActiveProject, instance))
            {
                form.ShowDialog();
            }
        }

        public static void GetHelpWindow()
        {
            try
            {
                // Opens the help file at its default page, owned by ApplicationForm; failures are
                // reported as in ShowHelp.
                Help.ShowHelp(ApplicationForm, "SuperLogic_Pro_User_Guide.chm");
            }
            catch (Exception ex)
            {
                NotifyUser(NotifyType.ERROR_MISC, ex);
            }
        }

        public static void ConfigureOptions()
        {
            if (FileManager.ActiveProject == null)
            {
                return;
            }

            using (OptionsForm form = new OptionsForm(FileManager.ActiveProject))
            {
                form.ShowDialog();
            }
        }

        #endregion
        #region Notifications

        public static int NotifyUser(NotifyType note, Exception? ex = null)
        {
            return NotificationManager.NotifyUser(note, ex);
        }
        public static int NotifyUser(NotifyType note, string message)
        {
            // A plain message is wrapped in an Exception so both overloads reach the same
            // NotificationManager call.
            return NotificationManager.NotifyUser(note, new Exception(message));
        } 

        #endregion
        #region Public Methods

        public static void LockEnvironment(bool state, object callingObject)
        {
            // A missing or disposed main form makes the call do nothing, because a null form
            // yields true through the ?? operator.
            if (ApplicationForm?.IsDisposed??true)
            {
                return;
            }
            // While another object holds the lock, both lock and unlock requests are ignored; the
            // holder, or any caller when the lock is free, may proceed.
            if (lockRequestor != null && lockRequestor != callingObject)
            {
                return;
            }
            ApplicationForm.SafeInvoke(() =>
            {
                ApplicationForm.Cursor = state ? Cursors.WaitCursor : Cursors.Default;
                ApplicationForm.toolBar.Enabled = !state;
                ApplicationForm.mainMenu.Enabled = !state;
                foreach (WeifenLuo.WinFormsUI.Docking.IDockContent? window in ApplicationForm.dockPanel.Contents)
                {
                    // Skip OutputWindow and DebugWindow (docked windows)
                    if (window is Form form && !(window is OutputWindow) && !(window is DebugWindow))
                    {
                        // Output and debug windows stay enabled so their messages remain readable
                        // while the rest is locked.
                        form.Enabled = !state;
                    }
                }
            });
            // Locking records the caller as owner and unlocking frees it. Example: if A locks, B's
            // unlock is ignored, and A's unlock lets any object lock next.
            lockRequestor = state ? callingObject : null;
        }

        #endregion
    }

    #region Context Menu

    /// <summary>
    /// Context menu with a single Help entry that opens the topic given at construction.
    /// </summary>
    class HelpContextMenu : ContextMenuStrip
    {
        private ToolStripMenuItem menuHelp;
        private string topic;
        public HelpContextMenu(string topic)
        {
            this.topic = topic;
            InitializeComponent();
        }
        public void OpenHelp(object sender, EventArgs e)
        {
            IDE.ShowHelp(topic);
        }

        /// <summary>
        /// MemberNotNull tells nullable analysis that menuHelp is assigned here, so the constructor
        /// raises no warning for the non-nullable field.
        /// </summary>
        [MemberNotNull(nameof(menuHelp))]
        private void InitializeComponent()
        {
            this.menuHelp = new ToolStripMenuItem();
            this.SuspendLayout();
            // 
            // menuHelp
            // 
            this.menuHelp.Name = "menuHelp";
            this.menuHelp.Size = new System.Drawing.Size(99, 22);
            this.menuHelp.Text = "Help";
            this.menuHelp.Click += new System.EventHandler(this.OpenHelp);

            this.Items.AddRange(new ToolStripItem[] {
            this.menuHelp});
            this.Size = new System.Drawing.Size(100, 26);
            this.ResumeLayout(false);
        }
    }

    #endregion
}
