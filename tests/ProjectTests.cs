using System.Reflection;
using System.Windows.Forms;
using MelsaVio.Device;
using MelsaVio.Ladder;
using MelsaVio.Studio.Windows;
using Xunit;
using static MelsaVio.Tests.TestSupport;

namespace MelsaVio.Tests;

/// <summary>
/// New, open, save, save as and legacy import of projects, through the calls the main
/// window's menus make. Each test works in its own temporary folder and closes the project it
/// leaves active.
/// </summary>
public class ProjectTests : FolderTest
{

    /// <summary>
    /// File > New: the platform the create dialog returns, the project the main window makes for
    /// it, and FileManager.NewProject with the dialog's path.
    /// </summary>
    static bool NewProject(string platformName, string path)
    {
        var create = typeof(MainForm).GetMethod("CreateProject", BindingFlags.NonPublic | BindingFlags.Static)!;
        return FileManager.NewProject((Project)create.Invoke(null, [platformName])!, path);
    }

    [Theory]
    [InlineData("Intellecat")]
    [InlineData("Intellecat256")]
    public void NewProjectHasThePlatformsDefaultContent(string platformName)
    {
        // The name comes from the create dialog, chosen there as a user would.
        using var form = new CreateProjectForm();
        form.Show();
        var comboBox = form.Controls.Find("platformComboBox", true).OfType<ComboBox>().Single();
        comboBox.SelectedItem = PlatformDefinition.Platforms[platformName];
        Assert.Equal(platformName, form.PlatformName);

        var path = Path.Combine(dir, "line.vslgx");
        Assert.True(NewProject(form.PlatformName, path));

        var project = FileManager.ActiveProject!;
        var definition = PlatformDefinition.Platforms[platformName];
        Assert.True(Platform.Create(definition, definition.SupportedVersion, out var platform));
        Assert.True(PlatformDefinition.GetDefaultProject(platform, out var defaultProject));
        Assert.NotSame(defaultProject, project);
        Assert.Equal(platformName, project.Platform.Name);
        Assert.Equal(new XMLProject(defaultProject) { ProjectFormat = project.ProjectFormat }, new XMLProject(project));
        Assert.Equal(path, FileManager.ActiveProjectPath);
        Assert.True(File.Exists(path));
        Assert.False(FileManager.IsNewProject || FileManager.SaveRequired);
    }

    /// <summary>
    /// The create dialog starts with a platform selected; Create without touching the list must
    /// make a project for that platform.
    /// </summary>
    [Fact]
    public void CreateDialogReturnsThePlatformItShows()
    {
        using var form = new CreateProjectForm();
        form.Show();
        var comboBox = form.Controls.Find("platformComboBox", true).OfType<ComboBox>().Single();
        Assert.Equal(comboBox.Text, form.PlatformName);
    }

    [Fact]
    public void SavedProjectOpensUnchanged()
    {
        Assert.True(NewProject("Intellecat256", Path.Combine(dir, "line.vslgx")));
        var project = FileManager.ActiveProject!;
        project.LadderLibrary.Add(new LadderProgram
        {
            Name = "Conveyor",
            Description = "Belt control",
            Rungs = [new Rung
            {
                Comment = "Run the belt",
                Contacts = [
                    new Contact { ContactType = ContactType.NO, RawSource1 = "BIN:1", Comment = "Start button" },
                    new Contact { ContactType = ContactType.Output, Position = 1, RawDestination = "BIN:4", Comment = "Belt motor" },
                ],
            }],
        });
        project.SlaveLibrary.ECATConfigs[2] = new XMLECATConfig(2, 3, "Belt", SlaveProfile.ProfECIO4x4.Name);
        project.Update();
        // Marked changed, as the editors do.
        FileManager.SaveRequired = true;

        // Save, then Save As to a new folder.
        Assert.True(FileManager.SaveProject(FileManager.ActiveProjectPath!));
        var copyPath = Path.Combine(dir, "copies", "line-2.vslgx");
        Assert.True(FileManager.SaveProject(copyPath));
        Assert.Equal(copyPath, FileManager.ActiveProjectPath);
        Assert.False(FileManager.SaveRequired);
        var saved = new XMLProject(project);

        Assert.True(FileManager.OpenProject(copyPath));
        Assert.NotSame(project, FileManager.ActiveProject);
        Assert.Equal(saved, new XMLProject(FileManager.ActiveProject!));
        Assert.Equal(copyPath, FileManager.ActiveProjectPath);
        Assert.False(FileManager.SaveRequired);
    }

