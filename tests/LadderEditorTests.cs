using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using MelsaVio.Ladder;
using Xunit;
using static MelsaVio.Tests.TestSupport;

namespace MelsaVio.Tests;

/// <summary>
/// The ladder editor jobs, run through the editor's own paths (toolbox commands, keys, menus,
/// dialogs) in a main window and on a project made for each test, on the runner's STA thread.
/// </summary>
public class LadderEditorTests : IDisposable
{
	readonly MainForm main;
	readonly Modals modals = new();

	public LadderEditorTests()
	{
		// The tool windows are made once and die with the main window that showed them; a window
		// disposed by an earlier test is dropped so this main window makes a new one.
		ResetWindows();
		main = new MainForm(null);
		main.Show();
	}

	public void Dispose()
	{
		FileManager.CloseProject();
		main.Close();
		main.Dispose();
		modals.Dispose();
	}

	static LadderView OpenEditor(out Project project)
	{
		project = Project.Create();
		FileManager.NewProject(project);
		var view = LadderView.GetLadderEditor(project, project.LadderLibrary.Main, true);
		view.Refresh();
		return view;
	}

	/// <summary>Runs an armed toolbox command the way a click in the editor does.</summary>
	static void Tool(LadderView view, string text)
	{
		var tree = Toolbox.Instance.Controls.Find("toolTreeView", true).OfType<TreeView>().Single();
		var node = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).OfType<ExplorerNode>().Single(n => n.Text == text);
		if (node.OnLadderViewEdit is not null) node.OnLadderViewEdit(view);
		else node.OnNodeClick(null, EventArgs.Empty);
	}

	/// <summary>A key press, after the repaint the editor gets between two user actions.</summary>
	static void Key(LadderView view, Keys keys)
	{
		view.Refresh();
		Call(view, "ProcessCmdKey", new Message(), keys);
	}

	static object Call(object target, string method, params object[] args) =>
		target.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Single(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args);

	static void Click(LadderView view, Point point)
	{
		var e = new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0);
		Call(view, "OnMouseMove", null, e);
		Call(view, "OnMouseDown", null, e);
	}

	static ToolStripMenuItem MenuItem(ToolStrip menu, params string[] path)
	{
		var item = menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == path[0]);
		foreach (var text in path.Skip(1))
			item = item.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
		return item;
	}

	static LadderCommand At(LadderRung rung, int position, int level = 1) =>
		rung.ladderCommandList.Single(c => c.contactData.Position == position && c.contactData.Level == level);

	static void SetProperty(object component, string name, string text)
	{
		var property = TypeDescriptor.GetProperties(component)[name];
		property.SetValue(component, property.Converter.ConvertFromString(text));
	}

	/// <summary>Rung 1: NO BIN:1 then an output to BIN:2; rung 2: Compare REG:1 = 5 then a move to REG:2.</summary>
	static LadderView TwoRungLadder(out Project project)
	{
		var view = OpenEditor(out project);
		view.SelectedRung = view.rungList[0];
		Tool(view, "Insert Rung Below");
		var (first, second) = (view.rungList[0], view.rungList[1]);

		view.SelectedContact = At(first, 1);
		Tool(view, "NO Contact");
		SetProperty(view.SelectedContact, "Address", "bin:1");
		view.SelectedContact = At(first, 6);
		Tool(view, "Output");
		SetProperty(view.SelectedContact, "Address", "BIN:2");

		view.SelectedContact = At(second, 1);
		Tool(view, "Compare");
		SetProperty(view.SelectedContact, "Arg1", "REG:1");
		SetProperty(view.SelectedContact, "Arg2", "5");
		view.SelectedContact = At(second, 6);
		Tool(view, "Move");
		SetProperty(view.SelectedContact, "Source", "REG:1");
		SetProperty(view.SelectedContact, "Destination", "REG:2");
		view.SelectedContact = null;
		return view;
	}

	[Fact]
	public void ToolboxCommandsBuildRungsThatAreSaved()
	{
		var view = TwoRungLadder(out var project);
		var program = project.LadderLibrary.Main;

		// Every coil command of the toolbox replaces the coil in place.
		foreach (var (tool, type) in new[] { ("Move Range", ContactType.MoveRange), ("Math", ContactType.Math), ("Timer/Counter", ContactType.TC), ("Reset Timer/Counter", ContactType.Reset), ("Send Message", ContactType.SendMessage), ("Move", ContactType.Move) })
		{
			view.SelectedContact = At(view.rungList[1], 6);
			Tool(view, tool);
			Assert.Equal(type, At(view.rungList[1], 6).contactData.ContactType);
		}
		view.SelectedContact = At(view.rungList[0], 2);
		Tool(view, "NC Contact");
		SetProperty(view.SelectedContact, "Address", "BIN:3");
		SetProperty(At(view.rungList[1], 6), "Source", "REG:1");
		SetProperty(At(view.rungList[1], 6), "Destination", "REG:4");

		// A rung inserted above the first becomes rung 1 in the view and in the program.
		view.SelectedRung = view.rungList[0];
		Tool(view, "Insert Rung Above");
		Assert.Equal(3, view.rungList.Count);
		Assert.Equal(new[] { 1, 2, 3 }, program.Rungs.Select(r => r.RungNumber));
		Assert.Same(view.rungList[1].rungData, program.Rungs[1]);

		var path = Path.Combine(Path.GetTempPath(), $"ladder-editor-{Guid.NewGuid()}.vslgx");
		try
		{
			// Closing the editor writes it into the program; the project still needs saving.
			view.Close();
			Assert.True(FileManager.SaveRequired);
			Assert.True(FileManager.SaveProject(path));
			Assert.True(FileManager.OpenProject(path));
			var rungs = FileManager.ActiveProject.LadderLibrary.Main.Rungs;
			Assert.Equal(3, rungs.Length);
			Assert.All(rungs[0].Contacts, c => Assert.True(c.IsShort));
			Assert.Equal(new[] { ("BIN:1", ContactType.NO), ("BIN:3", ContactType.NC) }, rungs[1].Contacts.Where(c => !c.IsShort && c.Position < 6).Select(c => (c.RawSource1, c.ContactType)));
			Assert.Equal(("BIN:2", ContactType.Output), rungs[1].Contacts.Where(c => c.Position == 6).Select(c => (c.RawDestination, c.ContactType)).Single());
			Assert.Equal(("REG:1", "5", ContactType.Compare), rungs[2].Contacts.Where(c => c.Position == 1).Select(c => (c.RawSource1, c.RawSource2, c.ContactType)).Single());
			Assert.Equal(("REG:1", "REG:4", ContactType.Move), rungs[2].Contacts.Where(c => c.Position == 6).Select(c => (c.RawSource1, c.RawDestination, c.ContactType)).Single());
		}
		finally
		{
			File.Delete(path);
		}
	}

	[Fact]
	public void KeysCopyPasteMoveDeleteAndEditInPlace()
	{
		var view = TwoRungLadder(out var project);
		var program = project.LadderLibrary.Main;

		// Ctrl+C / Ctrl+V on a rung: the copy goes in below the selected rung.
		view.SelectedRung = view.rungList[0];
		Key(view, Keys.Control | Keys.C);
		Assert.NotNull(FileManager.XMLToObj<MelsaVio.Ladder.XML.XMLRung>(Clipboard.GetText(), out _));
		Key(view, Keys.Control | Keys.V);
		Assert.Equal(3, program.Rungs.Length);
		Assert.Equal("BIN:1", At(view.rungList[1], 1).contactData.RawSource1);
		Assert.Equal(ContactType.Compare, program.Rungs[2].Contacts[0].ContactType);

		// Ctrl+C / Ctrl+V on a contact overwrites the selected one.
		view.SelectedContact = At(view.rungList[2], 1);
		Key(view, Keys.Control | Keys.C);
		view.ContextMenuStrip.Show(view, Point.Empty);
		Assert.Equal((true, false), (MenuItem(view.ContextMenuStrip, "Paste", "Contact").Enabled, MenuItem(view.ContextMenuStrip, "Paste", "Rung").Enabled));
		view.ContextMenuStrip.Close();
		view.SelectedContact = At(view.rungList[0], 2);
		Key(view, Keys.Control | Keys.V);
		Assert.Equal(ContactType.Compare, At(view.rungList[0], 2).contactData.ContactType);

		// Alt+Down moves the rung, in the view and in the program.
		var compareRung = view.rungList[2];
		view.SelectedContact = null;
		view.SelectedRung = view.rungList[1];
		Key(view, Keys.Alt | Keys.Down);
		Assert.Same(compareRung, view.rungList[1]);
		Assert.Same(compareRung.rungData, program.Rungs[1]);

		// Del on a contact leaves a short in its place; on a rung it asks first.
		view.SelectedContact = At(view.rungList[0], 2);
		Key(view, Keys.Delete);
		Assert.True(At(view.rungList[0], 2).IsShort);
		view.SelectedContact = null;
		view.SelectedRung = view.rungList[2];
		Assert.Single(modals.During(() => Key(view, Keys.Delete)));
		Assert.Equal(3, program.Rungs.Length);
		Assert.Single(modals.During(() => Key(view, Keys.Delete), DialogResult.Yes));
		Assert.Equal(2, program.Rungs.Length);

		// Enter edits the selected contact in place; Enter in the box commits address and comment.
		view.SelectedContact = At(view.rungList[0], 1);
		Key(view, Keys.Enter);
		Find<TextBox>(view, "headerEditTextBox").Text = "bin:5";
		Find<TextBox>(view, "commentEditTextBox").Text = "Start button";
		view.QuickEditEnd();
		Assert.Equal(("BIN:5", "Start button"), (At(view.rungList[0], 1).contactData.RawSource1, At(view.rungList[0], 1).Comment));

		// Esc disarms a toolbox command.
		Toolbox.Instance.EditAction = _ => { };
		Key(view, Keys.Escape);
		Assert.Null(Toolbox.Instance.EditAction);
	}

	[Fact]
	public void BranchesAreInsertedByBranchPointsAndDeleted()
	{
		var view = TwoRungLadder(out _);
		var rung = view.rungList[0];
		// As OnActivated does when the editor window becomes active.
		LadderView.ActiveLadderEditor = view;

		// Input branch: from the point before column 1 to the point before column 3.
		Tool(view, "Insert Rung Branch");
		Assert.Equal(EditMode.BranchInsert, view.EditMode);
		var points = rung.GenerateBranchPoints();
		Click(view, Center(points.First(p => p.position == 1)));
		Click(view, Center(points.First(p => p.position == 3)));
		Assert.Equal(EditMode.Default, view.EditMode);
		Assert.Equal(new[] { 1, 2 }, rung.ladderCommandList.Where(c => c.contactData.Level == 2).Select(c => c.contactData.Position));

		// Output branch: one click on the coil's point.
		Tool(view, "Insert Rung Branch");
		Click(view, Center(rung.GenerateBranchPoints().Single(p => p.position == 6)));
		Assert.Equal(2, rung.ladderCommandList.Count(c => c.contactData.Position == 6));

		// Delete > Branch removes the selected branch.
		view.Refresh();
		view.SelectedRung = rung;
		view.selectedBranch = rung.branches.Single(b => b.contacts[0].contactData.Position == 1);
		MenuItem(view.ContextMenuStrip, "Delete", "Branch").PerformClick();
		Assert.False(rung.ladderCommandList.Any(c => c.contactData.Position < 6 && c.contactData.Level == 2));
		Assert.False(rung.rungData.Contacts.Any(c => c.Position < 6 && c.Level == 2));
	}

	static Point Center(BranchPoint point) => new(point.bound.X + point.bound.Width / 2, point.bound.Y + point.bound.Height / 2);

	[Fact]
	public void DescriptionAndPropertyGridEdits()
	{
		var view = TwoRungLadder(out var project);
		var program = project.LadderLibrary.Main;
		var grid = Find<PropertyGrid>(Toolbox.Instance, "propertyGrid");

		// Ladder Description from the context menu, committed like Enter in the box does.
		MenuItem(view.ContextMenuStrip, "Ladder Description").PerformClick();
		Find<TextBox>(view, "commentEditTextBox").Text = "  Conveyor start ";
		view.QuickEditEnd();
		Assert.Equal("Conveyor start", program.Description);

		// Ladder Properties puts the program in the toolbox grid, listed in PropertyOrder order.
		MenuItem(view.ContextMenuStrip, "Ladder Properties").PerformClick();
		Assert.Equal(new[] { "Name", "LadderRungs", "Description" }, TypeDescriptor.GetConverter(grid.SelectedObject).GetProperties(grid.SelectedObject).Cast<PropertyDescriptor>().Select(p => p.Name));
		SetProperty(grid.SelectedObject, "Description", "Pump line");
		Assert.Equal("Pump line", program.Description);

		// Selecting a command shows it in the grid; its values are edited there.
		view.SelectedContact = At(view.rungList[1], 6);
		Tool(view, "Math");
		Assert.Same(view.SelectedContact, grid.SelectedObject);
		Assert.Equal(new[] { "UnaryOp", "Arg1", "BinaryOp", "Arg2", "Destination" }, TypeDescriptor.GetConverter(grid.SelectedObject).GetProperties(grid.SelectedObject).Cast<PropertyDescriptor>().Take(5).Select(p => p.Name));
		var binaryOp = TypeDescriptor.GetProperties(grid.SelectedObject)["BinaryOp"];
		var add = binaryOp.Converter.GetStandardValues().Cast<object>().Select(v => binaryOp.Converter.ConvertToString(v)).Single(v => v.Contains("+"));
		SetProperty(grid.SelectedObject, "BinaryOp", add);
		SetProperty(grid.SelectedObject, "Arg1", "REG:1");
		SetProperty(grid.SelectedObject, "Arg2", "REG:3");
		SetProperty(grid.SelectedObject, "Destination", "REG:2");
		Assert.Equal(((int)MathBinOp.Add, "REG:3"), (view.SelectedContact.contactData.MathBOP, view.SelectedContact.contactData.RawSource2));
		Assert.True(view.SelectedContact.Valid);
	}

	[Fact]
	public void FindAndReplace()
	{
		var view = TwoRungLadder(out var project);
		Key(view, Keys.Control | Keys.F);
		var dialog = FindDialog.Instance;
		try
		{
			dialog.findComboBox.Text = "reg:1";
			Find<Button>(dialog, "findNextButton").PerformClick();
			Assert.Same(At(view.rungList[1], 1), view.SelectedContact);
			Find<Button>(dialog, "findNextButton").PerformClick();
			Assert.Same(At(view.rungList[1], 6), view.SelectedContact);

			Find<ComboBox>(dialog, "replaceComboBox").Text = "REG:7";
			modals.During(() => Find<Button>(dialog, "replaceAllButton").PerformClick(), DialogResult.OK);
			var program = project.LadderLibrary.Main;
			view.Save();
			Assert.Equal(("REG:7", "REG:7"), (program.Rungs[1].Contacts.Single(c => c.Position == 1).RawSource1, program.Rungs[1].Contacts.Single(c => c.Position == 6).RawSource1));
			Assert.True(modals.During(() => Find<Button>(dialog, "findNextButton").PerformClick(), DialogResult.OK).Any(x => x.Caption.StartsWith("Find")));
		}
		finally
		{
			dialog.Close();
		}
	}

	[Fact]
	public void PrintPreviewRendersTheRungs()
	{
		var view = TwoRungLadder(out _);
		modals.During(() => MenuItem(view.ContextMenuStrip, "Print &Preview").PerformClick(), DialogResult.OK);
		var document = Assert.Single(modals.Previews);

		// No printer here: the page is drawn the way the preview draws it, onto an image.
		using var page = new Bitmap(850, 1100);
		using var graphics = Graphics.FromImage(page);
		var args = new System.Drawing.Printing.PrintPageEventArgs(graphics, new Rectangle(20, 50, 780, 1020), new Rectangle(0, 0, 850, 1100), document.DefaultPageSettings);
		Call(document, "OnPrintPage", args);
		Assert.False(args.HasMorePages);
		Assert.True(Enumerable.Range(0, 400).Any(y => page.GetPixel(100, 150 + y).ToArgb() != Color.White.ToArgb()));
	}

	[Fact]
	public void CrossReferenceFiltersByProgramAndFileType()
	{
		var view = TwoRungLadder(out var project);
		view.Save();
		var pump = new LadderProgram { Name = "Pump" };
		pump.Rungs[0].Contacts[0] = new Contact { ContactType = ContactType.NO, Position = 1, RawSource1 = "REG:9" };
		project.LadderLibrary.Add(pump);

		var window = CrossRefWindow.GetCrossRefWindow(null, true);
		try
		{
			Assert.Same(window, CrossRefWindow.GetCrossRefWindow(null));
			var files = Find<ListView>(window, "fileUsageListView");
			var references = Find<ListView>(window, "rungReferenceListView");
			string Usage() => string.Join("; ", files.Items.Cast<ListViewItem>().OrderBy(i => i.Text).Select(i => $"{i.Text}: {i.SubItems[1].Text}"));

			Assert.Equal("BIN: 1, 2; REG: 1, 2, 9", Usage());
			var programs = (ToolStripComboBox)((ToolStrip)window.Controls.Find("toolStrip1", true).Single()).Items["ladderProgramCombobox"];
			var types = (ToolStripComboBox)((ToolStrip)window.Controls.Find("toolStrip1", true).Single()).Items["fileTypeCombobox"];

			programs.SelectedItem = project.LadderLibrary.Main;
			Assert.Equal("BIN: 1, 2; REG: 1, 2", Usage());
			types.SelectedItem = FileType.REG;
			Assert.Equal("REG: 1, 2", Usage());
			Assert.Equal(new[] { "REG:1", "REG:1", "REG:2" }, references.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(t => t));

			programs.SelectedIndex = 0;
			Assert.Equal("REG: 1, 2, 9", Usage());
		}
		finally
		{
			window.Close();
		}
	}

	[Fact]
	public void OutputAndDebugWindowsCopyAndClear()
	{
		OpenEditor(out _);
		var output = OutputWindow.Instance;
		output.Write(Compiler.INFO("Build Started...\nBuild Success."));
		output.Display();
		var outputList = Find<ListView>(output, "outputListView");
		Assert.Equal(2, outputList.Items.Count);
		outputList.Items[1].Selected = true;
		MenuItem(outputList.ContextMenuStrip, "Copy").PerformClick();
		Assert.Equal("Build Success." + Environment.NewLine, Clipboard.GetText());
		MenuItem(outputList.ContextMenuStrip, "Clear").PerformClick();
		Assert.Empty(outputList.Items);

		var debug = DebugWindow.Instance;
		debug.WriteLine(Compiler.ERROR("Address 'REG:300' is invalid!"));
		debug.Display();
		var debugList = Find<ListView>(debug, "debugListView");
		debugList.Items[debugList.Items.Count - 1].Selected = true;
		MenuItem(debugList.ContextMenuStrip, "Copy").PerformClick();
		Assert.True(Clipboard.GetText().Contains("Address 'REG:300' is invalid!"));
		debug.Clear();
		Assert.Empty(debugList.Items);
	}

	[Fact]
	public void OnlyFittingCommandsGoWhereTheyAreInserted()
	{
		var view = TwoRungLadder(out _);
		var rung = view.rungList[0];

		// Coil commands stay out of the contact columns and contacts out of the coil column.
		view.SelectedContact = At(rung, 3);
		Tool(view, "Output");
		Assert.True(At(rung, 3).IsShort);
		view.SelectedContact = At(rung, 6);
		Tool(view, "NO Contact");
		Assert.Equal(ContactType.Output, At(rung, 6).contactData.ContactType);

		// A copied coil is not pasted over a contact.
		view.SelectedContact = At(rung, 6);
		Key(view, Keys.Control | Keys.C);
		view.SelectedContact = At(rung, 3);
		Key(view, Keys.Control | Keys.V);
		Assert.True(At(rung, 3).IsShort);

		// Shorts are not deleted, and a branch must end after it starts.
		Assert.Equal(6, rung.ladderCommandList.Count);
		rung.DeleteContact(At(rung, 3));
		rung.AddNewInputBranch(new BranchPoint(1, 3, 1, 0), new BranchPoint(1, 2, 1, 0));
		Assert.Equal(6, rung.ladderCommandList.Count);
	}

	[Fact]
	public void InvalidValuesAreRefused()
	{
		var view = TwoRungLadder(out _);
		LadderCommand Coil(string tool)
		{
			view.SelectedContact = At(view.rungList[1], 6);
			Tool(view, tool);
			return view.SelectedContact;
		}

		var timer = Coil("Timer/Counter");
		SetProperty(timer, "ID", "3");
		SetProperty(timer, "ID", "-1");
		SetProperty(timer, "Type", "Hourglass");
		Assert.Equal((3, "TC:3.AC", 1), (timer.contactData.TCIndex, timer.contactData.RawDestination, timer.contactData.TCType));

		var moveRange = Coil("Move Range");
		SetProperty(moveRange, "Count", "0");
		moveRange.HeaderText3 = "many";
		Assert.Equal(1, moveRange.contactData.RangeSize);

		var sendMessage = Coil("Send Message");
		SetProperty(sendMessage, "Count", "5");
		Assert.Equal(2, sendMessage.contactData.RangeSize);

		var output = Coil("Output");
		SetProperty(output, "OutputType", "Latch");
		SetProperty(output, "OutputType", "Explode");
		Assert.Equal((int)OpCode.LATCH_OPCODE, output.contactData.OpCode);

		// An address that does not parse is kept as typed but leaves the command invalid.
		SetProperty(output, "Address", "NOWHERE:1");
		Assert.False(output.Valid);
		Assert.Null(output.Dest);
	}
}
