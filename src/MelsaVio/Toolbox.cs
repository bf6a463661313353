/*
 * Dockable tool window that lets the user choose ladder-editing tools from a tree and edit the
 * selected object in a property grid. The constructor builds three category nodes with tool nodes
 * under them, each tool carrying a delegate that takes a LadderView and overwrites the selected
 * contact or inserts a rung. A left click on a tool stores that delegate in EditAction and the
 * node's FunctionType tag in ActionType, switching the cursor to a cross; Escape, or a click on a
 * node without a delegate, sets EditAction to null, which clears the tree selection and resets
 * ActionType and the cursor. The branch tool works differently: it switches the active ladder
 * editor into BranchInsert mode as soon as it is clicked.
 */
using MelsaVio.Device;
using MelsaVio.Ladder;
using static MelsaVio.Ladder.LadderCommand;

namespace MelsaVio;

public partial class Toolbox : ToolWindow
{
	/// <summary>
	/// Set by the constructor, so it always refers to the most recently built Toolbox; static
	/// callers such as ProcessCmdKey reach the editor state through it. Instance builds the first
	/// one on first use.
	/// </summary>
	private static Toolbox instance = null;

	private static Dictionary<ContactType, TreeNode> AllContactNodeTools = new();

	/// <summary>
	/// Backing field for EditAction; null means no tool is armed.
	/// </summary>
	private LadderViewEventHandler editAction = null;

	public ContactType selectedContactType = ContactType.NO;

	public static Toolbox Instance => instance ??= new();
	public FunctionType ActionType { get; private set; } = FunctionType.NONE;

	public LadderViewEventHandler EditAction
	{
		get => editAction;
		// Every assignment asks the active ladder editor to redraw, whether a tool is being armed
		// or cleared, and the cursor follows the new value: a cross while a tool is armed, the
		// default otherwise.
		set
		{
			if (value == null)
			{
				// The editAction just got cancelled, so deselect the toolTreeView selected node.
				toolTreeView.SelectedNode = null;
				ActionType = FunctionType.NONE;
				Invalidate();
			}
			if (LadderView.ActiveLadderEditor != null)
			{
				LadderView.ActiveLadderEditor.Redraw = true;
			}
			editAction = value;
			Cursor = value != null ? System.Windows.Forms.Cursors.Cross : System.Windows.Forms.Cursors.Default;
		}
	}

	private List<Icon> iconList = new List<Icon>();

	// Main categories
	private ExplorerNode inputContactsNode, outputContactsNode, rungsNode;

	// NO iCommand
	private ExplorerNode contactNode_NO, contactNode_NC, contactNode_Compare;

	// NC iCommand
	private ExplorerNode contactNode_Output, contactNode_Move, contactNode_MoveRange, contactNode_Math, contactNode_Timer, contactNode_Reset, contactNode_SendMessage;

	// Rung types
	private ExplorerNode rungNode_InsertAbove, rungNode_InsertBelow, rungNode_InsertBranch;

	/// <summary>
	/// Bold version of the form's font, shared by the three category nodes so they stand out from
	/// the tool nodes.
	/// </summary>
	private Font categoryFont;

	/// <summary>
	/// Guards OnLoad so that base.OnLoad, and with it the Load event, runs only the first time the
	/// window loads.
	/// </summary>
	private bool loaded = false;

