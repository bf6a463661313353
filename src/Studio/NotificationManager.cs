/*
 * Turns a NotifyType and an optional exception into a message box. The notification type picks the
 * lead text, the buttons and the icon, and the exception message is appended to the lead text.
 * NotifyUser runs DoNotify on the application form's thread through Control.Invoke when that form
 * exists, and otherwise calls it directly with no owner. The DialogResult chosen by the user comes
 * back to the caller as an int.
 */
namespace MelsaVio
{
	internal static class NotificationManager
	{
        /// <summary>
        /// Passed as the options argument of every MessageBox.Show call below.
        /// </summary>
        private const MessageBoxOptions TopMost = (MessageBoxOptions)0x40000;

		/// <summary>
		/// Returns the DialogResult cast to int, so callers compare it with DialogResult values.
		/// The types that show no dialog return DialogResult.OK.
		/// </summary>
		public static int NotifyUser(NotifyType note, Exception? ex = null)
		{
            DialogResult retval = DialogResult.None;
            if (IDE.ApplicationForm != null)
            {
                // Invoke blocks until DoNotify has run on the form's thread and returns its result
                // as an object, which is then unboxed. The form, the note and ex are handed over
                // in the order DoNotify takes them.
                retval = (DialogResult)IDE.ApplicationForm.Invoke(new Notification(DoNotify), IDE.ApplicationForm, note, ex);
            }
            else
            {
                retval = DoNotify(IDE.ApplicationForm, note, ex);
            }

            return (int)retval;
        }

        private static DialogResult DoNotify(Control? hostControl, NotifyType note, Exception? ex = null)
        {
            // Without an exception the text is empty, so a message then shows only its fixed
            // lead-in. REQUEST_SAVE_FILE and REQUEST_FILE_OVERWRITE show empty quotes.
            var text = ex?.Message ?? "";
            switch (note)
            {
                case NotifyType.INFO_MISC:
                    // INFO_MISC and REQUEST_MISC show the bare text. REQUEST_MISC gives Yes or No,
                    // and the other cases here give OK.
                    return MessageBox.Show(hostControl, text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.ERROR_MISC:
                    return MessageBox.Show(hostControl, "ERROR: " + text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.WARNING_MISC:
                    return MessageBox.Show(hostControl, "WARNING: " + text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.REQUEST_MISC:
                    return MessageBox.Show(hostControl, text, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.ERROR_FILE_OPEN:
                    return MessageBox.Show(hostControl, "Could not open selected file.\n\n" + text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.ERROR_PROJECT_LOAD:
                    return MessageBox.Show(hostControl, "Error creating project\n\n" + text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.ERROR_PROJECT_SAVE:
                    return MessageBox.Show(hostControl, "Error saving the project\n\n" + text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.ERROR_CONNECTION_FAILED:
                    return MessageBox.Show(hostControl, "Could not connect to the MelsaVio Device\n\n" + text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.ERROR_FEATURE_ACTIVATION:
                    return MessageBox.Show(hostControl, "Feature Activation Error.\n\n" + text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.ERROR_LADDER_LOAD:
                    return MessageBox.Show(hostControl, "Could not download the Ladder Program to the MelsaVio Device\n\n" + text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.ERROR_LADDER_RUN:
                    return MessageBox.Show(hostControl, "Could not run the Ladder Program on the MelsaVio Device\n\n" + text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.ERROR_LADDER_STOP:
                    return MessageBox.Show(hostControl, "Could not stop the Ladder Program on the MelsaVio Device\n\n" + text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.ERROR_CONNECTION_REQUIRED:
                    return MessageBox.Show(hostControl, "Connection Required\n\n" + text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, TopMost);

                // From here on the cases call MessageBox.Show without hostControl, so those boxes
                // have no owner window even when the application form exists.
                case NotifyType.ERROR_MISMATCH_PROJECT:
                    return MessageBox.Show("The active project on the MelsaVio Device does not match the current project\n\n" + text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.ERROR_MISMATCH_LADDER:
                    return MessageBox.Show("The active program on the MelsaVio Device does not match the current program\n\n" + text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.ERROR_MONITOR_FAILED:
                    return MessageBox.Show("Could not monitor the current connection MelsaVio Device\n\n" + text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.ERROR_UNSUPPORTED_ON_PLATFORM:
                    // Wraps the text in a new exception and recurses, so the user sees "ERROR: The
                    // selected function ..." with an OK button and the error icon.
                    return DoNotify(hostControl, NotifyType.ERROR_MISC, new Exception("The selected function is not supported on the current Device.\n\n" + text));

                case NotifyType.ERROR_EXCEPTION:
                    // The answer is returned unchanged, and the caller decides what Yes does with
                    // the exception.
                    return MessageBox.Show("A Runtime Exception was detected.\n\n" + text + "\n\nClear this exception?", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Stop, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.COMPILE_FAILED:
                    return MessageBox.Show("Build Error\n\n" + text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.COMPILE_SUCCESS:
                    return MessageBox.Show("Ladder Compile Success\n\n" + text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, TopMost);

                // Ignores ex and uses its own caption instead of the product name.
                case NotifyType.WARNING_TRIAL_VERSION:
                    return MessageBox.Show("The TelvoTix Soft PLC will terminate in a few minutes. Get the full version now for uninterrupted use and even greater features!", "TelvoTix Soft PLC Trial Version Detected", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.REQUEST_SAVE_PROJECT:
                    // The blank-line separator is added only when there is text. A null ex gives
                    // just "Save changes to the current project?", while the text "Closing" gives
                    // "Closing", a blank line, and then the question.
                    if (!string.IsNullOrEmpty(text))
                    {
                        text += "\n\n";
                    }

                    // Yes, No and Cancel come back as distinct DialogResult values, so a caller
                    // can tell "discard" apart from "abort".
                    return MessageBox.Show(text + "Save changes to the current project?", Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.REQUEST_SAVE_FILE:
                    return MessageBox.Show("Save changes to \"" + text + "\"?", Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, TopMost);

                case NotifyType.REQUEST_FILE_OVERWRITE:
                    return MessageBox.Show("File \"" + text + "\" already exists. Overwrite?", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, TopMost);

                // Same prefix rule as REQUEST_SAVE_PROJECT, but with only Yes and No.
                case NotifyType.REQUEST_DOWNLOAD_PROJECT:
                    if (!string.IsNullOrEmpty(text))
                    {
                        text += "\n\n";
                    }

                    return MessageBox.Show(text + "Download project to the MelsaVio Device?", Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, TopMost);

                // Any other type shows nothing and returns OK, the same result an acknowledged
                // message gives.
                default:
                    return DialogResult.OK;
            }
        }
    }
}