    /// <summary>
    /// The explorer's ladder menu and rename: a copy, a delete and a rename each mark the project
    /// changed, and the editor of a ladder that is gone, or that was renamed, is closed; the
    /// renamed ladder then opens once under its new name.
    /// </summary>
    [Fact]
    public void LadderChangesFromTheExplorerAreSavedAndCloseTheirEditors()
    {
        var path = Path.Combine(dir, "line.vslgx");
        var project = Project.Create();
        project.LadderLibrary.Add(new LadderProgram { Name = "Conveyor" });
        Assert.True(FileManager.NewProject(project, path));
        FileManager.CloseProject();
        var form = new MainForm(path);
        try
        {
            form.Show();
            Pump(() => FileManager.ActiveProject != null);
            project = FileManager.ActiveProject!;
            var tree = Find<TreeView>(ProjectExplorer.Instance, "treeView");
            ExplorerNode Select(string ladder)
            {
                Pump(() => tree.Nodes.Find(ladder, true).Length > 0);
                return (ExplorerNode)(tree.SelectedNode = tree.Nodes.Find(ladder, true).Single());
            }
            void Click(string ladder, string item) => Select(ladder).ContextMenuStrip.Items.Cast<ToolStripItem>().Single(x => x.Text == item).PerformClick();
            void Menu(string ladder, string item)
            {
                FileManager.SaveRequired = false;
                Click(ladder, item);
                Assert.True(FileManager.SaveRequired);
            }

            Menu("Conveyor", "Copy");
            var copy = project.LadderLibrary["Conveyor-1"]!;
            var editor = LadderView.GetLadderEditor(project, project.LadderLibrary["Conveyor"]!, true);
            // Closing the confirmation keeps the ladder; Yes deletes it.
            Assert.Single(modals.During(() => Click("Conveyor", "Delete")));
            Assert.NotNull(project.LadderLibrary["Conveyor"]);
            modals.During(() => Menu("Conveyor", "Delete"), DialogResult.Yes);
            Assert.Null(project.LadderLibrary["Conveyor"]);
            Assert.True(editor.IsDisposed);

            editor = LadderView.GetLadderEditor(project, copy, true);
            FileManager.SaveRequired = false;
            Select("Conveyor-1").LabelChange(new NodeLabelEditEventArgs(tree.SelectedNode, "Feeder"));
            Assert.True(FileManager.SaveRequired);
            Assert.True(editor.IsDisposed);
            var renamed = LadderView.GetLadderEditor(project, copy, true);
            Assert.False(LadderView.DisplayedDocuments.ContainsKey("Conveyor-1"));
            Assert.Same(renamed, Assert.Single(LadderView.DisplayedDocuments["Feeder"]).Value);
        }
        finally
        {
            FileManager.SaveRequired = false;
            form.Close();
            form.Dispose();
        }
    }

    /// <summary>
    /// A small legacy project, written with the element and attribute names LegacyProject reads:
    /// one program with a rung of a normally open contact, a timer and an output, and an empty rung.
    /// </summary>
    const string LegacyFile = """
        <?xml version="1.0" encoding="utf-8"?>
        <Project Name="Line">
          <LadderLibrary>
            <Programs Name="Conveyor" Cmt="Belt control" AuRn="true">
              <Rungs Cmt="Run the belt">
                <CTC TYP="0" LVL="0" POS="0" SRC="BIN:2" CMT="Start button" />
                <CTC TYP="3" LVL="0" POS="1" TCT="1" TCI="3" TCP="500" />
                <CTC TYP="2" LVL="0" POS="2" DST="BIN:5" CMT="Belt motor" />
              </Rungs>
              <Rungs Cmt="Spare" />
            </Programs>
          </LadderLibrary>
          <TagDB />
        </Project>
        """;

    [Fact]
    public void LegacyImportConvertsLaddersRungsAndContacts()
    {
        var path = Path.Combine(dir, "line.xml");
        File.WriteAllText(path, LegacyFile);

        Assert.True(FileManager.ImportLegacyProject(path));

        var ladder = FileManager.ActiveProject!.LadderLibrary["Conveyor"]!;
        Assert.Equal(("Belt control", true), (ladder.Description, ladder.AutoRun));
        Assert.Equal(["Run the belt", "Spare"], ladder.Rungs.Select(r => r.Comment));
        var rung = ladder.Rungs[0];
        Assert.Equal([ContactType.NO, ContactType.TC, ContactType.Output], rung.Contacts.Select(c => c.ContactType));
        // Legacy files count from 1, the program from 0.
        Assert.Equal("BIN:1", rung.Contacts[0].RawSource1);
        Assert.Equal((0, 500), (rung.Contacts[1].TCIndex, rung.Contacts[1].TCPreset));
        Assert.Equal("BIN:4", rung.Contacts[2].RawDestination);
        // The import is a new project that no file holds yet.
        Assert.True(FileManager.IsNewProject && FileManager.SaveRequired);
        Assert.Null(FileManager.ActiveProjectPath);

        // A tag is replaced only where its whole name stands, not inside a longer name.
        File.WriteAllText(path, LegacyFile.Replace("<TagDB />", "<TagDB><Tags Nm=\"PE1\" Val=\"BIN:3\" /><Tags Nm=\"PE10\" Val=\"BIN:8\" /></TagDB>").Replace("BIN:2", "PE10"));
        Assert.True(FileManager.ImportLegacyProject(path));
        Assert.Equal("BIN:7", FileManager.ActiveProject!.LadderLibrary["Conveyor"]!.Rungs[0].Contacts[0].RawSource1);
    }

