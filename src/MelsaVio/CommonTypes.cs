/*
 * Shared enums, delegates and one small struct used across the editor: menu targets, edit modes,
 * search options, debugger output, notification kinds, and callbacks for register changes and
 * docked windows. None of these types holds logic. Their meaning comes from the code that switches
 * on them or invokes them.
 */
using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace MelsaVio
{
    public enum ContextMenuType
    {
        /// <summary>
        /// None is -1, outside the values of the real targets (0 to 2, and 255).
        /// </summary>
        None = -1,
        Contact = 0,
        Branch = 1,
        Rung = 2,
        PLC_Control = 255,
    }

    public enum EditMode
    {
        Loading = 0,
        Default = 1,
        ContactChange = 2,
        BranchInsert = 3,
        Monitoring = 4,
        ReadOnly = 5,
    }

    /// <summary>
    /// Each option is its own bit, so the options combine with OR. For example, MatchWholeWord |
    /// CommentSearch = 1 | 2 = 3 asks for both.
    /// </summary>
    public enum FindOptions
    {
        None = 0,
        MatchWholeWord = 1 << 0,
        CommentSearch = 1 << 1,
    }

    public enum HeaderType
    {
        None = 0,
        Index = 1,
        Text = 2,
    }

    public interface IDebuggerDisplay
    {
        void Write(DebugMessage debugMessage);
        void WriteLine(DebugMessage debugMessage);
        void WriteError(DebugLocator locator);
        void Clear();
    }

    public enum TelvoTixRegistryFolder
    {
        Recent = 0,
        Activation = 1,
        RemoteIP = 2,
    }

    public enum MessageType
    {
        DEFAULT,
        ERROR,
        WARNING,
        INFO
    }

    /// <summary>
    /// Shows a notification of the given kind over hostControl and returns a DialogResult. The
    /// nullable ex allows calls that carry no exception.
    /// </summary>
    internal delegate DialogResult Notification(Control hostControl, NotifyType notify, Exception? ex);

    /// <summary>
    /// Every value is explicit and grouped by prefix: miscellaneous 0 to 2, specific errors 3 to
    /// 17, compile results 18 and 19, trial warning 20, then requests 21 to 25.
    /// </summary>
    public enum NotifyType
    {
        INFO_MISC = 0,
        WARNING_MISC = 1,
        ERROR_MISC = 2,

        ERROR_FILE_OPEN = 3,
        ERROR_PROJECT_LOAD = 4,
        ERROR_PROJECT_SAVE = 5,
        ERROR_CONNECTION_FAILED = 6,
        ERROR_CONNECTION_REQUIRED = 7,
        ERROR_FEATURE_ACTIVATION = 8,
        ERROR_MISMATCH_PROJECT = 9,
        ERROR_MISMATCH_LADDER = 10,
        ERROR_LADDER_LOAD = 11,
        ERROR_LADDER_RUN = 12,
        ERROR_LADDER_STOP = 13,
        ERROR_UNSUPPORTED_ON_PLATFORM = 14,
        ERROR_MONITOR_FAILED = 15,
        ERROR_NO_RUNTIME_SELECTED = 16,
        ERROR_EXCEPTION = 17, // Generic exception catch

        COMPILE_FAILED = 18,
        COMPILE_SUCCESS = 19,

        WARNING_TRIAL_VERSION = 20,

        REQUEST_MISC = 21,
        REQUEST_SAVE_PROJECT = 22,
        REQUEST_SAVE_FILE = 23,
        REQUEST_DOWNLOAD_PROJECT = 24,
        REQUEST_FILE_OVERWRITE = 25,
    }

    public delegate void RegisterValueChanged(object? sender, RegisterValueEventArgs args);

    /// <summary>
    /// Both fields are public and mutable, and value may be null.
    /// </summary>
    public struct RegisterValueEventArgs
    {
        public int index;
        public string? value;
    }

    public delegate void ShowWindowAction(DockContent content, bool floating);
}
