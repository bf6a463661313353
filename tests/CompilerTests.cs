using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using MelsaVio.Ladder;
using Xunit;
using static MelsaVio.Tests.TestSupport;

namespace MelsaVio.Tests;

/// <summary>
/// Compiling the project's ladders to C through the program's compiler, and the checks
/// it makes first. Ladders are edited in the ladder editor as a user does: a contact's type is
/// set, then its addresses typed in. Errors are read from the debug window.
/// </summary>
public class CompilerTests : IDisposable
{
    readonly Modals modals = new();
    readonly MainForm main;

    public CompilerTests()
    {
        FileManager.CloseProject();
        // A main window closed by another test in this process takes the tool windows with it;
        // fresh ones take their place, shown by a main window as at start.
        ResetWindows();
        main = new MainForm(null);
        main.Show();
    }

    public void Dispose()
    {
        // Closing the project closes its editors too.
        FileManager.CloseProject();
        main.Close();
        main.Dispose();
        modals.Dispose();
        // The windows are shared by the tests in this process.
        OutputWindow.Instance.Clear();
        DebugWindow.Instance.Clear();
    }

    /// <summary>
    /// File > New on the default platform, with section ladders added to its library.
    /// </summary>
    static Project NewProject(params string[] sections)
    {
        var project = Project.Create();
        FileManager.NewProject(project);
        foreach (var name in sections)
            project.LadderLibrary.Add(new LadderProgram { Name = name });
        return project;
    }

    /// <summary>
    /// Opens the ladder's editor, adds rungs up to the one asked for, sets the type of the contact
    /// at position 1 to 6 (6 is the output) and types the texts into its header fields.
    /// </summary>
    static LadderCommand Edit(Project project, string ladder, int rung, int position, ContactType type, params string[] texts)
    {
        var editor = LadderView.GetLadderEditor(project, project.LadderLibrary[ladder]!, true);
        while (editor.rungList.Count < rung)
            editor.rungList.Add(new LadderRung(editor));
        var ladderRung = editor.rungList[rung - 1];
        ladderRung.OverwriteContact(ladderRung.ladderCommandList.First(c => c.contactData.Position == position), type);
        var command = ladderRung.ladderCommandList.First(c => c.contactData.Position == position);
        if (texts.Length > 0)
            command.HeaderText1 = texts[0];
        if (texts.Length > 1)
            command.HeaderText2 = texts[1];
        if (texts.Length > 2)
            command.HeaderText3 = texts[2];
        return command;
    }

    /// <summary>
    /// Compiles as the Compile menu does. Once the C is written, the binary step starts build.bat
    /// for the Windows PIC32 toolchain, which these machines lack; the compile reports that it
    /// could not start it.
    /// </summary>
    static void CompileToC(Project project) => Compiler.Instance.CompileLadders(project);

    static string WorkingFile(string name) => Path.Combine(FileManager.WorkingPath, name);

    static ListViewItem[] DebugItems => ((ListView)DebugWindow.Instance.Controls.Find("debugListView", true).Single()).Items.Cast<ListViewItem>().ToArray();

    static string[] OutputLines => ((ListView)OutputWindow.Instance.Controls.Find("outputListView", true).Single()).Items.Cast<ListViewItem>().Select(x => x.SubItems[1].Text).ToArray();

    [Fact]
    public void EachLadderIsWrittenAsC()
    {
        var project = NewProject("Conveyor");
        Edit(project, "Main", 1, 1, ContactType.NO, "BIN:1");
        Edit(project, "Main", 1, 6, ContactType.Output, "BIN:4");
        // A random number takes no arguments; the property grid picks the operation.
        var random = Edit(project, "Main", 2, 6, ContactType.Math, "", "", "REG:2");
        TypeDescriptor.GetProperties(random)["UnaryOp"].SetValue(random, "[Random, rand]");
        Edit(project, "Conveyor", 1, 1, ContactType.NC, "TMR:3.DN");
        Edit(project, "Conveyor", 1, 2, ContactType.Compare, "REG:7", "5");
        Edit(project, "Conveyor", 1, 6, ContactType.Move, "REG:7", "FLT:2");
        File.Delete(WorkingFile("Main.c"));
        File.Delete(WorkingFile("Conveyor.c"));

        CompileToC(project);

        Assert.Empty(DebugItems);
        // Each ladder is a function named after its place in the library; addresses are packed
        // down to the lowest indexes.
        var main = File.ReadAllText(WorkingFile("Main.c"));
        Assert.Contains(expectedSubstring: "void Ladder0(LadderInstance* inst)", actualString: main);
        Assert.Contains(expectedSubstring: "rungState = (GetBool(BIN, 0, 0));\n\tSetBool(BIN, 0, 1, rungState);", actualString: main);
        Assert.Contains(expectedSubstring: "rungState = 1;\n\tif(rungState)\n\t\tSetInt(REG, 0, (int)rand());", actualString: main);
        var conveyor = File.ReadAllText(WorkingFile("Conveyor.c"));
        Assert.Contains(expectedSubstring: "void Ladder1(LadderInstance* inst)", actualString: conveyor);
        Assert.Contains(expectedSubstring: "//REG: 7->0", actualString: conveyor);
        Assert.Contains(expectedSubstring: "rungState = (!GetBool(TC, 0, 0) && (GetInt(REG, 0) == 5));\n\tif(rungState)\n\t\tSetFloat(FLT, 0, GetInt(REG, 0));", actualString: conveyor);
        // The toolchain is not there to start: the compile says so and ends.
        Assert.Equal(["Could not start build process", "Build Error."], OutputLines.SkipWhile(x => x != "Could not start build process").Take(2));
    }

