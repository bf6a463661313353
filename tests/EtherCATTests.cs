/*
 * Exercises the EtherCAT session calls and the WinForms tools built on them against a shared
 * controller fixture. The calls covered are slave listing, SDO reads and writes with their abort
 * codes, firmware checking and EoE download, EoE frame layout, network diagnostics counters and
 * ASI slave commands. Every test uses the one Session taken from the fixture, and the Controller
 * collection keeps these tests from running alongside others in it. Tests that switch slave 2 into
 * bootloader mode put it back into firmware mode before they end. ControlContext must be current
 * while a window's async handlers run, so that their continuations are posted to that window's
 * thread.
 */
using System.Net;
using System.Text;
using System.Windows.Forms;
using MelsaVio.Device;
using MelsaVio.Device.Commands;
using MelsaVio.Views;
using Xunit;
using static MelsaVio.Device.Comms;
using static MelsaVio.Tests.TestSupport;

namespace MelsaVio.Tests;

/// <summary>
/// The EtherCAT tools and the network diagnostics against the stand-in controller (three
/// slaves: GX20 at 1, GX20-ZPA at 2, ECIO 4x4 at 3, aliases equal to their positions).
/// </summary>
[Collection("Controller")]
public class EtherCATTests : FolderTest, IClassFixture<StandInController>
{
    /// <summary>
    /// Built by hand rather than taken from a profile: a signed single byte at 0xB001:0. Writing 0
    /// puts slave 2 in bootloader mode and 1 returns it to firmware mode; a write of 5 is refused.
    /// </summary>
    static readonly SdoObject FirmwareMode = new() { Name = "Firmware Mode", Index = 0xB001, SubIndex = 0, Access = AccessType.ReadWrite, BitCount = 8, DataType = ECATDataType.INTEGER8 };
    /// <summary>
    /// One sign set: VerifyFirmware looks for these strings in an image, and Firmware() embeds the
    /// same ones, so its output matches the entry named "GxZPA".
    /// </summary>
    static readonly Session.FirmwareSign[] Signs = [new() { Name = "GxZPA", BootSign = "##BL_SIGN##", RevSign = "GD32++EC30", DateSign = "DCO_HP+EC30", BootKey = "EC30A5A5" }];

    /// <summary>
    /// Shared with every test in the class through the fixture, so slave state one test changes is
    /// seen by the next.
    /// </summary>
    readonly Session session;

    public EtherCATTests(StandInController controller)
    {
        session = controller.Session;
    }

    /// <summary>
    /// Mono's WinForms context posts to the thread of whichever test made the first control; while
    /// this is current, a window's async handlers resume on the window's own thread instead.
    /// </summary>
    sealed class ControlContext : System.Threading.SynchronizationContext, IDisposable
    {
        /// <summary>
        /// The window whose thread receives every posted callback.
        /// </summary>
        readonly Control control;
        /// <summary>
        /// A field initializer runs before the constructor body, so this captures the context that
        /// was current before SetSynchronizationContext(this) replaces it.
        /// </summary>
        readonly System.Threading.SynchronizationContext? previous = Current;

        public ControlContext(Control control)
        {
            this.control = control;
            // Synchronization contexts are per thread, so this and Dispose must run on the same
            // thread.
            SetSynchronizationContext(this);
        }

        public override void Post(System.Threading.SendOrPostCallback d, object? state)
        {
            // Continuations that arrive after the window is disposed are dropped rather than
            // passed to BeginInvoke on a disposed control.
            if (!control.IsDisposed)
                control.BeginInvoke(d, state);
        }

        /// <summary>
        /// A using declaration made after its window is disposed before that window, so the earlier
        /// context is back in place first.
        /// </summary>
        public void Dispose() => SetSynchronizationContext(previous);
    }

