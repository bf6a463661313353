namespace MelsaVio
{
    /// <summary>
    /// Both helpers skip the action if the control is disposing or disposed. The check runs on the
    /// UI thread when the action is due, so disposal after queueing is still caught.
    /// </summary>
    internal static class UIExtension
    {
        public static void SafeInvoke(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(new MethodInvoker(() => { if (!(control.Disposing || control.IsDisposed)) action(); }));
            }
            else
            {
                if (!(control.Disposing || control.IsDisposed)) action();
            }
        }

        /// <summary>
        /// Off the UI thread this returns at once. On it, the action runs synchronously before
        /// returning.
        /// </summary>
        public static void SafeBeginInvoke(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.BeginInvoke(new MethodInvoker(() => { if (!(control.Disposing || control.IsDisposed)) action(); }));
            }
            else
            {
                if (!(control.Disposing || control.IsDisposed)) action();
            }
        }
    }
}
