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
            var owner = Owner(control);
            if (owner.IsHandleCreated && owner.InvokeRequired)
            {
                owner.Invoke(new MethodInvoker(() => { if (!(control.Disposing || control.IsDisposed)) action(); }));
            }
            else if (owner.IsHandleCreated || Application.MessageLoop)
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
            var owner = Owner(control);
            if (owner.IsHandleCreated && owner.InvokeRequired)
            {
                owner.BeginInvoke(new MethodInvoker(() => { if (!(control.Disposing || control.IsDisposed)) action(); }));
            }
            else if (owner.IsHandleCreated || Application.MessageLoop)
            {
                if (!(control.Disposing || control.IsDisposed)) action();
            }
        }

        /// <summary>
        /// The control whose thread runs the action. Mono answers InvokeRequired with false for a
        /// control that has no handle yet, whatever the thread, and with true for one whose handle
        /// was destroyed; as on .NET, the nearest parent with a handle is asked instead. Where none
        /// has one, nothing is invoked on it and the action runs only on a thread with a message
        /// loop, so a poll thread never draws it.
        /// </summary>
        static Control Owner(Control control)
        {
            while (!control.IsHandleCreated && control.Parent is Control parent)
                control = parent;
            return control;
        }
    }
}