    /// <summary>
    /// Builds the same image on every call. Each sign string follows 700 filler bytes and ends in a
    /// NUL, giving 712 + 717 + 731 = 2160 bytes when complete. Passing complete = false leaves out
    /// the boot sign.
    /// </summary>
    static byte[] Firmware(bool complete = true)
    {
        // A fixed seed makes the filler, and so the checksum, the same on every call.
        var random = new Random(9);
        var data = new List<byte>();
        void Add(string text) { var filler = new byte[700]; random.NextBytes(filler); data.AddRange(filler); data.AddRange(Encoding.ASCII.GetBytes(text + "\0")); }
        if (complete)
            Add("##BL_SIGN##");
        // The text after the sign and a space is what VerifyFirmware returns as the version.
        Add("GD32++EC30 V1.06");
        Add("DCO_HP+EC30 2026-12-14 build 7");
        return data.ToArray();
    }

    [Fact]
    public async Task BrowseListsTheSlavesAndAssignsAProfileToTheSelectedOne()
    {
        var list = await session.GetSlaveDescList(1000);
        Assert.NotNull(list);
        Assert.Equal(new uint[] { 0xEC20, 0xEC30, 0xEC44 }, list!.Descriptions.Select(x => x.ProductID));
        Assert.All(list.Descriptions, x => Assert.Equal(0x58Du, x.VendorID));
        Assert.Equal(new byte[] { 1, 2, 3 }, list.Descriptions.Select(x => x.AddressAlias));
        Assert.Equal(new byte[] { 1, 2, 3 }, session.Device.Slaves.OrderBy(x => x.Key).Select(x => x.Value.AliasAddress));

        var project = Project.Create();
        Assert.True(FileManager.NewProject(project, Path.Combine(dir, "browse.vslgx")));
        using var scanner = new NetworkScanner() { ECATSpecs = session.Device.PlatformConfig.ECAT! };
        scanner.Show();
        var grid = Find<DataGridView>(scanner, "gridSlaves");
        // The scan fills the grid asynchronously; Pump waits for it, and the assert that follows
        // reports a timeout as a failure.
        Pump(() => grid.Rows.Count == 3);
        Assert.Equal(3, grid.Rows.Count);
        // Column 2 holds the assigned profile text.
        Assert.All(grid.Rows.Cast<DataGridViewRow>(), row => Assert.Equal("Unassigned", row.Cells[2].Value));

        // Selecting the ZPA row offers the profiles; picking one maps it at the row's address.
        grid.Rows[1].Selected = true;
        var assign = Find<ComboBox>(scanner, "AssignBox");
        assign.SelectedIndex = assign.Items.IndexOf("GX20-ZPA");
        Assert.Equal("GX20-ZPA", project.SlaveLibrary.ECATConfigs[1].Profile);
        Assert.Equal("GX20-ZPA", grid.Rows[1].Cells[2].Value);
        Assert.Equal(System.Drawing.Color.Lime, grid.Rows[1].DefaultCellStyle.BackColor);

        // A profile whose product differs from the scanned slave is shown as invalid.
        grid.Rows[0].Selected = true;
        assign.SelectedIndex = assign.Items.IndexOf("ECIO 4x4");
        Assert.Equal("Invalid Profile (ECIO 4x4)", grid.Rows[0].Cells[2].Value);
        scanner.Close();
    }

    [Fact]
    public async Task SdoWritesAreReadBackAndTheConnectEventsReadTheVersion()
    {
        var accel = SlaveProfile.ProfGX20.ECATProfile!.SdoObjects.Single(x => x.Index == 0xB000 && x.SubIndex == 7);
        // 0 means the slave accepted the write.
        Assert.Equal(0, await session.WriteSdo(1, true, accel, 321));
        // true addresses the slave by position, false by alias; for slave 1 both are 1.
        Assert.Equal((0, 321UL), await session.ReadSdo(1, true, accel));
        // By alias the same slave answers.
        Assert.Equal((0, 321UL), await session.ReadSdo(1, false, accel));

        // The profile's connect events read the version; the firmware mode read needs 0x0110.
        var status = new SlaveStatus();
        // Only the events triggered on Connect are queued, as a new connection would queue them.
        foreach (var dataEvent in SlaveProfile.ProfGX20.DataEvents.Where(x => x.Triggers.Contains(SlaveDataTrigger.Connect)))
            session.QueueEvent(new QueuedSlaveEvent { DataEvent = dataEvent, Session = session, SlaveAddress = 1, Profile = SlaveProfile.ProfGX20, Status = status });
        var until = DateTime.Now.AddSeconds(5);
        while (!status.Dictionary.ContainsKey("Version") && DateTime.Now < until)
            await Task.Delay(20);
        // The extra wait lets any later event finish, so the missing FirmwareMode key shows the
        // read was skipped and not merely still pending.
        await Task.Delay(200);
        // 0x010E is 270, below 0x0110 (272), which is why the firmware mode event does not run.
        Assert.Equal(0x010EUL, status.Dictionary["Version"]);
        Assert.False(status.Dictionary.ContainsKey("FirmwareMode"));
    }