	public Toolbox()
	{
		// InitializeComponent must run first, because everything below uses toolTreeView and
		// propertyGrid, which it creates.
		InitializeComponent();
		toolTreeView.NodeMouseClick += this.NodeClick;
		// The tree gets its own 16x16, 32-bit ImageList; the ExplorerNode constructors below
		// receive a key and a resource image for each node.
		toolTreeView.ImageList = new ImageList { ImageSize = new(16, 16), ColorDepth = ColorDepth.Depth32Bit };

		categoryFont = new Font(Font, FontStyle.Bold);

		// Inserting Category Nodes (Only, no objects under categories).
		inputContactsNode = new ExplorerNode("superlogic_blank_icon", Properties.Resources.blank, toolTreeView)
		{
			NodeFont = categoryFont,
			Text = this.Name = "Input Contacts    ",
			BackColor = Color.LightGreen,
		};
		// Category nodes get no OnLadderViewEdit, so in NodeClick a click on one of them clears
		// EditAction rather than arming a tool.
		outputContactsNode = new ExplorerNode("superlogic_blank_icon", Properties.Resources.blank, toolTreeView)
		{
			NodeFont = categoryFont,
			BackColor = Color.LightGreen,
			Text = this.Name = "Output Coils    ",
		};
		rungsNode = new ExplorerNode("superlogic_blank_icon", Properties.Resources.blank, toolTreeView)
		{
			NodeFont = categoryFont,
			BackColor = Color.LightGreen,
			Text = this.Name = "Rung  ",
		};

		// Inserting objects under categories.
		contactNode_NO = new ExplorerNode("superlogic_NO_contact", Properties.Resources.NOContact, inputContactsNode)
		{
			Text = "NO Contact",
			OnLadderViewEdit = (OnNodeSelected_NO),
			ContextMenuStrip = new HelpContextMenu("40_NormallyOpenCommand.htm"),
			Tag = FunctionType.INPUT
		};

		contactNode_NC = new ExplorerNode("superlogic_NC_contact", Properties.Resources.NCContact, inputContactsNode)
		{
			Text = "NC Contact",
			OnLadderViewEdit = (OnNodeSelected_NC),
			ContextMenuStrip = new HelpContextMenu("41_NormallyClosedCommand.htm"),
			Tag = FunctionType.INPUT
		};

		contactNode_Compare = new ExplorerNode("superlogic_compare_contact", Properties.Resources.Compare, inputContactsNode)
		{
			Text = "Compare",
			OnLadderViewEdit = (OnNodeSelected_Compare),
			ContextMenuStrip = new HelpContextMenu("42_CompareCommand.htm"),
			Tag = FunctionType.INPUT
		};

		contactNode_Output = new ExplorerNode("superlogic_output_contact", Properties.Resources.OutputContact, outputContactsNode)
		{
			Text = "Output",
			OnLadderViewEdit = (OnNodeSelected_Output),
			ContextMenuStrip = new HelpContextMenu("44_OutputCommand.htm"),
			Tag = FunctionType.OUTPUT
		};

		contactNode_Move = new ExplorerNode("superlogic_move_contact", Properties.Resources.Move, outputContactsNode)
		{
			Text = "Move",
			OnLadderViewEdit = (OnNodeSelected_Move),
			ContextMenuStrip = new HelpContextMenu("46_MoveCommand.htm"),
			Tag = FunctionType.OUTPUT
		};

		contactNode_MoveRange = new ExplorerNode("superlogic_move_range_contact", Properties.Resources.Move, outputContactsNode)
		{
			Text = "Move Range",
			OnLadderViewEdit = (OnNodeSelected_MoveRange),
			ContextMenuStrip = new HelpContextMenu("47_MoveRangeCommand.htm"),
			Tag = FunctionType.OUTPUT
		};

		contactNode_Math = new ExplorerNode("superlogic_math_contact", Properties.Resources.calculator, outputContactsNode)
		{
			Text = "Math",
			OnLadderViewEdit = (OnNodeSelected_Math),
			ContextMenuStrip = new HelpContextMenu("48_MathCommand.htm"),
			Tag = FunctionType.OUTPUT
		};

		contactNode_Timer = new ExplorerNode("superlogic_TC_contact", Properties.Resources.Clock, outputContactsNode)
		{
			Text = "Timer/Counter",
			OnLadderViewEdit = (OnNodeSelected_TimerCounter),
			ContextMenuStrip = new HelpContextMenu("45_TimerCounterCommand.htm"),
			Tag = FunctionType.OUTPUT
		};

		contactNode_Reset = new ExplorerNode("superlogic_reset_contact", Properties.Resources.Reset, outputContactsNode)
		{
			Text = "Reset Timer/Counter",
			OnLadderViewEdit = (OnNodeSelected_Reset),
			ContextMenuStrip = new HelpContextMenu("49_ResetCommand.htm"),
			Tag = FunctionType.OUTPUT
		};

		contactNode_SendMessage = new ExplorerNode("superlogic_send_message_contact", Properties.Resources.Mail, outputContactsNode)
		{
			Text = "Send Message",
			OnLadderViewEdit = (OnNodeSelected_SendMessage),
			ContextMenuStrip = new HelpContextMenu("50_SendMessageCommand.htm"),
			Tag = FunctionType.OUTPUT
		};

		// Rung nodes have no Tag, so arming one of them sets ActionType to the default value of
		// FunctionType.
		rungNode_InsertAbove = new ExplorerNode("superlogic_insert_rung_above", Properties.Resources.RungAbove, rungsNode)
		{
			Text = "Insert Rung Above",
			OnLadderViewEdit = (OnNodeSelected_RungInsertAbove),
			ContextMenuStrip = new HelpContextMenu("8_LadderEditor.htm"),
		};

		rungNode_InsertBelow = new ExplorerNode("superlogic_insert_rung_below", Properties.Resources.RungBelow, rungsNode)
		{
			Text = "Insert Rung Below",
			OnLadderViewEdit = (OnNodeSelected_RungInsertBelow),
			ContextMenuStrip = new HelpContextMenu("8_LadderEditor.htm"),
		};

		// This node sets OnNodeClick rather than OnLadderViewEdit, so clicking it acts at once and
		// leaves EditAction null instead of arming a tool.
		rungNode_InsertBranch = new ExplorerNode("superlogic_insert_branch", Properties.Resources.RungBranch, rungsNode)
		{
			Text = "Insert Rung Branch",
			OnNodeClick = OnNodeSelected_RungInsertBranch,
			ContextMenuStrip = new HelpContextMenu("8_LadderEditor.htm"),
		};

		propertyGrid.CommandsVisibleIfAvailable = true;
		// Categorized without the alphabetical sort keeps the PropertyOrder order of PropertySorter.
		propertyGrid.PropertySort = PropertySort.Categorized;

		DoubleBuffered = true;
		toolTreeView.ExpandAll();
		// The static reference is assigned only at the end of the constructor, once the tree and
		// grid are fully built.
		instance = this;
	}

