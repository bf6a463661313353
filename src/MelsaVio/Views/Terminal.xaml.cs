/*
 * Shows a live log window for the string messages published on EventSystem. Each message is
 * appended to a buffer whose full text is exposed through the bound Text property. When
 * preferences ask for it, the same message is also appended to a per-day log file. A static
 * counter tracks how many windows are open, and each window subscribes on construction and
 * unsubscribes when closed. Saved is cleared on every write and set by an explicit save, and
 * closing asks for confirmation while it is false.
 */
using Prism.Events;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace MelsaVio.Views
{
    /// <summary>
    /// Interaction logic for Terminal.xaml
    /// </summary>
    public partial class Terminal : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Raise([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(
            this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Shared across all instances: the constructor increments it and OnClosed decrements it.
        /// </summary>
        public static int OpenCount { get; private set; }
        public static bool Opened => OpenCount > 0;
        public static bool LogEnabled { get; private set; } = true;

        /// <summary>
        /// Holds everything written since the last clear. Text is rebuilt from it after every
        /// append.
        /// </summary>
        StringBuilder stringBuilder = new StringBuilder();
        string iy = "";

        public Terminal()
        {
            InitializeComponent();
            EventSystem.Subscribe<string>(Write);
            OpenCount++;
        }

        

        /// <summary>
        /// writeFail records that the last file write threw. lastWriteFail makes sure the error
        /// notice is written once at the next successful write.
        /// </summary>
        bool writeFail, lastWriteFail;

        public string LogEnableButtonText => LogEnabled ? "Disable Log" : "Enable Log";

        /// <summary>
        /// The marker is written while the old state still holds, then the flag flips. Raising the
        /// change notification lets the bound button caption refresh.
        /// </summary>
        public void ToggleEnable()
        {
            if (LogEnabled)
                Write("--LOG DISABLED--\n\n");
            else
                Write("--LOG ENABLED--\n\n");

            LogEnabled = !LogEnabled;

            Raise(nameof(LogEnableButtonText));
        }

        public void Write(string text)
        {
            string s = text;

            try
            {
                // The null character stands for "no previous character" when the buffer is empty.
                char last = '\0';

                if (stringBuilder.Length > 0)
                    last = stringBuilder[^1];


                // A timestamp header starts each new line. For example, if the buffer ends in "\n"
                // and text is "abc", the code appends "\n12:34:56:789\nabc". Text that continues a
                // line without a newline gets no header.
                if (last == '\n' || last == '\r' || stringBuilder.Length == 0)
                {
                    s = $"\n{DateTime.Now:HH:mm:ss:fff}\n{text}";
                }

                stringBuilder.Append(s);
                Text = stringBuilder.ToString();
                Saved = false;
            }
            catch (Exception)
            {

            }



            // The file receives s, including any timestamp header, rather than the raw text.
            if (FileManager.Preferences.AutoSaveLog)
                LogWrite(s);
        }

        /// <summary>
        /// Appends to a file named after the current date, so each day's messages go to a new file
        /// in the logs folder.
        /// </summary>
        public void LogWrite(string line)
        {
            try
            {
                string dirPath = FileManager.LogsPath;

                Directory.CreateDirectory(dirPath);

                string filename = DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
                using (var writer = new StreamWriter(Path.Combine(dirPath, filename), true))
                {
                    // Only after a failure, the error notice goes in ahead of the line that
                    // finally succeeds. Both flags are then cleared, so a later failure produces a
                    // new notice.
                    if (writeFail && !lastWriteFail)
                    {
                        writer.WriteLine("\nERROR: An exception was thrown in the logger. One or more messages may have not been written to the log.\n" +
                            "This most commonly happens because the log file was open/locked by another program or process.\n\n");
                        lastWriteFail = true;
                    }

                    writer.WriteLine(line);
                    writeFail = lastWriteFail = false;
                }
            }
            catch
            {
                // Failures are swallowed here, so the message that failed is not retried.
                writeFail = true;
            }
        }


        public void OpenLogsFolder(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("explorer.exe", FileManager.LogsPath);
            }
            catch
            {
                System.Windows.MessageBox.Show(@"Failed to open logs folder! An error was encountered. It may have been erased. It should be located at *User*/AppData/Roaming/MelsaVio/Logs");
            }
        }

    


        /// <summary>
        /// The setter raises PropertyChanged with the name "Text" through CallerMemberName, which
        /// keeps the bound display current.
        /// </summary>
        public string Text
        {
            get => iy;
            set
            {
                iy = value;
                Raise();
            }
        }


        

        public bool Saved { get; set; }



        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is blocked only when the user cancels the prompt. Once the log has been
            // saved, the window closes without asking.
            if (!Saved)
            {
                var result = System.Windows.MessageBox.Show("Are you sure you want to close log window? Unsaved text log will be lost.", "Close window?", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.Cancel)
                    e.Cancel = true;
            }

        }

        protected override void OnClosed(EventArgs e)
        {
            OpenCount--;
            // Unsubscribing stops closed windows from receiving further writes.
            EventSystem.Unsubscribe<string>(Write);
        }

        private void ClearButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var result = System.Windows.MessageBox.Show("Are you sure you want to clear the text?", "Clear?", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.Cancel)
            {
                return;
            }

            // Clear empties the same builder and returns it, so the assignment keeps the same
            // instance. Saved is left unchanged.
            stringBuilder = stringBuilder.Clear();
            Text = "";
        }

        private void SaveButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                DefaultExt = "txt",
                Filter = "TXT(*.txt)|*.txt",
                FileName = "network_log.txt"
            };

            if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                return;

            try
            {
                // Writes the on-screen text, including timestamp headers. Saved stays false if the
                // write throws.
                File.WriteAllText(saveFileDialog.FileName, Text);
                Saved = true;
            }
            catch(Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
            }
        }

        private void ToggleLogButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ToggleEnable();
        }
    }
}