    [Fact]
    public async Task RefusedSdosGiveTheDevicesAbortCode()
    {
        var missing = new SdoObject() { Name = "Missing", Index = 0x1234, SubIndex = 0, Access = AccessType.Read, BitCount = 16, DataType = ECATDataType.INTEGER16 };
        // A refused read returns the device's abort code with a value of 0.
        Assert.Equal((0x06020000, 0UL), await session.ReadSdo(1, true, missing));
        var reset = SlaveProfile.ProfGX20.ECATProfile!.SdoObjects.Single(x => x.Index == 0xB000 && x.SubIndex == 5);
        Assert.Equal((0x06010001, 0UL), await session.ReadSdo(1, true, reset));
        Assert.Equal(0x06090030, await session.WriteSdo(1, true, FirmwareMode, 5));
        // No slave has alias 9.
        Assert.Equal((ERROR_INVALID_DEVICE, 0UL), await session.ReadSdo(9, false, missing));
    }

    [Fact]
    public void SdoViewWritesAValueAndShowsARefusedWriteAsAnError()
    {
        using var view = new SDOInterfaceView(1, SlaveProfile.ProfGX20.ECATProfile);
        // Made after the view and before Show, so the write button's async handler resumes on the
        // view's thread.
        using var context = new ControlContext(view);
        view.Show();
        var grid = Find<DataGridView>(view, "sdoGrid");
        // Rows are keyed by the SdoObject stored in each row's Tag; two objects with the same name
        // would make ToDictionary throw.
        var rows = grid.Rows.Cast<DataGridViewRow>().ToDictionary(row => ((SdoObject)row.Tag).Name);
        var write = Find<Button>(view, "writeButton");

        void Write(DataGridViewRow row, string value)
        {
            grid.CurrentCell = row.Cells[3];
            row.Cells[3].Value = value;
            // Clearing the status first stops the Pump condition from matching text left by an
            // earlier write.
            row.Cells[4].Value = "";
            write.PerformClick();
            // A write that is taken shows "Written", then "OK" from its read-back.
            Pump(() => row.Cells[4].Value is "OK" || (row.Cells[4].Value as string)?.StartsWith("Error") == true);
        }

        var decel = rows["Motor Decel (ms max to 0)"];
        Write(decel, "400");
        Assert.Equal("OK", decel.Cells[4].Value);
        Assert.Equal("400", decel.Cells[3].Value);

        var mode = rows["Firmware Mode"];
        Write(mode, "5");
        // The interpolation prints the code in decimal: 0x06090030 becomes "Error 101253168".
        Assert.Equal($"Error {0x06090030}", mode.Cells[4].Value);
        view.Close();
    }

    [Fact]
    public void ProgrammerListsTheSupportedSlavesWithTheirVersionAndMode()
    {
        using var window = new SlaveProgrammingWindow();
        window.Show();
        var list = Find<ListView>(window, "slaveListView");
        // Waits for both the two list items and the end of the window's background work before
        // reading the colours.
        Pump(() => list.Items.Count == 2 && !window.Busy);
        Assert.Equal(new[] { "P1-R1\nGX20-1.14", "P2-R2\nZPA-1.05" }, list.Items.Cast<ListViewItem>().Select(x => x.Text));
        // The GX20 has no firmware sign, so only the ZPA is programmable.
        Assert.Equal(new[] { System.Drawing.Color.LightGray, System.Drawing.Color.LightGreen }, list.Items.Cast<ListViewItem>().Select(x => x.BackColor));
        window.Close();
    }