	protected override void OnLoad(EventArgs e)
	{
		if (loaded)
			return;

		loaded = true;

		base.OnLoad(e);
	}

	protected override void OnDeactivate(EventArgs e)
	{
		toolTreeView.SelectedNode = null;
		base.OnDeactivate(e);
	}

	/// <summary>
	/// Activating the toolbox ends any quick edit in progress on every displayed ladder document
	/// before the window activates.
	/// </summary>
	protected override void OnActivated(EventArgs e)
	{
		foreach (var documents in LadderView.DisplayedDocuments.Values)
		{
			foreach (var document in documents.Values)
			{
				document.QuickEditEnd(false, false);
			}
		}

		base.OnActivated(e);
	}

	/// <summary>
	/// Sets the propertyGrid.SelectedObject property. '<paramref name="enable"/>' determines whether the input is clickable (Editable).
	/// </summary>
	/// <param name="selectedObject"></param>
	/// <param name="enable"></param>
	public void SetSelectedObject(object selectedObject, bool enable)
	{
		// The object is kept in SelectedObject as well as the grid; with enable set to false the
		// grid still shows its values but cannot be edited.
		SelectedObject = selectedObject;
		propertyGrid.SelectedObject = selectedObject;
		propertyGrid.Enabled = enable;
		propertyGrid.ExpandAllGridItems();
	}

