using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using MelsaVio.Device;
using MelsaVio.Ladder;
using Xunit;
using static MelsaVio.Device.Comms;
using static MelsaVio.Tests.StandInController;
using static MelsaVio.Tests.TestSupport;

namespace MelsaVio.Tests;

/// <summary>
/// Connect, status, download, run/stop, monitoring, register writes and slave overrides
/// through Session against the stand-in controller, and the reply framing rules of Comms.
/// </summary>
[Collection("Controller")]
public class DeviceLinkTests : IClassFixture<StandInController>, IDisposable
{
    static readonly IPAddress Device = StandInController.Address;
    readonly Modals modals = new();

    public DeviceLinkTests()
    {
        ResetWindows();
    }

    public void Dispose() => modals.Dispose();

    /// <summary>
    /// The value of a monitored register, or null while no status has carried it.
    /// </summary>
    static int? Register(Func<FileScope, bool> scope, FileType type, byte index)
    {
        foreach (var (address, value) in Monitor.Registers.Values)
            if (scope(address.Scope) && address.Type == type && address.Index == index)
                return value;
        return null;
    }

    static int? Global(FileType type, byte index) => Register(x => x == FileScope.Implicit, type, index);

    /// <summary>
    /// A new project on the platform's default content (one section, Main) and the sections
    /// given, each running the ladder named with it, opened and downloaded block by block through
    /// the session the way DownloadAll does after its build. The ladder image is the one thing the
    /// missing cross compiler would make; a stand-in image takes its place.
    /// </summary>
    static Project Download(Session session, params (string Section, string Ladder)[] sections)
    {
        var create = typeof(MainForm).GetMethod("CreateProject", BindingFlags.NonPublic | BindingFlags.Static)!;
        var project = (Project)create.Invoke(null, ["Intellecat"])!;
        foreach (var (section, name) in sections)
        {
            if (project.LadderLibrary[name] is not LadderProgram ladder)
                project.LadderLibrary.Add(ladder = new LadderProgram { Name = name });
            new LadderInstance(section, ladder, project.InstanceLibrary);
        }
        project.LadderLibrary.BinaryConfig = new BinaryConfig { binaryFormatID = 0x97320001, LadderCount = (uint)project.LadderLibrary.Count };

        var config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        var dir = Path.Combine(Path.GetTempPath(), "melsavio-link-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
        try
        {
            // The instance configurations are built against the open project.
            Assert.True(FileManager.NewProject(project, Path.Combine(dir, "line.vslgx")));
            File.WriteAllBytes(Path.Combine(FileManager.WorkingPath, "ladder.hnc"), Enumerable.Range(0, 3000).Select(x => (byte)x).ToArray());
            object?[] build = [project, null];
            Assert.True((bool)typeof(Session).GetMethod("BuildBlocks", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, build)!);
            var download = typeof(Session).GetMethod("Download", BindingFlags.NonPublic | BindingFlags.Instance)!;
            Assert.Equal(ERROR_NONE, download.Invoke(session, [build[1], (Action<float>)(_ => { })]));
        }
        finally
        {
            FileManager.CloseProject();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            Directory.Delete(dir, true);
        }
        return project;
    }

    [Fact]
    public void ScanFindsTheDeviceAndConnectReadsIt()
    {
        bool scanned = false;
        // Discovery broadcasts to the fixture's BroadcastIP setting, on this machine.
        ScanNetworkDevices(300, () => scanned = true);
        Assert.True(Pump(() => scanned));
        var info = NetworkDevices.Values.Single(x => x.ContainsKey(Device))[Device];
        Assert.Equal("Intellecat", info.PlatformSig.Name);

        Session? changed = null;
        Action<Session?> onChanged = x => changed = x;
        Session.ConnectionChanged += onChanged;
        try
        {
            var session = Connect();
            Assert.Same(session, changed);
            Assert.True(Session.Online);
            Assert.Equal(Device, session.DeviceIP);
            Assert.Equal(info.FirmwareVersion, session.Device.FirmwareVersion);
            Assert.Equal("Intellecat", session.Device.Platform.Name);
            Assert.Equal(Monitor.IDLE_POLLING, session.PollPeriod);

            // A wrong address fails and leaves the session in place.
            Assert.False(Session.Connect(IPAddress.Loopback, IPAddress.Parse("127.0.0.9")));
            Assert.Same(session, Session.Instance);
            Assert.Same(session, changed);
        }
        finally
        {
            Session.ConnectionChanged -= onChanged;
        }
    }

    [Fact]
    public void StatusCarriesTheDeviceAndItsFieldbuses()
    {
        var session = Connect();
        var status = session.Device.Status!.Value;
        Assert.True(status.ECATStatus!.Value.ModeOfOperation == ECATState.OP);
        Assert.True(status.JALDANIXStatus!.Value.IsJALDANIXDetected(0) && status.JALDANIXStatus.Value.IsJALDANIXDetected(1));
        Assert.Equal(new byte[] { 1, 2, 3 }, session.Device.Slaves.OrderBy(x => x.Key).Select(x => x.Value.AliasAddress));
        Assert.Equal(64, session.Device.Instances.Length);
        Assert.Empty(session.Device.Activations);

        // Polling goes on: the running counter in CW 0 moves.
        Assert.True(Pump(() => Global(FileType.CW, 0) > 0));
        int first = Global(FileType.CW, 0)!.Value;
        Assert.True(Pump(() => Global(FileType.CW, 0) > first));
    }

    [Fact]
    public void DownloadStoresTheProjectTheSessionReadsBack()
    {
        var project = Download(Connect());
        // DownloadAll reconnects after the blocks; the new session reads the stored project.
        var session = Connect();
        Assert.NotNull(session.Device.Project);
        Assert.Equal(project.Checksum, session.Device.ProjectChecksum);
        Assert.NotNull(session.Device.ProjectTimestamp);
        Assert.Equal("line", session.Device.ProjectName);
        Assert.Equal("Main", session.Device.Project!.InstanceLibrary.AllInstances.Single().Name);
    }

    [Fact]
    public void RunAndStopShowInTheStatus()
    {
        Download(Connect());
        var session = Connect();
        Assert.False(session.Device.Instances[0].Running);

        Session.RunPrograms(1, true);
        Assert.True(Pump(() => session.Device.Instances[0].Running && session.Device.Status!.Value.Running));
        Assert.True(session.Device.Instances[0].Initialized);

        Session.RunPrograms(1, false);
        Assert.True(Pump(() => !session.Device.Instances[0].Running && !session.Device.Status!.Value.Running));
    }

    [Fact]
    public void RegisterWritesAreReadBackInTheStatus()
    {
        var session = Connect();
        session.SetFile(new IntAddress { Scope = FileScope.Implicit, Type = FileType.CW, Index = 12 }, 0x1F);
        session.SetFile(new IntAddress { Scope = FileScope.Implicit, Type = FileType.GREG, Index = 3 }, -1234);
        session.SetFile(new BoolAddress { Scope = FileScope.Implicit, Type = FileType.CB, Index = 0, BitIndex = 5 }, 1);
        session.SetFile(new BoolAddress { Scope = FileScope.Implicit, Type = FileType.GBIN, Index = 0, BitIndex = 2 }, 1);
        Assert.True(Pump(() => Global(FileType.CW, 12) == 0x1F && Global(FileType.GREG, 3) == -1234 &&
                               (Global(FileType.CB, 0) & 1 << 5) != 0 && (Global(FileType.GBIN, 0) & 1 << 2) != 0));

        // A bit write leaves the other bits of its word alone.
        session.SetFile(new BoolAddress { Scope = FileScope.Implicit, Type = FileType.CB, Index = 0, BitIndex = 6 }, 1);
        session.SetFile(new BoolAddress { Scope = FileScope.Implicit, Type = FileType.CB, Index = 0, BitIndex = 5 }, 0);
        Assert.True(Pump(() => Global(FileType.CB, 0) == 1 << 6));
    }

    [Fact]
    public void MonitoringASectionShowsItsRegisters()
    {
        Download(Connect());
        var session = Connect();
        // The status window's section menu monitors the section of the project on the device.
        var instance = session.Device.Project!.InstanceLibrary.AllInstances.Single();
        var scope = instance.Scope;
        // Monitor views left by earlier tests are closed, so this view is the only one; a main
        // window left by them was dropped at the start.
        LadderView.CloseMonitorViews();

        var updates = new List<PLCUpdate>();
        Action<PLCUpdate> onUpdate = x => { lock (updates) updates.Add(x); };
        Monitor.PLCUpdated += onUpdate;
        LadderView? view = null;
        try
        {
            view = LadderView.GetMonitorView(session.Device.Project, instance, true);
            Assert.NotNull(view);
            Assert.Equal(EditMode.Monitoring, view!.EditMode);
            Assert.True(Monitor.Monitoring && Monitor.MonitoredInstances[scope.ID]);
            Assert.Equal(Monitor.ACTIVE_POLLING, session.PollPeriod);

            session.SetFile(new IntAddress { Scope = scope, Type = FileType.REG, Index = 2 }, 42);
            Assert.True(Pump(() => Register(x => x == scope, FileType.REG, 2) == 42));
            lock (updates)
                Assert.True(updates.Any(x => x.IsInstanceUpdated(scope.ID)));

            // Closing the last monitor view ends monitoring.
            view.Close();
            view = null;
            Assert.False(Monitor.Monitoring || Monitor.MonitoredInstances[scope.ID]);
            Assert.Equal(Monitor.IDLE_POLLING, session.PollPeriod);
        }
        finally
        {
            Monitor.PLCUpdated -= onUpdate;
            view?.Close();
        }
    }

    /// <summary>
    /// The monitor views of two sections of one ladder stay open side by side, and opening the
    /// ladder's editor leaves them; an edit in the editor closes them. An update the poll thread
    /// was already handing to a closed view costs that update, and polling goes on.
    /// </summary>
    [Fact]
    public void OnlyAnEditClosesTheMonitorViewsOfItsLadder()
    {
        Download(Connect(), ("Infeed", "Conveyor"), ("Outfeed", "Conveyor"));
        var project = Connect().Device.Project!;
        LadderView.CloseMonitorViews();
        var views = new[] { "Infeed", "Outfeed" }.Select(x => LadderView.GetMonitorView(project, project.InstanceLibrary[x]!, true)!).ToArray();
        var editor = LadderView.GetLadderEditor(project, project.LadderLibrary["Conveyor"]!, true);
        var late = (Action<PLCUpdate>)Delegate.CreateDelegate(typeof(Action<PLCUpdate>), views[0], "OnPLCUpdate");
        int updates = 0;
        Action<PLCUpdate> count = _ => updates++;
        try
        {
            Assert.All(views, x => Assert.False(x.IsDisposed));
            editor.rungList.Add(new LadderRung(editor));
            Assert.All(views, x => Assert.True(x.IsDisposed));

            Monitor.PLCUpdated += late;
            Monitor.PLCUpdated += count;
            Assert.True(Pump(() => updates >= 3));
        }
        finally
        {
            Monitor.PLCUpdated -= late;
            Monitor.PLCUpdated -= count;
            editor.Close();
            LadderView.CloseMonitorViews();
        }
    }

    /// <summary>
    /// Device Status opened while a section runs shows it running.
    /// </summary>
    [Fact]
    public void StatusViewShowsTheSectionsState()
    {
        Download(Connect());
        var session = Connect();
        Session.RunPrograms(1, true);
        Assert.True(Pump(() => session.Device.Instances[0].Running));
        var view = IDE.GetStatusView();
        try
        {
            var rows = Find<ListView>(view, "listviewInstances").Items;
            Assert.True(Pump(() => rows.Count == 1));
            Assert.Equal(["Main", "Running"], rows[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Take(2).Select(x => x.Text));
        }
        finally
        {
            view.Close();
            Session.RunPrograms(1, false);
        }
    }

    [Fact]
    public void OverridesFromTheOverrideWindowForceTheSlavesOutputs()
    {
        Connect();
        const byte slave = 1;
        int? Outputs() => Register(x => x.Type == ScopeType.ECAT && x.ID == slave, FileType.OUT, 0);

        Monitor.ToggleSlave(slave, true);
        try
        {
            SlaveOverrideWindow.AddOverride(slave, 0);
            var window = Application.OpenForms.OfType<SlaveOverrideWindow>().Single();
            var outputs = window.Controls.Find("slaveTabs", true).OfType<TabControl>().Single().SelectedTab!
                .Controls.OfType<LEDGrid>().Single(x => x.Name != "InputGrid");

            // The first row forces a channel on; the second row's lamp of the channel forces it off.
            outputs.EditRegister(2);
            Assert.True(Pump(() => (Outputs() & 1 << 2) != 0));
            outputs.EditRegister(2 + 4);
            Assert.True(Pump(() => Outputs() == 0));

            // Remove on the last of two tabs leaves the first one shown and working.
            SlaveOverrideWindow.AddOverride(2, 0);
            Remove(window, 1, "1A");
            outputs.EditRegister(1);
            Assert.True(Pump(() => Outputs() == 1 << 1));

            // Closing the window releases every override.
            window.Close();
            Assert.True(Pump(() => Outputs() == 0));

            // Remove on the first of two tabs leaves the second one shown.
            SlaveOverrideWindow.AddOverride(2, 0);
            SlaveOverrideWindow.AddOverride(3, 0);
            window = Application.OpenForms.OfType<SlaveOverrideWindow>().Single();
            Remove(window, 0, "3A");
            window.Close();
        }
        finally
        {
            Monitor.ToggleSlave(slave, false);
        }
    }

    /// <summary>
    /// A click on the Remove button of the tab at the index; the one tab left is the one named,
    /// and it is shown.
    /// </summary>
    static void Remove(SlaveOverrideWindow window, int index, string left)
    {
        var tabs = window.Controls.Find("slaveTabs", true).OfType<TabControl>().Single();
        tabs.SelectedIndex = index;
        // A click gives the button the focus first.
        var remove = tabs.SelectedTab!.Controls.OfType<Button>().Single(x => x.Text == "Remove");
        remove.Focus();
        remove.PerformClick();
        Assert.Equal(left, Assert.Single(tabs.TabPages.Cast<TabPage>()).Text);
        Assert.True(tabs.SelectedTab!.Visible);
    }

    /// <summary>
    /// A socket playing the device: it answers to the client socket's own port.
    /// </summary>
    sealed class FakeDevice : IDisposable
    {
        public readonly Socket Client = CreateSocket(IPAddress.Loopback, 0);
        readonly Socket device = new(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

        public FakeDevice() => device.Bind(new IPEndPoint(IPAddress.Loopback, 0));

        public void Send(uint sign, uint type, params int[] args)
        {
            var data = BitConverter.GetBytes(sign).Concat(BitConverter.GetBytes(type)).Concat(args.SelectMany(BitConverter.GetBytes)).ToArray();
            device.SendTo(data, Client.LocalEndPoint!);
        }

        public void SendRaw(byte[] data) => device.SendTo(data, Client.LocalEndPoint!);

        public void Dispose()
        {
            Client.Dispose();
            device.Dispose();
        }
    }

    [Fact]
    public void RepliesAreMatchedByTheirAckOrNakType()
    {
        using var link = new FakeDevice();
        link.Send(SmartASI_MSG_SIGN, LDR_PROG_RUN | 0x40000000, 0);
        Assert.True(GetResponse(link.Client, LDR_PROG_RUN, 1000, out int error));
        Assert.Equal(ERROR_NONE, error);

        link.Send(SmartASI_MSG_SIGN, LDR_PROG_RUN | 0x60000000, 1101);
        Assert.False(GetResponse(link.Client, LDR_PROG_RUN, 1000, out error));
        Assert.Equal(1101, error);
    }

    [Fact]
    public async Task ShortOrForeignRepliesAreIgnored()
    {
        using var link = new FakeDevice();
        // Another signature, the reply to another command, and a reply too short for its record
        // go by; the device information that follows is taken.
        link.Send(0x12345678, FWUPG_IPFW_INFO | 0x40000000, 0);
        link.Send(SmartASI_MSG_SIGN, LDR_PROG_STOP | 0x40000000, 0);
        link.Send(SmartASI_MSG_SIGN, FWUPG_IPFW_INFO | 0x40000000, 0, 0);
        var info = new byte[104];
        System.Text.Encoding.ASCII.GetBytes("Intellecat").CopyTo(info, 0);
        System.Text.Encoding.ASCII.GetBytes("3.2.1").CopyTo(info, 68);
        link.SendRaw(BitConverter.GetBytes(SmartASI_MSG_SIGN).Concat(BitConverter.GetBytes(FWUPG_IPFW_INFO | 0x40000000)).Concat(info).ToArray());

        var (ok, error, reply) = await GetResponseAsync<DeviceInfo>(link.Client, new byte[MAX_MSG_SIZE], FWUPG_IPFW_INFO, 1000);
        Assert.True(ok);
        Assert.Equal(ERROR_NONE, error);
        Assert.Equal("Intellecat", reply.PlatformSig.Name);
        Assert.Equal("3.2.1", reply.FirmwareVersion);
        Assert.Equal(0, link.Client.Available);

        // Foreign traffic alone does not count as an answer.
        link.Send(SmartASI_MSG_SIGN, LDR_PROG_STOP | 0x40000000, 0);
        Assert.False(GetResponse(link.Client, LDR_PROG_RUN, 200, out error));
        Assert.Equal(ERROR_NO_RESPONSE, error);
    }

    [Fact]
    public void NoReplyTimesOut()
    {
        using var link = new FakeDevice();
        var watch = Stopwatch.StartNew();
        Assert.False(GetResponse(link.Client, GET_STATUS, 300, out int error));
        Assert.Equal(ERROR_NO_RESPONSE, error);
        Assert.InRange(watch.ElapsedMilliseconds, 250, 2000);
    }
}