    [Fact]
    public async Task FirmwareIsVerifiedAndProgrammedInBootloaderMode()
    {
        // The seven results are: error, message, matched sign, padded image, version, info and
        // checksum.
        var (error, message, sign, padded, version, info, checksum) = session.VerifyFirmware(Signs, Firmware());
        Assert.Equal(ERROR_NONE, error);
        Assert.Equal("GxZPA", sign!.Name);
        Assert.Equal(("V1.06", "2026-12-14 build 7"), (version, info));
        Assert.Equal(0, padded!.Length % 800);
        // With a 2160-byte image the padded length is a multiple of 800, such as 2400, and every
        // added byte is 0xFF.
        Assert.All(padded.Skip(Firmware().Length), b => Assert.Equal(0xFF, b));
        Assert.Equal(FileManager.GetChecksum(padded), checksum);

        // Switch to the bootloader by SDO, flash, and the slave is back in firmware mode.
        Assert.Equal(0, await session.WriteSdo(2, true, FirmwareMode, 0));
        // Reading back 0 confirms bootloader mode before the download starts.
        Assert.Equal((0, 0UL), await session.ReadSdo(2, true, FirmwareMode));
        float progress = 0;
        // The last progress report must be exactly 1.
        Assert.Equal((ERROR_NONE, (string?)null), await session.DownloadEOEFirmware(2, checksum, padded, p => progress = p));
        Assert.Equal(1f, progress);
        // After flashing, the slave reports mode 1 again, so later tests find it in firmware mode.
        Assert.Equal((0, 1UL), await session.ReadSdo(2, true, FirmwareMode));
    }

    [Fact]
    public async Task FilesThatAreNotFirmwareAndBadChecksumsAreRefused()
    {
        // 4000 zero bytes contain no sign at all, so no sign and no padded image come back.
        var (error, message, sign, padded, _, _, _) = session.VerifyFirmware(Signs, new byte[4000]);
        Assert.Equal((ERROR_INVALID_DEVICE, "The file is not firmware for a supported device.", (object?)null, (object?)null), (error, message, (object?)sign, (object?)padded));
        (error, message, _, _, _, _, _) = session.VerifyFirmware(Signs, Firmware(complete: false));
        Assert.Equal((ERROR_FILE_LOAD, "The file is not a complete GxZPA firmware image."), (error, message));

        (_, _, _, padded, _, _, var checksum) = session.VerifyFirmware(Signs, Firmware());
        // A slave in firmware mode takes no image.
        Assert.Equal(FW.CLDR_ERROR_COMMAND_INVALID, (await session.DownloadEOEFirmware(2, checksum, padded!, _ => { })).errorCode);
        Assert.Equal(0, await session.WriteSdo(2, true, FirmwareMode, 0));
        try
        {
            // Flipping the lowest checksum bit is enough for the slave to refuse the image.
            Assert.Equal((ERROR_CHECKSUM_MISMATCH, GetErrorMessage(ERROR_CHECKSUM_MISMATCH)), await session.DownloadEOEFirmware(2, checksum ^ 1, padded!, _ => { }));
        }
        finally
        {
            // Runs even if the assert above fails, so slave 2 is never left in bootloader mode for
            // other tests.
            Assert.Equal(0, await session.WriteSdo(2, true, FirmwareMode, 1));
        }
    }

