/*
 * Starts the Windows Forms ladder editor, handing the first command-line argument (or null) to the
 * main form, and runs the message loop inside a try block. If an exception escapes that loop, a
 * project with unsaved changes is saved to a "-backup" file beside the original, and the crash is
 * logged. Before any form is created, CrashHandler is touched so that its static constructor
 * subscribes to the app domain's unhandled-exception event.
 */
using Ladder.XML;
using System;
using System.IO;
using System.Runtime.Versioning;
using System.Windows.Forms;

namespace Ladder
{
    static class Program
    {
        static public string Version { get => "v1.06"; }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        [SupportedOSPlatform("windows7.0")]
        static void Main(string[] args)
        {
            try
            {
                // Reading Initialized is what triggers the static constructor; the value itself is
                // discarded.
                var handler = CrashHandler.Initialized;  // Ensure static constructor runs
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                // Installed before Application.Run so the filter sees messages for the whole
                // session, starting with the first form.
                Application.AddMessageFilter(Studio.IDE.keyMessageFilter);

                // With no arguments the main form is built with null rather than a path.
                if (args.Length != 0)
                {
                    Application.Run(new Studio.MainForm(args[0]));
                }
                else
                {
                    Application.Run(new Studio.MainForm(null));
                }
            }
            catch (Exception ex)
            {
                // Only a project flagged as unsaved gets a backup; the crash is logged either way.
                if (FileManager.SaveRequired)
                {
                    // Example: ActiveProjectPath C:\work\plant.xml gives C:\work\plant-backup.xml;
                    // if the directory part comes back null, the Documents folder is used instead.
                    string path = Path.GetDirectoryName(FileManager.ActiveProjectPath) ?? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    string name = Path.GetFileNameWithoutExtension(FileManager.ActiveProjectPath);
                    string ext = Path.GetExtension(FileManager.ActiveProjectPath);
                    FileManager.SaveProject(path + @"\" + name + "-backup" + ext);
                }
                FileManager.LogCrash(ex);
            }
        }
    }

    public static class CrashHandler
    {
        public static bool Initialized
        {
            get; private set;
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.ControlAppDomain)]
        static CrashHandler()
        {
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(crash_handler);
            Initialized = true;
        }

        private static void crash_handler(object sender, UnhandledExceptionEventArgs args)
        {
        }
    }
}
