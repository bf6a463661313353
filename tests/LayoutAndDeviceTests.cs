using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using MelsaVio.Controls;
using MelsaVio.Device;
using MelsaVio.Ladder;
using Xunit;
using static MelsaVio.Tests.TestSupport;

namespace MelsaVio.Tests;

/// <summary>
/// The conveyor layout (sections, remote devices, interlocks), section init parameters,
/// the device list with its section map and report, and the slave profile editor. Each test opens
/// its own project from a temporary folder and drives the windows the way the program opens them;
/// the modal dialogs they raise are answered from a timer, so no test waits on a user.
/// </summary>
public class LayoutAndDeviceTests : FolderTest
{
    readonly string path;
    /// <summary>
    /// The name typed into the section name dialog, and the rows entered in the init parameter
    /// dialog; the address that dialog made of one outside the instance files.
    /// </summary>
    string? sectionName;
    string[][]? paramRows;
    object? refusedAddress;

    /// <summary>
    /// A project with one section ladder that uses two device placeholders, E(1) and E(2), and an
    /// interlock channel.
    /// </summary>
    const string ProjectXml = """
        <?xml version="1.0" encoding="utf-8"?>
        <Project Format="1">
          <LadderLibrary>
            <Main Name="Main" HdrSz="16">
              <Rungs>
                <CTC TYP="0" SRC1="BIN:1" />
                <CTC TYP="2" POS="6" DST="BIN:2" />
              </Rungs>
            </Main>
            <Ladder Name="Conveyor" HdrSz="16">
              <Rungs>
                <CTC TYP="0" SRC1="E(1)-IN:1" />
                <CTC TYP="2" POS="6" DST="E(2)-OUT:1" />
              </Rungs>
              <Rungs Num="2">
                <CTC TYP="0" SRC1="XLK:1" />
                <CTC TYP="2" POS="6" DST="REG:5.0" />
              </Rungs>
            </Ladder>
          </LadderLibrary>
          <SlaveLibrary>
            <Profiles />
            <ProfileConfigs />
            <JALDANIXSlaves />
            <ASISlaves />
            <ECATSlaves />
          </SlaveLibrary>
          <InstanceLibrary>
            <MainInst Ladder="Main" Name="Main" />
            <Instances />
            <RemoteDevices />
            <Interlocks />
            <RemoteInterlocks />
          </InstanceLibrary>
          <MasterSettings>
            <InitParams />
          </MasterSettings>
        </Project>
        """;

    public LayoutAndDeviceTests()
    {
        modals.Answering = AnswerDialog;
        path = Path.Combine(dir, "line.vslgx");
        File.WriteAllText(path, ProjectXml);
        Assert.True(FileManager.OpenProject(path));
    }

