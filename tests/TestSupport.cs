using System.Diagnostics;
using System.Drawing.Printing;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using MelsaVio.Device;
using MelsaVio.Ladder;
using Xunit;

namespace MelsaVio.Tests;

/// <summary>
/// The stand-in controller (stubs/Controller) on 127.0.0.1, at the client's fixed port 62100 and the
/// EtherNet/IP test port 44818, with discovery pointed at it and a session connected to it. One per
/// test class; killed afterwards, which takes the session offline.
/// </summary>
public sealed class StandInController : IDisposable
{
    public static readonly IPAddress Address = IPAddress.Loopback;
    public const int EipPort = 44818;

    readonly Process process;

    public StandInController()
    {
        // Discovery and auto-assign broadcast to this setting; it must stay on this machine.
        RegistryHelper.SaveString(TelvoTixRegistryFolder.RemoteIP, "BroadcastIP", Address.ToString());

        var dll = Path.Combine(RepositoryPath(), "stubs", "Controller", "bin", "Debug", "net10.0", "Controller.dll");
        process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --bind {Address} --port {Comms.IntellECAT_LISTENING_PORT} --eip-port {EipPort}")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        })!;
        var ready = process.StandardOutput.ReadLineAsync();
        if (!ready.Wait(20000) || ready.Result?.StartsWith("listening") != true)
            throw new InvalidOperationException("The stand-in controller did not start: " + process.StandardError.ReadToEnd());
        // Its log is read off so the pipe never fills.
        _ = process.StandardOutput.ReadToEndAsync();

        Connect();
    }

    /// <summary>
    /// The session connected last.
    /// </summary>
    public Session Session => Session.Instance!;

    /// <summary>
    /// A new session with the stand-in, from this machine's loopback adapter; it replaces the one
    /// before.
    /// </summary>
    public static Session Connect()
    {
        Assert.True(Session.Connect(IPAddress.Loopback, Address));
        return Session.Instance!;
    }

    /// <summary>
    /// The folder above this file's, where the stand-in is built.
    /// </summary>
    static string RepositoryPath([CallerFilePath] string path = "") => Path.GetDirectoryName(Path.GetDirectoryName(path))!;

    public void Dispose()
    {
        if (!process.HasExited)
            process.Kill();
        process.WaitForExit(5000);
        process.Dispose();

        // With the device gone the poll loop gives the session up after its unanswered polls.
        var until = DateTime.Now.AddSeconds(10);
        while (Session.Online && DateTime.Now < until)
            System.Threading.Thread.Sleep(50);
    }
}

/// <summary>
/// Answers the modal windows the program raises, so no test waits on a user. It looks for them from
/// a thread of its own and answers them on their own thread: a message box is closed (or answered
/// with <see cref="Answer"/>) and its text kept, a print preview is closed and its document kept,
/// and any other modal window goes once to <see cref="Answering"/>, or else is answered with
/// <see cref="Answer"/> or closed. A window that a default answer leaves open (a print preview
/// still drawing its pages) is answered again on the next look.
/// </summary>
public sealed class Modals : IDisposable
{
    readonly List<(string Caption, string Text, bool Message)> shown = [];
    readonly List<PrintDocument> previews = [];
    readonly HashSet<Form> seen = [];
    readonly HashSet<Form> answering = [];
    readonly System.Threading.Timer timer;

    /// <summary>
    /// The button pressed in the windows answered; None closes them.
    /// </summary>
    public DialogResult Answer { get; set; }

    /// <summary>
    /// Answers a modal window other than a message box; false leaves it to the default answer.
    /// </summary>
    public Func<Form, bool>? Answering { get; set; }

    /// <summary>
    /// Caption and text of each modal window answered, in order; a window other than a message box
    /// has its caption as its text.
    /// </summary>
    public (string Caption, string Text)[] Shown
    {
        get { lock (shown) return shown.Select(x => (x.Caption, x.Text)).ToArray(); }
    }

    /// <summary>
    /// The texts of the message boxes answered, in order.
    /// </summary>
    public string[] Messages
    {
        get { lock (shown) return shown.Where(x => x.Message).Select(x => x.Text).ToArray(); }
    }

    /// <summary>
    /// The documents of the print previews answered.
    /// </summary>
    public PrintDocument[] Previews
    {
        get { lock (previews) return [.. previews]; }
    }

