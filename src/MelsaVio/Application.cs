/*
 * Gathers the IDE's shared plumbing. It defines a debug message value, and a locator that pairs a
 * message with an optional program location. A static Debugger sends output lines and build errors
 * to registered display windows, or to the console when none is set. A one-item context menu opens
 * a help topic, and the static IDE class shows docked tool windows, modal dialogs and help,
 * forwards user notifications, and locks the main form's controls. Debugger.outputWindow and
 * Debugger.buildWindow are shared static state, and IDE.Initialize must set ApplicationForm before
 * LockEnvironment has any effect.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using WeifenLuo.WinFormsUI.Docking;
using MelsaVio.Ladder;
using MelsaVio.Device;

namespace MelsaVio
{
	/// <summary>
	/// Immutable pairing of a message type with its text; both properties are required, so an
	/// object initializer must set both.
	/// </summary>
	public readonly struct DebugMessage
    {
        public required MessageType Type { get; init; }
        public required string MessageString { get; init; }

        /// <summary>
        /// Lets callers pass a tuple of a message type and a string wherever a DebugMessage is
        /// expected, with Item1 becoming Type and Item2 the text.
        /// </summary>
        public static implicit operator DebugMessage((MessageType, string) pair)
        {
            return new DebugMessage() { Type = pair.Item1, MessageString = pair.Item2 };
        }
        public override string ToString()
        {
            return MessageString;
        }
    }
    public class DebugLocator
    {
        /// <summary>
        /// SetsRequiredMembers tells the compiler this constructor fills the required Message, so
        /// new DebugLocator(msg) compiles without an object initializer.
        /// </summary>
        [SetsRequiredMembers]
        public DebugLocator(DebugMessage message, DebugLocation? location = null) 
        { 
            Message = message;
            Location = location;
        }

        public required DebugMessage Message { get; init; }
        public DebugLocation? Location { get; init; }
        /// <summary>
        /// Each pass-through yields null when no location was supplied, while ProgramLocation falls
        /// back to an empty string instead.
        /// </summary>
        public LadderProgram? Ladder => Location?.ladderProgram;
        public Rung? Rung => Location?.rungData;
        public Contact? Contact => Location?.contactData;
        public string Description => Message.MessageString;
        public string ProgramLocation => Location?.ToString() ?? "";

        public override string ToString()
        {
            return Description;
        }
    }
    public abstract class Debugger
    {
        public static IDebuggerDisplay? outputWindow = null;
        public static IDebuggerDisplay? buildWindow = null;

        /// <summary>
        /// The console fallback adds a local timestamp and prints only the text, while a registered
        /// window receives the whole message including its type.
        /// </summary>
        public static void WriteOutputLine(DebugMessage debugMessage)
        {
            if (outputWindow == null)
            {
                Console.WriteLine($"{DateTime.Now.ToString()} : {debugMessage.MessageString}");
                return;
            }
            outputWindow.WriteLine(debugMessage);
        }
        /// <summary>
        /// The build window gets the full locator so it can use the program location; the console
        /// fallback prints only the description.
        /// </summary>
        public static void WriteBuildError(DebugLocator message)
        {
            if (buildWindow == null)
            {
                Console.WriteLine(message.ToString());
                return;
            }
            buildWindow.WriteError(message);
        }
        /// <summary>
        /// With no output window this clears the whole console, not just debugger lines.
        /// </summary>
        public static void ClearOutput()
        {
            if (outputWindow == null)
            {
                Console.Clear();
                return;
            }
            outputWindow.Clear();
        }
        /// <summary>
        /// Unlike ClearOutput, nothing happens when no build window is registered.
        /// </summary>
        public static void ClearBuild()
        {
            buildWindow?.Clear();
        }

        public enum Image
        {
            ERROR,
            WARNING,
            INFO
        }
    }
    /// <summary>
    /// Context menu with a single Help item whose click opens the topic given at construction
    /// through IDE.ShowHelp.
    /// </summary>
    internal class HelpContextMenu : ContextMenuStrip {
        ToolStripMenuItem menuHelp;

        string topic;

        public HelpContextMenu(string topic) {
            this.topic = topic;
            InitializeComponent();
        }
        public void OpenHelp(object sender, EventArgs e) {
            IDE.ShowHelp(topic);
        }
        /// <summary>
        /// MemberNotNull lets the constructor rely on this call to assign menuHelp without a
        /// nullable warning.
        /// </summary>
        [MemberNotNull(nameof(menuHelp))]
        private void InitializeComponent() {
            menuHelp = new ToolStripMenuItem();
            SuspendLayout();
            // 
            // menuHelp
            // 
            menuHelp.Name = "menuHelp";
            menuHelp.Size = new Size(99, 22);
            menuHelp.Text = "Help";
            menuHelp.Click += OpenHelp;
            // 
            // HelpContextMenu
            // 
            Items.AddRange(new ToolStripItem[] { menuHelp });
            Size = new Size(100, 26);
            ResumeLayout(false);
        }

    }

    public static class IDE
    {
        public static string RegistryPath { get { return @"Software\TelvoTix\MelsaVio\"; } }

        // Help Page Topics
        public const string Help_Concepts = "3_II.BasicConcepts.htm";
        public const string Help_Menu = "5_MenuBar.htm";
        public const string Help_Explorer = "6_ProjectExplorerWindow.htm";
        public const string Help_LadderLibrary = "7_LadderLibraryWindow.htm";
        public const string Help_LadderEditor = "8_LadderEditor.htm";
        public const string Help_Toolbox = "10_ToolboxWindow.htm";
        public const string Help_ConveyorLayout = "13_ConveyorLayoutWindow.htm";
        public const string Help_SlaveEditor = "16_DeviceEditor.htm";
        public const string Help_Status = "19_DeviceStatusWindow.htm";
        public const string Help_NO = "40_NormallyOpenCommand.htm";
        public const string Help_NC = "41_NormallyClosedCommand.htm";
        public const string Help_Compare = "42_CompareCommand.htm";
        public const string Help_Output = "44_OutputCommand.htm";
        public const string Help_TC = "45_TimerCounterCommand.htm";
        public const string Help_Move = "46_MoveCommand.htm";
        public const string Help_MoveRange = "47_MoveRangeCommand.htm";
        public const string Help_Math = "48_MathCommand.htm";
        public const string Help_Reset = "49_ResetCommand.htm";
        public const string Help_Send = "50_SendMessageCommand.htm";

        internal static KeyMessageFilter keyMessageFilter = new KeyMessageFilter();
        /// <summary>
        /// The object currently holding the environment lock, or null when the environment is
        /// unlocked.
        /// </summary>
        static object? lockRequestor = null;


        /// <summary>
        /// Only the form is stored here; LockEnvironment returns early while it is still null.
        /// </summary>
        public static void Initialize(MainForm applicationForm, ShowWindowAction OnShowWindow)
        {
            ApplicationForm = applicationForm;
        }
        public static LadderInstanceStatusView GetLadderStatusView(LadderInstance instance, LadderProgram program)
        {
            return new LadderInstanceStatusView(instance, program);
        }
        /// <summary>
        /// Opens the help file at its keyword index, looking up the given keyword, usually one of
        /// the Help_ constants above. A failure is reported to the user through NotifyUser rather
        /// than thrown.
        /// </summary>
        public static void ShowHelp(string search = "")
        {
            try
            {
                Help.ShowHelp(MainForm.Instance, "MelsaVioUserguide.chm", HelpNavigator.KeywordIndex, search);
            }
            catch (Exception e)
            {
                NotifyUser(NotifyType.ERROR_MISC, e);
            }
        }
        /// <summary>
        /// Returns the singleton status window. When displayInEnvironment is true and the window is
        /// hidden, a window not yet in a dock panel is docked on the right of the main dock panel.
        /// A window already in a panel, or one shown when no main panel exists, gets a plain Show.
        /// With false it is returned untouched.
        /// </summary>
        public static MasterStatusView GetStatusView(bool displayInEnvironment = true)
        {
            MasterStatusView retval = MasterStatusView.Instance;
            if (displayInEnvironment)
            {
                if (!retval.Visible)
                {
                    if (retval.DockPanel == null)
                        if (MainForm.Instance?.dockPanel != null)
                        {
                            // The width is read before Show, because docking can resize the window
                            // to fit the panel.
                            int width = retval.Width; 
                            retval.Show(MainForm.Instance.dockPanel, DockState.DockRight);
                            // Restores the window's own width as the right dock's size; for
                            // example, a 300-pixel window gives a 300-pixel-wide right dock.
                            MainForm.Instance.dockPanel.DockRightPortion = width;
                            return retval;
                        }
                    // If it hasn't been initialized, call show from the form.
                    retval.Show();
                }
            }

            return retval;
        }
        /// <summary>
        /// Same flow as GetStatusView, but the explorer docks on the left and sets the left
        /// portion.
        /// </summary>
        public static ProjectExplorer GetProjectExplorer(bool displayInEnvironment = true)
        {
            ProjectExplorer retval = ProjectExplorer.Instance;
            if (displayInEnvironment)
            {
                if (!retval.Visible)
                {
                    if (retval.DockPanel == null)
                        if (MainForm.Instance?.dockPanel != null)
                        {
                            int width = retval.Width;
                            retval.Show(MainForm.Instance.dockPanel, DockState.DockLeft);
                            MainForm.Instance.dockPanel.DockLeftPortion = width;
                            return retval;
                        }
                    // If it hasn't been initialized, call show from the form.
                    retval.Show();
                }
            }

            return retval;
        }

        /// <summary>
        /// Returns null when no project is active. Otherwise it fetches the layout editor for that
        /// project and shows it as a document tab the first time. There is no visibility check, so
        /// Show is called on every request.
        /// </summary>
        public static ConveyorLayoutEditor? GetInterlockEditorWindow()
        {
            ConveyorLayoutEditor? retval = FileManager.ActiveProject == null ? null : ConveyorLayoutEditor.Get(FileManager.ActiveProject);
            if (retval != null)
            {
                if (retval.DockPanel == null)
                    if (MainForm.Instance?.dockPanel != null)
                    {
                        retval.Show(MainForm.Instance.dockPanel, DockState.Document);
                        return retval;
                    }
                // If it hasn't been initialized, call show from the form.
                retval.Show();
            }

            return retval;
        }

        /// <summary>
        /// Builds a 600 by 300 modal form hosting an InitParamEditor loaded with the instance's
        /// InitParams. Save runs once the dialog closes; the dialog result is not consulted.
        /// </summary>
        public static void ShowEditorInitParams(LadderInstance? instance)
        {
            if (instance == null)
                return;
            Form dialog = new Form() { Size = new Size(600, 300) };
            dialog.Text = $"Parameters : {instance.Name}";

            // dlg and dialog are the same form, so the using block disposes it and its hosted
            // editor after Save.
            using (Form dlg = dialog)
            {
                InitParamEditor initParamEditor = new InitParamEditor() { Dock = DockStyle.Fill };
                initParamEditor.Initialize(instance.InitParams, new AddressFilter(LadderSymbol.InstanceFiles, "Instance"));
                dialog.Controls.Add(initParamEditor);

                dlg.ShowDialog();
                initParamEditor.Save();
            }
        }
        /// <summary>
        /// Does nothing without an active project; otherwise it opens the slave editor modally,
        /// passing the optional instance.
        /// </summary>
        public static void GetSlaveEditor(LadderInstance? instance = null)
        {
            if (FileManager.ActiveProject == null)
                return;
            using (SlaveEditor dlg = new SlaveEditor(FileManager.ActiveProject, instance))
            {
                dlg.ShowDialog();
            }
        }
        /// <summary>
        /// Browsing needs the connected device's EtherCAT specs; without them the user is notified
        /// and no scanner opens.
        /// </summary>
        public static void GetNetworkBrowser(Session session)
        {
            ECATSlaveProtocolSpecs? scanSpecs = session.Device.PlatformConfig.ECAT;
            if (scanSpecs == null)
            {
                IDE.NotifyUser(NotifyType.ERROR_MISC, "Connected Device does not support EtherCAT. Cannot browse network.");
                return;
            }

            NetworkScanner scannerBrowser = new NetworkScanner() { ECATSpecs = scanSpecs };
            using (NetworkScanner dlg = scannerBrowser)
            {
                dlg.ShowDialog();
            }
        }
        public static void GetHelpWindow()
        {
            try
            {
                Help.ShowHelp(ApplicationForm, "SuperLogic_Pro_User_Guide.chm");
            }
            catch (Exception e)
            {
                NotifyUser(NotifyType.ERROR_MISC, e);
            }
        }
        public static MainForm ApplicationForm{ get; set; } = null;
        /// <summary>
        /// Both overloads forward to NotificationManager and return its result, and the string
        /// overload wraps the text in an Exception.
        /// </summary>
        public static int NotifyUser(NotifyType note, Exception? ex = null)
        {
            return NotificationManager.NotifyUser(note, ex);
        }
        public static int NotifyUser(NotifyType note, string message)
        {
            return NotificationManager.NotifyUser(note, new Exception(message));
        }
        /// <summary>
        /// Passing true sets a wait cursor and disables the toolbar, main menu and dock panel;
        /// passing false restores them. While locked, only the locking object is obeyed, and calls
        /// from other objects return silently. For example, if A locks, B's unlock is ignored and
        /// only A's unlock restores the form.
        /// </summary>
        public static void LockEnvironment(bool state, object callingObject)
        {
            if (ApplicationForm?.IsDisposed ?? true)
                return;

            if (lockRequestor != null && lockRequestor != callingObject)
                return;

            
            ApplicationForm.SafeInvoke(() =>
            {
                ApplicationForm.Cursor = state ? Cursors.WaitCursor : Cursors.Default;
                ApplicationForm.toolBar.Enabled = !state;
                ApplicationForm.mainMenu.Enabled = !state;
                ApplicationForm.dockPanel.Enabled = !state;
            });
            // The owner is recorded only after the controls change, and unlocking clears it so any
            // caller may lock next.
            lockRequestor = state ? callingObject : null;
        }
    }
}