    public override void Dispose()
    {
        foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f is SlaveReport or SlaveEditor).ToArray())
            form.Close();
        // Closing the project closes the layout editor with it.
        base.Dispose();
    }

    static Project Project => FileManager.ActiveProject!;

    static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(owner)!;

    static object? Call(object owner, string name, params object?[] args) =>
        owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(owner, args);

    /// <summary>
    /// A mouse press on the layout's drawing panel at a canvas point.
    /// </summary>
    static void Press(ConveyorLayoutEditor editor, MouseButtons button, Point at) =>
        Call(editor, "drawPanel1_MouseDown", Field<DrawPanel>(editor, "drawPanel1"), new MouseEventArgs(button, 1, at.X, at.Y, 0));

    static void Release(ConveyorLayoutEditor editor, MouseButtons button, Point at) =>
        Call(editor, "drawPanel1_MouseUp", Field<DrawPanel>(editor, "drawPanel1"), new MouseEventArgs(button, 1, at.X, at.Y, 0));

    /// <summary>
    /// A key press while the layout has the focus.
    /// </summary>
    static bool Key(ConveyorLayoutEditor editor, Keys key) =>
        (bool)Call(editor, "ProcessCmdKey", new Message(), key)!;

    static void Click(ConveyorLayoutEditor editor, string name) =>
        Press(editor, MouseButtons.Left, editor.GetInstanceComponent(name).Center);

    /// <summary>
    /// A right click on empty canvas and the menu item with the given text; a section name asked
    /// for by the dialog that follows is answered with <paramref name="name"/>.
    /// </summary>
    void CreateFromMenu(ConveyorLayoutEditor editor, Point at, string item, string? name = null)
    {
        sectionName = name;
        Press(editor, MouseButtons.Right, at);
        var menu = Field<ContextMenuStrip>(editor, "contextMenuCreateInstance");
        var entry = menu.Items.Cast<ToolStripItem>().First(x => x.Text.StartsWith(item));
        menu.Close();
        entry.PerformClick();
    }

    static ConveyorLayoutEditor OpenLayout()
    {
        var editor = IDE.GetInterlockEditorWindow()!;
        Assert.Same(ConveyorLayoutEditor.Instance, editor);
        Application.DoEvents();
        return editor;
    }

    /// <summary>
    /// Sections and a remote device made from the layout's menu, linked by the channel keys and
    /// saved: the file read back holds them, at the place they were put.
    /// </summary>
    [Fact]
    public void SectionsAddedLinkedAndSaved()
    {
        var editor = OpenLayout();
        CreateFromMenu(editor, new Point(200, 100), "Conveyor");
        CreateFromMenu(editor, new Point(400, 100), "Conveyor", "Infeed");
        CreateFromMenu(editor, new Point(200, 300), "Add Remote Device");

        Assert.Equal(new[] { "Main", "Conveyor-1", "Infeed" }, Project.InstanceLibrary.AllInstances.Select(x => x.Name));
        Assert.Equal(new Point(200, 100), editor.GetInstanceComponent("Conveyor-1").Location);
        Assert.Equal(new Point(400, 100), editor.GetInstanceComponent("Infeed").Location);
        var device = Assert.Single(Project.InstanceLibrary.RemoteDevices);
        Assert.Equal(new Point(200, 300), editor.remoteDeviceControls[device].Location);
        // The layout draws them once it gets to paint.
        for (int i = 0; i < 10; i++)
            Application.DoEvents();
        var canvas = Field<DrawPanel>(editor, "drawPanel1").Canvas;
        Assert.NotEqual(Color.White.ToArgb(), canvas.GetPixel(210, 140).ToArgb());
        Assert.Equal(Color.White.ToArgb(), canvas.GetPixel(335, 255).ToArgb());

        // RT of Conveyor-1 to LF of Infeed, then A3 of the device to UP of Conveyor-1.
        // The channel keys are used up by the layout; they reach no menu.
        Click(editor, "Conveyor-1");
        Assert.True(Key(editor, Keys.R));
        Click(editor, "Infeed");
        Assert.True(Key(editor, Keys.L));
        Press(editor, MouseButtons.Left, editor.remoteDeviceControls[device].Center);
        Key(editor, Keys.D3);
        Click(editor, "Conveyor-1");
        Key(editor, Keys.U);

        Assert.True(editor.SaveRequired);
        Assert.True(FileManager.SaveProject(path));
        var saved = new XMLProject(Project).InstanceLibrary;
        FileManager.CloseProject();
        Assert.Null(ConveyorLayoutEditor.Instance);
        Assert.True(FileManager.OpenProject(path));
        Assert.Equal(saved, new XMLProject(Project).InstanceLibrary);

        var library = Project.InstanceLibrary;
        var interlock = Assert.Single(library.Interlocks);
        Assert.Equal(("Conveyor-1", (byte)InterlockChannel.RT, "Infeed", (byte)InterlockChannel.LF), (interlock.Name1, interlock.Channel1, interlock.Name2, interlock.Channel2));
        var remote = Assert.Single(library.RemoteInterlocks);
        Assert.Equal(("Conveyor-1", (byte)InterlockChannel.UP, (byte)InterlockChannel.A3), (remote.LadderInstance.Name, remote.ChannelLocal, remote.ChannelRemote));
        Assert.Same(Assert.Single(library.RemoteDevices), remote.RemoteDevice);
        editor = OpenLayout();
        Assert.Equal(new Point(400, 100), editor.GetInstanceComponent("Infeed").Location);
        Assert.Empty(modals.Messages);
    }

    /// <summary>
    /// A channel holds one link: linking it again moves the link. A section does not link to
    /// itself, and deleting a section or a device takes its links with it.
    /// </summary>
    [Fact]
    public void InterlockLinkingRules()
    {
        var editor = OpenLayout();
        CreateFromMenu(editor, new Point(200, 100), "Conveyor", "A");
        CreateFromMenu(editor, new Point(400, 100), "Conveyor", "B");
        CreateFromMenu(editor, new Point(600, 100), "Conveyor", "C");
        CreateFromMenu(editor, new Point(200, 300), "Add Remote Device");
        var library = Project.InstanceLibrary;
        var device = library.RemoteDevices.Single();

        Click(editor, "A");
        Key(editor, Keys.R);
        Click(editor, "B");
        Key(editor, Keys.L);
        Click(editor, "A");
        Key(editor, Keys.R);
        Click(editor, "C");
        Key(editor, Keys.L);
        var interlock = Assert.Single(library.Interlocks);
        Assert.Equal(("A", "C"), (interlock.Name1, interlock.Name2));
        // So does linking onto a channel that holds a link.
        Click(editor, "B");
        Key(editor, Keys.R);
        Click(editor, "C");
        Key(editor, Keys.L);
        interlock = Assert.Single(library.Interlocks);
        Assert.Equal(("B", "C"), (interlock.Name1, interlock.Name2));

        // The second key on the same section cancels instead of linking.
        Click(editor, "B");
        Key(editor, Keys.U);
        Key(editor, Keys.D);
        Assert.Single(library.Interlocks);

        Click(editor, "B");
        Key(editor, Keys.D0);
        Press(editor, MouseButtons.Left, editor.remoteDeviceControls[device].Center);
        Key(editor, Keys.D1);
        Assert.Single(library.RemoteInterlocks);

        Click(editor, "C");
        Key(editor, Keys.Delete);
        Assert.Empty(library.Interlocks);
        Assert.Null(library["C"]);

        Press(editor, MouseButtons.Left, editor.remoteDeviceControls[device].Center);
        Key(editor, Keys.Delete);
        Assert.Empty(library.RemoteDevices);
        Assert.Empty(library.RemoteInterlocks);
    }

    /// <summary>
    /// A new section with a taken name gets a free one and leaves the old section alone; a copy
    /// gets the "Copy" names; a rename to a taken name is refused with a message, and a rename or
    /// a delete marks the project changed.
    /// </summary>
    [Fact]
    public void DuplicateSectionNames()
    {
        var editor = OpenLayout();
        CreateFromMenu(editor, new Point(200, 100), "Conveyor", "Infeed");
        var infeed = Project.InstanceLibrary["Infeed"]!;
        CreateFromMenu(editor, new Point(400, 100), "Conveyor", "Infeed");
        Assert.Equal(new[] { "Main", "Conveyor-1", "Infeed" }, Project.InstanceLibrary.AllInstances.Select(x => x.Name));
        Assert.Same(infeed, Project.InstanceLibrary["Infeed"]);
        Assert.Equal(new Point(200, 100), editor.GetInstanceComponent("Infeed").Location);

        // A section dragged with the middle button and dropped with Ctrl held leaves a copy.
        foreach (var (name, to) in new[] { ("Infeed", new Point(200, 300)), ("Infeed Copy", new Point(400, 300)) })
        {
            Press(editor, MouseButtons.Middle, editor.GetInstanceComponent(name).Center);
            var keys = (KeyMessageFilter)typeof(IDE).GetField("keyMessageFilter", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)!;
            var ctrl = new Message { Msg = 0x0100, WParam = (IntPtr)Keys.ControlKey };
            keys.PreFilterMessage(ref ctrl);
            try
            {
                Release(editor, MouseButtons.Middle, to);
            }
            finally
            {
                ctrl.Msg = 0x0101;
                keys.PreFilterMessage(ref ctrl);
            }
        }
        Assert.Equal(new[] { "Conveyor-1", "Infeed", "Infeed Copy", "Infeed Copy1" }, Project.InstanceLibrary.SectionInstances.Select(x => x.Name));

        // Rename through the section's own menu.
        sectionName = "Conveyor-1";
        editor.GetInstanceComponent("Infeed").ContextMenu.Items["menuRename"].PerformClick();
        Assert.Equal("Infeed", infeed.Name);
        Assert.EndsWith("Instance with name \"Conveyor-1\" already exists within the project.", Assert.Single(modals.Messages));
        sectionName = "Outfeed";
        FileManager.SaveRequired = false;
        editor.GetInstanceComponent("Infeed").ContextMenu.Items["menuRename"].PerformClick();
        Assert.Equal("Outfeed", infeed.Name);
        Assert.NotNull(editor.GetInstanceComponent("Outfeed"));
        // The rename and a delete from the section's menu are changes to save.
        Assert.True(FileManager.SaveRequired);
        FileManager.SaveRequired = false;
        editor.GetInstanceComponent("Outfeed").ContextMenu.Items["menuDelete"].PerformClick();
        Assert.Null(Project.InstanceLibrary["Outfeed"]);
        Assert.True(FileManager.SaveRequired);
    }

    /// <summary>
    /// The section menu's init parameters: rows entered in the dialog are kept when it closes and
    /// saved with the project; a parameter outside the instance files fails the section's compile.
    /// </summary>
    [Fact]
    public void InitParamsSaved()
    {
        var editor = OpenLayout();
        CreateFromMenu(editor, new Point(200, 100), "Conveyor", "Infeed");
        var rows = new[] { new[] { "REG:5.0", "12", "speed" }, new[] { "XLK:1", "1", "enable" } };
        paramRows = rows;
        editor.GetInstanceComponent("Infeed").ContextMenu.Items["menuEditInitParams"].PerformClick();
        Assert.True(FileManager.SaveRequired);
        Assert.Equal("", refusedAddress);
        Assert.EndsWith("Must enter a valid Instance address.", Assert.Single(modals.Messages));

        Assert.True(FileManager.SaveProject(path));
        FileManager.CloseProject();
        Assert.True(FileManager.OpenProject(path));
        var infeed = Project.InstanceLibrary["Infeed"]!;
        Assert.Equal(rows.Select(x => (x[0], x[1], x[2])), infeed.InitParams.Select(x => (x.Address, x.Value, x.Comment)));
        Project.Update();
        Assert.True(infeed.CreateInstanceConfig(Project, out var config));
        Assert.Equal(2, config.initParamCount);

        infeed.InitParams.Add(new Ladder.XML.XMLLadderValue("E1-IN:1", "1", null));
        Assert.False(infeed.CreateInstanceConfig(Project, out _));
        Assert.EndsWith("Only valid Instance files found within the ladder program can be used for instance Init Params.\n\nInstance: Infeed\nAddress: E1-IN:1", modals.Messages.Last());
    }

    /// <summary>
    /// The device editor opened for a section: devices put in the list, the section's placeholders
    /// mapped to them, OK; the devices then know their section, and the report lists it and writes
    /// it as CSV.
    /// </summary>
    [Fact]
    public void DevicesMappedToSectionsAndReportWritten()
    {
        var infeed = new LadderInstance("Infeed", Project.LadderLibrary["Conveyor"]!, Project.InstanceLibrary);
        Project.Update();
        using var editor = new SlaveEditor(Project, infeed);
        editor.Show();
        // The editor opens on the section's map; the devices are put in the list first.
        var tabs = (TabControl)editor.Controls.Find("tabControl", true).Single();
        Assert.Equal(1, tabs.SelectedIndex);
        tabs.SelectedIndex = 0;
        var list = (DataGridView)editor.Controls.Find("slaveListGrid", true).Single();
        list[0, 0].Value = "GX20";
        list[1, 0].Value = "infeed, left";
        list[0, 2].Value = "ECIO 4x4";
        tabs.SelectedIndex = 1;
        var map = (DataGridView)editor.Controls.Find("slaveMapGrid", true).Single();
        Assert.Equal(new[] { "ECAT-1", "ECAT-2" }, map.Rows.Cast<DataGridViewRow>().Select(x => x.HeaderCell.Value));
        var picker = (DataGridViewComboBoxCell)map[0, 0];
        Assert.Equal(new[] { "GX20", "ECIO 4x4" }, picker.Items.Cast<XMLSlaveConfig>().Select(x => x.Profile));
        // Picked in each row's drop-down, as a user does.
        for (int row = 0; row < 2; row++)
        {
            map.CurrentCell = map[0, row];
            Assert.True(map.BeginEdit(true));
            ((ComboBox)map.EditingControl).SelectedItem = picker.Items[row];
            Assert.True(map.EndEdit());
        }
        ((Button)editor.Controls.Find("okButton", true).Single()).PerformClick();

        Assert.Equal(new[] { (0, 0), (1, 2) }, infeed.ECATPlaceholders.Select(x => ((int)x.Key, (int)x.Value)));
        Assert.Equal(new[] { "GX20", "", "ECIO 4x4" }, Project.SlaveLibrary.ECATConfigs.Take(3).Select(x => x.Profile));
        Assert.Equal(new[] { infeed }, Project.SlaveLibrary.ECATConfigs[2].MappedSections);
        Assert.True(FileManager.SaveRequired);

        using var report = new SlaveReport(Project.SlaveLibrary);
        report.Show();
        var views = report.Controls.OfType<ListView>().ToArray();
        Assert.Equal(new[] { "GX20", "ECIO 4x4" }, report.Controls.OfType<Label>().Select(x => x.Text));
        var csv = Path.Combine(dir, "report.csv");
        var text = CSVHelper.ListViewToCSV(views[0], csv, true);
        Assert.Equal(new[] { "Address,Description,Sections", "1,\"infeed, left\",Infeed" }, File.ReadAllLines(csv));
        Assert.Equal(text, File.ReadAllText(csv));
        Assert.Equal("Address,Description,Sections\n3,,Infeed\n", CSVHelper.ListViewToCSV(views[1], csv, false).Replace("\r", ""));
    }

    /// <summary>
    /// The mapping rules the project keeps on every update: a placeholder that the ladder does not
    /// have, a device slot without a profile and a slot past the 128 EtherCAT addresses are
    /// dropped; a valid mapping stays.
    /// </summary>
    [Fact]
    public void MappingsOutsideTheRangesAreDropped()
    {
        var infeed = new LadderInstance("Infeed", Project.LadderLibrary["Conveyor"]!, Project.InstanceLibrary);
        Project.SlaveLibrary.ECATConfigs[4].Profile = "GX20";
        var map = infeed.ECATPlaceholders;
        map[new PlaceholderIndex(0)] = new SlaveIndex(4);
        map[new PlaceholderIndex(1)] = new SlaveIndex(5);
        map[new PlaceholderIndex(2)] = new SlaveIndex(4);
        Project.Update();
        Assert.Equal(new[] { (0, 4) }, map.Select(x => ((int)x.Key, (int)x.Value)));

        map[new PlaceholderIndex(1)] = new SlaveIndex(200);
        Project.Update();
        Assert.Equal(new[] { (0, 4) }, map.Select(x => ((int)x.Key, (int)x.Value)));
        Assert.Equal(new[] { infeed }, Project.SlaveLibrary.ECATConfigs[4].MappedSections);
    }

    /// <summary>
    /// The network browser's profile editor writes the slave profiles to SlaveProfiles.xml in the
    /// app-data folder when it closes; read back, the file holds the same profiles and tags.
    /// </summary>
    [Fact]
    public void SlaveProfilesSavedAndReadBack()
    {
        var config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
        try
        {
            Assert.StartsWith(dir, FileManager.AppDataPath);
            // The profile editor's dialog is closed as it opens.
            using (var scanner = new NetworkScanner { ECATSpecs = ECATSlaveProtocolSpecs.Default })
                scanner.ButtonEditProfiles_Click(this, EventArgs.Empty);

            var file = Path.Combine(FileManager.AppDataPath, "SlaveProfiles.xml");
            var xml = FileManager.GetXMLObjFromPath<XMLSlaveProfileArray>(file, out var err);
            Assert.Null(err);
            Assert.True(xml!.ConvertFromXML(out var profiles));
            Assert.Equal(SlaveLibrary.SlaveProfiles.Keys.OrderBy(x => x), profiles.Select(x => x.Name).OrderBy(x => x));
            var gx20 = profiles.Single(x => x.Name == "GX20");
            Assert.Equal(SlaveLibrary.SlaveProfiles["GX20"].AddressTags.Select(x => (x.SearchText, x.Type, x.Index, x.Attribute, x.Bitmask)),
                gx20.AddressTags.Select(x => (x.SearchText, x.Type, x.Index, x.Attribute, x.Bitmask)));
            Assert.Empty(modals.Messages);
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
        }
    }

    /// <summary>
    /// Answers the tested windows' own dialogs: the section name dialog and the init parameter
    /// dialog. The rest (the profile editor's dialog, message boxes) are closed by the shared
    /// closer, which keeps the messages' texts.
    /// </summary>
    bool AnswerDialog(Form form)
    {
        if (form is TextDialog dialog)
        {
            if (sectionName != null)
                Field<TextBox>(dialog, "textBox").Text = sectionName;
            Field<Button>(dialog, "okButton").PerformClick();
            return true;
        }
        if (form.Controls.OfType<InitParamEditor>().FirstOrDefault() is { } paramEditor)
        {
            var grid = Field<DataGridView>(paramEditor, "dataGridView");
            foreach (var row in paramRows ?? [])
                grid.Rows.Add(row);
            // The first address typed over with one outside the instance files, then back.
            var first = grid[0, 0].Value;
            foreach (var text in new[] { "E1-IN:1", first })
            {
                grid.CurrentCell = grid[0, 0];
                grid.BeginEdit(true);
                grid.EditingControl.Text = (string)text;
                grid.EndEdit();
                refusedAddress ??= grid[0, 0].Value;
            }
            form.Close();
            return true;
        }
        return false;
    }
}