    public Modals()
    {
        timer = new(_ =>
        {
            // The form list is read off its thread; a read that meets a change is retried on the
            // next tick.
            try
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && (f.Modal || IsMessageBox(f))).ToArray())
                {
                    lock (answering)
                    {
                        if (answering.Contains(form))
                            continue;
                    }
                    form.BeginInvoke(() => Handle(form));
                }
            }
            catch (Exception) { }
        }, null, 50, 50);
    }

    static bool IsMessageBox(Form form) => form.GetType().Name == "MessageBoxForm";

    /// <summary>
    /// Runs the action, answering its modal windows with the given button (None closes them);
    /// returns the windows it raised.
    /// </summary>
    public (string Caption, string Text)[] During(Action action, DialogResult answer = DialogResult.None)
    {
        var (before, previous) = (Shown.Length, Answer);
        Answer = answer;
        try
        {
            action();
        }
        finally
        {
            Answer = previous;
        }
        return Shown.Skip(before).ToArray();
    }

    void Handle(Form form)
    {
        if (form.IsDisposed || !form.Visible)
            return;
        bool first;
        lock (answering)
        {
            if (answering.Contains(form))
                return;
            first = seen.Add(form);
        }
        if (IsMessageBox(form))
        {
            // Mono's message box form keeps its message in this field.
            var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form);
            if (first)
                Add(form.Text, text as string ?? form.Text, true);
        }
        else
        {
            if (first)
            {
                Add(form.Text, form.Text, false);
                lock (answering)
                    answering.Add(form);
                if (Answering?.Invoke(form) == true)
                    return;
                lock (answering)
                    answering.Remove(form);
            }
            if (form is PrintPreviewDialog preview)
            {
                lock (previews)
                {
                    if (!previews.Contains(preview.Document))
                        previews.Add(preview.Document);
                }
                preview.Close();
                return;
            }
        }
        if (Answer == DialogResult.None)
            form.Close();
        else
            form.DialogResult = Answer;
    }

    void Add(string caption, string text, bool message)
    {
        lock (shown) shown.Add((caption, text, message));
    }

    public void Dispose() => timer.Dispose();
}

/// <summary>
/// What the tests share: waiting on the message loop, finding controls, and the reset of the
/// windows the program keeps in static fields.
/// </summary>
public static class TestSupport
{
    /// <summary>
    /// Runs this thread's message loop until <paramref name="done"/> holds or the time is up;
    /// returns whether it holds.
    /// </summary>
    public static bool Pump(Func<bool> done, int milliseconds = 10000)
    {
        var until = DateTime.Now.AddMilliseconds(milliseconds);
        while (!done() && DateTime.Now < until)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(10);
        }
        Application.DoEvents();
        return done();
    }

    public static T Find<T>(Control parent, string name) where T : Control => parent.Controls.Find(name, true).OfType<T>().Single();

    static readonly FieldInfo[] StaticFields = typeof(MainForm).Assembly.GetTypes()
        .Where(type => !type.ContainsGenericParameters)
        .SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        .Where(field => !field.IsInitOnly && !field.IsLiteral && (typeof(Control).IsAssignableFrom(field.FieldType) || field.FieldType.IsInterface || typeof(Delegate).IsAssignableFrom(field.FieldType)))
        .ToArray();

    /// <summary>
    /// The program makes its main window and tool windows once and keeps them in static fields,
    /// and its windows listen to static events. A main window that closes disposes them, or leaves
    /// them without their native windows (an auto-hidden tool window is not among its controls),
    /// and the fields, the events and the application form then point at dead windows. Each test
    /// that uses windows starts with this: the windows kept by earlier tests are dropped with their
    /// event handlers, so the next one asked for is new, and messages show without an owner until
    /// a new main window is made. The test's thread is given its message queue first: Mono starts
    /// a window's timer only on a thread that has one, which a thread gets with its first window,
    /// and an async test before may have left the run on a thread that has none yet.
    /// </summary>
    public static void ResetWindows()
    {
        // A first window also makes WinForms' context current, which an async test would then
        // wait on; the context the test had is put back.
        var context = System.Threading.SynchronizationContext.Current;
        using (var first = new Control())
            _ = first.Handle;
        System.Threading.SynchronizationContext.SetSynchronizationContext(context);

        var kept = StaticFields.Select(field => field.GetValue(null)).OfType<Control>().ToList();
        bool Dropped(object? target) => target is Control control && (control.IsDisposed || kept.Contains(control));
        foreach (var field in StaticFields)
        {
            var value = field.GetValue(null);
            if (value is Control)
                field.SetValue(null, null);
            else if (value is Delegate handlers && handlers.GetInvocationList().Any(x => Dropped(x.Target)))
                field.SetValue(null, Delegate.Combine(handlers.GetInvocationList().Where(x => !Dropped(x.Target)).ToArray()));
        }
        foreach (var views in LadderView.DisplayedDocuments.Values)
        {
            foreach (var key in views.Where(x => x.Value.IsDisposed || x.Value.DockPanel?.IsDisposed == true).Select(x => x.Key).ToArray())
                views.Remove(key);
        }
    }
}

/// <summary>
/// A test that works in its own temporary folder on fresh windows, with the modal windows it
/// raises answered, and that closes the project it leaves active.
/// </summary>
public abstract class FolderTest : IDisposable
{
    protected readonly string dir = Path.Combine(Path.GetTempPath(), "melsavio-tests-" + Guid.NewGuid().ToString("N"));
    // A message box waits forever under Xvfb; one that comes up anyway is closed, and the test
    // then fails on what the window shows.
    protected readonly Modals modals = new();

    protected FolderTest()
    {
        Directory.CreateDirectory(dir);
        // Messages are shown without an owner, so no main window closed by another test stands
        // in the way.
        TestSupport.ResetWindows();
        FileManager.CloseProject();
    }

    public virtual void Dispose()
    {
        FileManager.CloseProject();
        modals.Dispose();
        Directory.Delete(dir, true);
    }
}