    [Fact]
    public void EoeFramesCarryTheHeaderChecksumAndAFullPayload()
    {
        var message = new MsgEOE<EOEFirmwarePayload>()
        {
            MsgSign = SmartASI_MSG_SIGN,
            MsgType = (uint)ECATMessage.ECMSG_EOE_FIRMWARE_CONTINUE,
            PhysicalAddress = 2,
            EOESign = 0xEC30A5A5,
            EOEType = 1,
            SequenceID = 3,
            Payload = new EOEFirmwarePayload() { Checksum = 0x12345678, PayloadSize = 5, Payload = [1, 2, 3, 4, 5] },
        };
        using var stream = new MemoryStream();
        using (var writer = new BinaryWriter(stream))
            message.Compile(writer);
        var frame = stream.ToArray();

        // 12 bytes of message header, 14 zero bytes, 20 bytes of EoE fields and an 800-byte
        // payload area: 846 in all, whatever PayloadSize says.
        Assert.Equal(846, frame.Length);
        uint At(int offset) => BitConverter.ToUInt32(frame, offset);
        Assert.Equal((0xAA4321BBu, 0x0CA00352u, 2u), (At(0), At(4), At(8)));
        Assert.All(frame.Skip(12).Take(14), b => Assert.Equal(0, b));   // MACs and EtherType
        Assert.Equal((0xEC30A5A5u, 1u, 3u, 0x12345678u, 5u), (At(26), At(30), At(34), At(38), At(42)));
        // The zero after the five payload bytes shows that the rest of the 800-byte area is filled
        // with zeros.
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 0 }, frame.Skip(46).Take(6));
    }

    [Fact]
    public void DiagnosticsCountsTheTestFramesTheDeviceReports()
    {
        using var diagnostics = new Diagnostics(IPAddress.Loopback, StandInController.Address);
        using var context = new ControlContext(diagnostics);
        diagnostics.Show();
        Find<CheckBox>(diagnostics, "checkBoxUDP").Checked = true;
        Find<CheckBox>(diagnostics, "checkBoxEIP").Checked = true;
        Find<Button>(diagnostics, "StartButton").PerformClick();

        var stats = Find<Label>(diagnostics, "StatsLabel");
        // Finds the label line beginning with "name:", drops that prefix and splits the rest on
        // spaces; "UDP: 120 3" gives ["120", "3"]. A missing line gives an empty array.
        string[] Line(string name) => stats.Text.Split('\n').FirstOrDefault(x => x.StartsWith(name + ":"))?.Substring(name.Length + 1).Split((char[])[' '], StringSplitOptions.RemoveEmptyEntries) ?? [];
        // Gives [0, 0] unless the line has exactly two fields.
        int[] Counts(string name) => Line(name) is [var sent, var dropped] ? [int.Parse(sent), int.Parse(dropped)] : [0, 0];
        // The comms rate is the device's count of requests in its last whole second.
        Pump(() => Counts("UDP")[0] >= 100 && Counts("EIP")[0] >= 100 && Line("Comms Freq") is [not "0"]);
        // Clicked once the counts are reached, before they are checked.
        Find<Button>(diagnostics, "button1").PerformClick();

        // The device counts the frames of both ports (a loaded machine may lose a few), and its
        // comms rate is reported.
        foreach (var name in new[] { "UDP", "EIP" })
        {
            var (sent, dropped) = (Counts(name)[0], Counts(name)[1]);
            Assert.True(sent >= 100, stats.Text);
            // Integer division: 100 sent allows up to 10 dropped.
            Assert.InRange(dropped, 0, sent / 10);
        }
        Assert.True(int.Parse(Line("Comms Freq")[0]) > 0, stats.Text);
        diagnostics.Close();
        // The condition is never true, so this pumps messages until its limit, letting callbacks
        // still queued after the close run.
        Pump(() => false, 1000);
    }

    [Fact]
    public void AsiCommandsAreTakenAsSlaveCommands()
    {
        // Port 0 lets the system pick a free local port.
        using var socket = CreateSocket(IPAddress.Loopback, 0)!;
        int Send(ISlaveCommand command)
        {
            SendMessage(socket, StandInController.Address, command.Compile(), SLAVE_COMMAND);
            // Returns only the error code the response carries; the reply body is not checked.
            GetResponse(socket, SLAVE_COMMAND, 1000, out int error);
            return error;
        }

        Assert.Equal(ERROR_NONE, Send(new ASIChangeAddress(1, 5)));
        // Address 5 is accepted only because the previous command moved the slave there.
        Assert.Equal(ERROR_NONE, Send(new ASIChangeExID1(5, 3)));
        // Address 1 is gone now.
        Assert.Equal(ERROR_INVALID_DEVICE, Send(new ASIChangeExID1(1, 3)));
    }
}
