using System.Reflection;
using System.Windows.Forms;
using MelsaVio.Ladder;
using Xunit;

namespace MelsaVio.Tests;

/// <summary>
/// Issue 4: the program's start. Program.Main builds the main window with the project path from
/// its command line; the window opens that project once it is shown.
/// </summary>
public class MainWindowTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "melsavio-tests-" + Guid.NewGuid().ToString("N"));
    readonly System.Threading.Timer dialogCloser;

    public MainWindowTests()
    {
        Directory.CreateDirectory(dir);
        // A message box waits forever under Xvfb; one that comes up anyway is closed, and the
        // test then fails on what the window shows.
        dialogCloser = new(_ =>
        {
            try
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                    box.BeginInvoke(() => box.Close());
            }
            catch (Exception) { }
        }, null, 100, 100);
    }

    public void Dispose()
    {
        dialogCloser.Dispose();
        FileManager.CloseProject();
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// The windows the program makes once (the main window, the tool windows) are disposed with a
    /// main window that closes; the next test in this process gets new ones.
    /// </summary>
    static void DropClosedWindows()
    {
        if (IDE.ApplicationForm?.IsDisposed == true)
            IDE.ApplicationForm = null;
        foreach (var type in typeof(MainForm).Assembly.GetTypes().Where(type => typeof(Control).IsAssignableFrom(type) && !type.ContainsGenericParameters))
        {
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!field.IsInitOnly && !field.IsLiteral && field.GetValue(null) is Control { IsDisposed: true })
                    field.SetValue(null, null);
            }
        }
    }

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
        DropClosedWindows();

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
            var until = DateTime.Now.AddSeconds(10);
            while (FileManager.ActiveProject == null && DateTime.Now < until)
                Application.DoEvents();
            Application.DoEvents();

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
            DropClosedWindows();
        }
    }
}