    /// <summary>
    /// The contact comments of a legacy file are part of the imported project, so saving it
    /// keeps them.
    /// </summary>
    [Fact]
    public void LegacyCommentsAreKeptWhenTheImportIsSaved()
    {
        var legacyPath = Path.Combine(dir, "line.xml");
        File.WriteAllText(legacyPath, LegacyFile);
        Assert.True(FileManager.ImportLegacyProject(legacyPath));
        var path = Path.Combine(dir, "line.vslgx");
        Assert.True(FileManager.SaveProject(path));

        Assert.True(FileManager.OpenProject(path));
        var contacts = FileManager.ActiveProject!.LadderLibrary["Conveyor"]!.Rungs[0].Contacts;
        Assert.Equal(["Start button", "", "Belt motor"], contacts.Select(c => c.Comment));
    }

    /// <summary>
    /// Format 0 numbered EtherCAT slaves from 1: opening such a file moves a slave with id 3 at
    /// address 3 to id 2, and a placeholder mapped to slave 3 to slave 2.
    /// </summary>
    [Fact]
    public void FormatZeroFileIsUpgradedOnOpen()
    {
        Assert.True(NewProject("Intellecat", Path.Combine(dir, "new.vslgx")));
        var old = FileManager.ActiveProject!.Copy()!;
        // The main ladder reads input 0 of its first EtherCAT device, E(1).
        old.LadderLibrary.Main.Rungs = [new Rung { Contacts = [new Contact { ContactType = ContactType.NO, RawSource1 = "E(1)-IN:0" }] }];
        old.SlaveLibrary.ECATConfigs[3] = new XMLECATConfig(3, 3, "Belt", SlaveProfile.ProfECIO4x4.Name);
        old.InstanceLibrary.AllInstances[0].ECATPlaceholders = new() { [new PlaceholderIndex(0)] = new SlaveIndex(3) };
        old.ProjectFormat = 0;
        var path = Path.Combine(dir, "old.vslgx");
        File.WriteAllText(path, FileManager.ObjToXML(new XMLProject(old), out _));

        Assert.True(FileManager.OpenProject(path));

        var project = FileManager.ActiveProject!;
        Assert.Equal(1, project.ProjectFormat);
        var slave = Assert.Single(project.SlaveLibrary.MappedECAT);
        Assert.Equal((2, 3, "Belt"), (slave.id, slave.address, slave.Description));
        Assert.Same(slave, project.SlaveLibrary.ECATConfigs[2]);
        Assert.Equal(new SlaveIndex(2), project.InstanceLibrary.AllInstances[0].ECATPlaceholders[new PlaceholderIndex(0)]);
        // The upgrade is not in the file yet.
        Assert.True(FileManager.SaveRequired);
        Assert.Equal(path, FileManager.ActiveProjectPath);
    }

    /// <summary>
    /// Open and legacy import of a missing or broken file show the program's error and keep the
    /// project that was open.
    /// </summary>
    [Theory]
    [InlineData("open", null, "Could not open selected file.")]
    [InlineData("open", "not a project", "Could not open selected file.")]
    [InlineData("import", null, "ERROR: ")]
    [InlineData("import", "<Project><LadderLibrary>", "ERROR: ")]
    public void UnreadableFileKeepsTheOpenProject(string job, string? content, string shownError)
    {
        var current = Path.Combine(dir, "current.vslgx");
        Assert.True(NewProject("Intellecat", current));
        var project = FileManager.ActiveProject;
        var path = Path.Combine(dir, "broken.vslgx");
        if (content != null)
            File.WriteAllText(path, content);

        Assert.False(job == "open" ? FileManager.OpenProject(path) : FileManager.ImportLegacyProject(path));

        Assert.StartsWith(shownError, Assert.Single(modals.Messages));
        Assert.Same(project, FileManager.ActiveProject);
        Assert.Equal(current, FileManager.ActiveProjectPath);
    }

    /// <summary>
    /// A save that cannot be written shows the program's error; the project keeps its file and
    /// stays marked unsaved.
    /// </summary>
    [Fact]
    public void FailedSaveKeepsThePathAndTheUnsavedMark()
    {
        var current = Path.Combine(dir, "current.vslgx");
        Assert.True(NewProject("Intellecat", current));
        FileManager.SaveRequired = true;
        var blocker = Path.Combine(dir, "file");
        File.WriteAllText(blocker, "");

        Assert.False(FileManager.SaveProject(Path.Combine(blocker, "line.vslgx")));

        Assert.StartsWith("Error saving the project", Assert.Single(modals.Messages));
        Assert.Equal(current, FileManager.ActiveProjectPath);
        Assert.True(FileManager.SaveRequired);
    }
}
