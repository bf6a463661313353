/*
 * Starts the WinForms editor inside a last-resort catch. Startup wires a crash hook, visual styles
 * and a key message filter before the main form runs. Any exception that escapes the message loop
 * triggers a backup save of unsaved work, followed by a crash log.
 */
using System;
using System.IO;
using System.Runtime.Versioning;
using System.Windows.Forms;

namespace MelsaVio.Ladder;

internal static class Program
{
    public static string Version => "v1.58";

    /// <summary>
    ///  The main entry point for the application.
    /// </summary>
    [STAThread]
    [SupportedOSPlatform("windows7.0")]
    static void Main(string[] args)
    {
        try
        {
            // Reading this property forces CrashHandler's static constructor to run, which
            // subscribes to AppDomain unhandled exceptions before any form exists.
            var hook = CrashHandler.Initialized;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The filter is added before Application.Run, so it sees keystrokes from the first
            // message onward.
            Application.AddMessageFilter(IDE.keyMessageFilter);

            // Only the first argument is passed on. With no arguments, MainForm receives null.
            if (args.Length != 0)
            {
                Application.Run(new MainForm(args[0]));
            }
            else
            {
                Application.Run(new MainForm(null));
            }
        } 
        catch (Exception e)
        {
            // Save the project file next to the original as a "backup"
            if(FileManager.SaveRequired)
            {
                // The backup goes beside the project, with -backup inserted before the extension;
                // for example, C:\proj\line.ldr becomes C:\proj\line-backup.ldr. If there is no
                // directory, the backup falls back to My Documents.
                var dir = Path.GetDirectoryName(FileManager.ActiveProjectPath) ?? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                var baseName = Path.GetFileNameWithoutExtension(FileManager.ActiveProjectPath);
                var ext = Path.GetExtension(FileManager.ActiveProjectPath);

                FileManager.SaveProject(dir + "\\" + baseName + "-backup" + ext);
            }
            FileManager.LogCrash(e);
        }        
    }
}

public static class CrashHandler
{
    public static bool Initialized { get; private set; }

    static CrashHandler()
    {
        AppDomain.CurrentDomain.UnhandledException += crash_handler;
        Initialized = true;
    }

    private static void crash_handler(object sender, System.UnhandledExceptionEventArgs args)
    {
    }
}