	public void DeselectObject()
	{
		// Clearing the object also disables the grid.
		SelectedObject = null;
		propertyGrid.SelectedObject = null;
		propertyGrid.Enabled = false;
		propertyGrid.ExpandAllGridItems();
	}

	public object SelectedObject { get; private set; }

	private void toolTreeView_AfterSelect(object sender, TreeViewEventArgs e)
	{
		// This is required to call OnDeactivate if the clicked node is deselected.
		// This is due MouseClick has been subscribed to only parent nodes, sub-nodes are not affected.
		// This makes sure Edit Mode is cancelled if an invalid Toolbox node is selected by the user.
		if (EditAction == null)
		{
			OnDeactivate(new EventArgs());
		}
	}

	private void toolTreeView_MouseClick(object sender, MouseEventArgs e)
	{
	}

	private void NodeClick(object sender, TreeNodeMouseClickEventArgs e)
	{
		// Only left clicks on ExplorerNode items count; right clicks are left to the node's help
		// context menu.
		if (e.Button != MouseButtons.Left || e.Node is not ExplorerNode item)
			return;

		// BranchInsert is cancelled before the node's own OnNodeClick runs, so choosing any other
		// tool leaves branch mode, while the branch node's handler turns it straight back on.
		if (LadderView.ActiveLadderEditor?.EditMode == EditMode.BranchInsert)
		{
			LadderView.ActiveLadderEditor.EditMode = EditMode.Default;
		}

		item.OnNodeClick?.Invoke(sender, e);

		if (item.OnLadderViewEdit == null)
		{
			EditAction = null;
			ActionType = FunctionType.NONE;
		}
		else
		{
			EditAction = item.OnLadderViewEdit;
			// A node whose Tag is not a FunctionType yields the type's default value rather than
			// throwing.
			ActionType = (item.Tag as FunctionType?).GetValueOrDefault();
		}
	}

	protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
	{
		// The key code is masked out of keyData, so Escape is recognised with any modifier held,
		// e.g. Shift+Escape. The key is always passed on to the base class afterwards.
		if ((keyData & Keys.KeyCode) == Keys.Escape)
		{
			if (Toolbox.Instance?.EditAction != null)
			{
				this.Cursor = System.Windows.Forms.Cursors.Default;
				// Cursor.Current is reset as well as the form's Cursor, so the default cursor
				// shows at once instead of after the next cursor update.
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				Toolbox.Instance.EditAction = null;
			}
			if (LadderView.ActiveLadderEditor?.EditMode == EditMode.BranchInsert)
			{
				LadderView.ActiveLadderEditor.EditMode = EditMode.Default;
			}
		}
		return base.ProcessCmdKey(ref msg, keyData);
	}

	/// <summary>
	/// All the contact handlers follow one pattern: nothing happens without a selected contact or a
	/// selected rung; otherwise the selected rung overwrites that contact with the handler's
	/// ContactType.
	/// </summary>
	private void OnNodeSelected_NO(LadderView ladderView)
	{
		if (ladderView.SelectedContact == null)
		{
			return;
		}
		ladderView.SelectedRung?.OverwriteContact(ladderView.SelectedContact, ContactType.NO);
	}

	private void OnNodeSelected_NC(LadderView ladderView)
	{
		if (ladderView.SelectedContact == null)
		{
			return;
		}
		ladderView.SelectedRung?.OverwriteContact(ladderView.SelectedContact, ContactType.NC);
	}

	private void OnNodeSelected_Compare(LadderView ladderView)
	{
		if (ladderView.SelectedContact == null)
		{
			return;
		}
		ladderView.SelectedRung?.OverwriteContact(ladderView.SelectedContact, ContactType.Compare);
	}

	private void OnNodeSelected_Output(LadderView ladderView)
	{
		if (ladderView.SelectedContact == null)
		{
			return;
		}
		ladderView.SelectedRung?.OverwriteContact(ladderView.SelectedContact, ContactType.Output);
	}

