/*
 * Declares callback signatures and argument types used between studio windows. These cover user
 * notifications, register value change events and window display requests.
 */
using System;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace MelsaVio.Studio
{
    /// <summary>
    /// Returns a DialogResult to whoever raises the notification, along with the host control, the
    /// notification kind and an exception.
    /// </summary>
    internal delegate DialogResult Notification(Control hostControl, NotifyType notify, Exception ex);

    public enum NotifyType
    {
        INFO_MISC,
        WARNING_MISC,
        ERROR_MISC,
        ERROR_FILE_OPEN,
        ERROR_PROJECT_LOAD,
        ERROR_PROJECT_SAVE,
        ERROR_CONNECTION_FAILED,
        ERROR_CONNECTION_REQUIRED,
        ERROR_FEATURE_ACTIVATION,
        ERROR_MISMATCH_PROJECT,
        ERROR_MISMATCH_LADDER,
        ERROR_LADDER_LOAD,
        ERROR_LADDER_RUN,
        ERROR_LADDER_STOP,
        ERROR_UNSUPPORTED_ON_PLATFORM,
        ERROR_MONITOR_FAILED,
        ERROR_NO_RUNTIME_SELECTED,
        ERROR_EXCEPTION,
        COMPILE_FAILED,
        COMPILE_SUCCESS,
        WARNING_TRIAL_VERSION,
        REQUEST_MISC,
        REQUEST_SAVE_PROJECT,
        REQUEST_SAVE_FILE,
        REQUEST_DOWNLOAD_PROJECT,
        REQUEST_FILE_OVERWRITE
    }

    /// <summary>
    /// Carries the changed register's index and its value as text.
    /// </summary>
    public delegate void RegisterValueChanged(object sender, RegisterValueEventArgs args);

    public struct RegisterValueEventArgs
    {
        public int index;
        public string value;
    }

    /// <summary>
    /// Receives the dock content to show and whether it should float.
    /// </summary>
    public delegate void ShowWindowAction(DockContent content, bool floating);
}
