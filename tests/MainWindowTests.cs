using System.Windows.Forms;
using MelsaVio.Ladder;
using Xunit;
using static MelsaVio.Tests.TestSupport;

namespace MelsaVio.Tests;

/// <summary>
/// The program's start. Program.Main builds the main window with the project path from
/// its command line; the window opens that project once it is shown.
/// </summary>
public class MainWindowTests : FolderTest
{

    [Fact]
    public void StartBuildsTheMainWindowAndOpensTheProjectGivenByPath()
    {
        var project = Project.Create();
        project.LadderLibrary.Add(new LadderProgram { Name = "Conveyor1" });
        project.LadderLibrary.Add(new LadderProgram { Name = "Merge" });
        var ladderNames = project.LadderLibrary.Ladders.Select(ladder => ladder.Name).ToArray();
        var path = Path.Combine(dir, "line.vslgx");
        Assert.True(FileManager.NewProject(project, path));
        FileManager.CloseProject();

        var form = new MainForm(path);
        try
        {
            Assert.Same(form, MainForm.Instance);
            Assert.True(form.Controls.Contains(form.dockPanel));
            Assert.Same(form.mainMenu, form.MainMenuStrip);
            Assert.Equal(new[] { "&File", "&View", "&Device", "&Help" }, form.mainMenu.Items.Cast<ToolStripItem>().Select(item => item.Text));
            Assert.Null(FileManager.ActiveProject);

            // The project is opened in OnShown, which comes through the message loop.
            form.Show();
            Pump(() => FileManager.ActiveProject != null);

            Assert.Equal(path, FileManager.ActiveProjectPath);
            Assert.Same(form.dockPanel, ProjectExplorer.Instance.DockPanel);
            Assert.True(ProjectExplorer.Instance.Visible);
            Assert.Same(form.dockPanel, OutputWindow.Instance.DockPanel);

            var tree = ProjectExplorer.Instance.Controls.Find("treeView", true).OfType<TreeView>().Single();
            var laddersNode = tree.Nodes.Find("Ladders", true).Single();
            Assert.Equal(ladderNames, laddersNode.Nodes.Cast<TreeNode>().Select(node => node.Text));
            Assert.EndsWith("line.vslgx", form.Text);
        }
        finally
        {
            // Nothing is left to save, so closing asks nothing.
            FileManager.SaveRequired = false;
            form.Close();
            form.Dispose();
        }
    }
}