	private void OnNodeSelected_TimerCounter(LadderView ladderView)
	{
		if (ladderView.SelectedContact == null)
		{
			return;
		}
		// The Timer/Counter tool writes ContactType.TC.
		ladderView.SelectedRung?.OverwriteContact(ladderView.SelectedContact, ContactType.TC);
	}

	private void OnNodeSelected_Move(LadderView ladderView)
	{
		if (ladderView.SelectedContact == null)
		{
			return;
		}
		ladderView.SelectedRung?.OverwriteContact(ladderView.SelectedContact, ContactType.Move);
	}

	private void OnNodeSelected_MoveRange(LadderView ladderView)
	{
		if (ladderView.SelectedContact == null)
		{
			return;
		}
		ladderView.SelectedRung?.OverwriteContact(ladderView.SelectedContact, ContactType.MoveRange);
	}

	private void OnNodeSelected_SendMessage(LadderView ladderView)
	{
		if (ladderView.SelectedContact == null)
		{
			return;
		}
		ladderView.SelectedRung?.OverwriteContact(ladderView.SelectedContact, ContactType.SendMessage);
	}

	private void OnNodeSelected_Math(LadderView ladderView)
	{
		if (ladderView.SelectedContact == null)
		{
			return;
		}
		ladderView.SelectedRung?.OverwriteContact(ladderView.SelectedContact, ContactType.Math);
	}

	private void OnNodeSelected_Reset(LadderView ladderView)
	{
		if (ladderView.SelectedContact == null)
		{
			return;
		}
		ladderView.SelectedRung?.OverwriteContact(ladderView.SelectedContact, ContactType.Reset);
	}

	private void OnNodeSelected_RungInsertAbove(LadderView ladderView)
	{
		// An empty rung list gets its first rung whether or not a rung is selected; otherwise a
		// rung must be selected.
		if (ladderView.rungList.Count == 0)
		{
			ladderView.rungList.Add(new LadderRung(ladderView));
			return;
		}
		if (ladderView.SelectedRung != null)
		{
			// The new rung goes one index before the one Insert Below uses; e.g. with RungNumber 3
			// it is inserted at index 2, and later rungs shift down.
			ladderView.rungList.Insert(ladderView.SelectedRung.rungData.RungNumber - 1, new LadderRung(ladderView));
		}
	}

	private void OnNodeSelected_RungInsertBelow(LadderView ladderView)
	{
		if (ladderView.rungList.Count == 0)
		{
			ladderView.rungList.Add(new LadderRung(ladderView));
			return;
		}
		if (ladderView.SelectedRung != null)
		{
			// With RungNumber 3 the new rung is inserted at index 3, one place after the index
			// Insert Above would use.
			ladderView.rungList.Insert(ladderView.SelectedRung.rungData.RungNumber, new LadderRung(ladderView));
		}
	}

	/// <summary>
	/// Puts the given view straight into BranchInsert mode, with no check of its current mode.
	/// </summary>
	private void OnNodeSelected_RungInsertBranch(LadderView ladderView)
	{
		ladderView.EditMode = EditMode.BranchInsert;
	}

	private void OnNodeSelected_RungInsertBranch(object sender, EventArgs e)
	{
		// No switch happens without an active editor or while it is monitoring. Activate and
		// Select then give focus to that editor.
		if (LadderView.ActiveLadderEditor != null && LadderView.ActiveLadderEditor.EditMode != EditMode.Monitoring)
		{
			LadderView.ActiveLadderEditor.EditMode = EditMode.BranchInsert;
			LadderView.ActiveLadderEditor.Activate();
			LadderView.ActiveLadderEditor.Select();
		}
	}

	private void toolStripButton1_Click(object sender, EventArgs e)
	{
		// Opens the Toolbox window's help page.
		IDE.ShowHelp("10_ToolboxWindow.htm");
	}
}