    /// <summary>
    /// The error is listed at the contact, nothing of that ladder is written, and double-clicking
    /// the error selects the contact in the ladder's editor.
    /// </summary>
    [Theory]
    [InlineData("REG:300", "Source1 Error: 300 is not a valid Index!")]
    [InlineData("XLK:20", "Source1 Error: [ XLK:20 ]     Invalid Interlock Channel")]
    [InlineData("MOTOR:1", "Source1 Error: MOTOR is not a valid Type!")]
    [InlineData("REG:1", "[ REG:1 ]     The source address is an incompatible type")]
    public void BadAddressIsListedAtItsContact(string address, string error)
    {
        var project = NewProject("Conveyor");
        Edit(project, "Main", 1, 6, ContactType.Output, "BIN:1");
        Edit(project, "Conveyor", 1, 6, ContactType.Output, "BIN:1");
        var bad = Edit(project, "Conveyor", 2, 3, ContactType.NO, address);
        Edit(project, "Conveyor", 2, 6, ContactType.Output, "BIN:2");
        File.Delete(WorkingFile("Conveyor.c"));

        Assert.False(Compiler.Instance.CompileLadders(project));

        Assert.False(File.Exists(WorkingFile("Conveyor.c")));
        var item = Assert.Single(DebugItems);
        Assert.Equal(["", error, "Conveyor", "2", "3", "1"], item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));

        var editor = LadderView.GetLadderEditor(project, project.LadderLibrary["Conveyor"]!);
        editor.SelectedContact = null;
        var list = (ListView)item.ListView;
        item.Selected = true;
        typeof(Control).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(list, [EventArgs.Empty]);
        Assert.Same(bad, editor.SelectedContact);
    }

    /// <summary>
    /// The sections share one RAM limit, 6144 bytes on the default platform at 4 bytes per file
    /// index used. A compile over it stops with the program's message before any C is written;
    /// edits still open in an editor count.
    /// </summary>
    [Fact]
    public void SectionsTogetherMustFitTheRam()
    {
        var project = NewProject("Infeed", "Transfer", "Outfeed", "Sorter");
        Edit(project, "Main", 1, 6, ContactType.Output, "BIN:1");
        // 255 registers and 255 floats: 2040 bytes a section.
        foreach (var section in new[] { "Infeed", "Transfer", "Outfeed" })
            Edit(project, section, 1, 6, ContactType.MoveRange, "REG:0", "FLT:0", "255");
        Edit(project, "Sorter", 1, 6, ContactType.MoveRange, "REG:0", "FLT:0", "3");
        File.Delete(WorkingFile("Sorter.c"));
        Assert.Empty(modals.During(() => CompileToC(project)));
        Assert.True(File.Exists(WorkingFile("Sorter.c")));

        // One more float, on a new rung.
        Edit(project, "Sorter", 2, 6, ContactType.Output, "FLT:5");
        File.Delete(WorkingFile("Sorter.c"));
        var compiled = true;
        var shown = modals.During(() => compiled = Compiler.Instance.CompileLadders(project)).Select(x => x.Text);

        Assert.False(compiled);
        Assert.Equal("Build Error\n\nTotal RAM limit between all instances exceeded.\nTry reducing file indexes used within the Ladders.", Assert.Single(shown));
        Assert.False(File.Exists(WorkingFile("Sorter.c")));
    }

    /// <summary>
    /// A '%' in a ladder name would be expanded by the batch, so the build batch is refused and
    /// the build fails; the file counts of the ladders are worked out all the same.
    /// </summary>
    [Fact]
    public void NameUnsafeForTheBatchIsRefusedAndFilesAreCounted()
    {
        var project = NewProject("Fill%");
        Edit(project, "Main", 1, 1, ContactType.NO, "BIN:40");
        Edit(project, "Main", 1, 2, ContactType.NO, "BIN:3");
        Edit(project, "Main", 1, 3, ContactType.NC, "TMR:2.DN");
        Edit(project, "Main", 1, 4, ContactType.NO, "XLK:1");
        Edit(project, "Main", 1, 6, ContactType.Output, "REG:9.0");
        Edit(project, "Fill%", 1, 6, ContactType.Move, "REG:4", "FLT:8");
        File.Delete(WorkingFile("build.bat"));

        Assert.False(Compiler.Instance.CompileLadders(project));

        Assert.True(File.Exists(WorkingFile("Fill%.c")));
        Assert.False(File.Exists(WorkingFile("build.bat")));
        Assert.False(project.LadderLibrary.Compiled);
        var config = project.LadderLibrary.BinaryConfig!;
        Assert.Equal((0x97320001u, 2u), (config.binaryFormatID, config.LadderCount));
        // Twelve counts a ladder: BIN in 32-bit words, REG, FLT, the three TC views, then XLK at
        // five per channel.
        Assert.Equal([1, 1, 0, 1, 1, 1, 5, 0, 0, 0, 0, 0], config.fileCounts.Take(12).Select(x => (int)x));
        Assert.Equal([0, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0], config.fileCounts.Skip(12).Take(12).Select(x => (int)x));
        Assert.All(config.fileCounts.Skip(24), x => Assert.Equal(0, x));
    }

    /// <summary>
    /// A bitmask typed in an address, in the form the address prints, reads back as the address
    /// built from its parts: the bitmask and no attribute.
    /// </summary>
    [Fact]
    public void BitmaskAddressReadsBackAsItPrints()
    {
        var built = new LogicalAddress(FileScope.Implicit, FileType.REG, 1, bitmask: 5);
        Assert.True(LogicalAddress.TryParse(built.ReconstructAddress(), out var parsed, out _));
        Assert.Equal(built, parsed);
    }
}
