/*
 * Docked tool window that lists ladder-editing tools in a tree under three bold category nodes,
 * with a property grid below for whatever object other code passes in. A left click on a tool node
 * stores that node's LadderView callback as the armed EditAction and its Tag as ActionType.
 * Setting EditAction to null disarms the tool, clears the tree selection and restores the cursor;
 * Escape does this too. The branch tool works differently: its click handler switches the active
 * editor into BranchInsert mode at once instead of arming a callback. The constructor stores the
 * newest Toolbox in a static field so other code can reach it through Instance.
 */
using Ladder;
using Studio.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using WeifenLuo.WinFormsUI.Docking;

namespace Studio
{
    public class Toolbox : ToolWindow
    {
        /// <summary>
        /// Toolbox of tools to put on the rung.
        /// </summary>

        private static Toolbox instance;
        /// <summary>
        /// Null until a Toolbox has been constructed; each new Toolbox replaces the previous one.
        /// </summary>
        public static Toolbox Instance { get => instance; }

        /// <summary>
        /// Callback to run against a LadderView for the armed tool; null means no tool is armed.
        /// </summary>
        LadderViewEventHandler editAction;

        public EnumContactType selectedContactType = EnumContactType.NOContact;
        ExplorerNode inputContactsNode;
        ExplorerNode outputContactsNode;
        ExplorerNode rungsNode;
        ExplorerNode contactNode_NO;
        ExplorerNode contactNode_NC;
        ExplorerNode contactNode_Compare;
        ExplorerNode contactNode_Output;
        ExplorerNode contactNode_Move;
        ExplorerNode contactNode_Math;
        ExplorerNode contactNode_Timer;
        ExplorerNode contactNode_Reset;
        ExplorerNode contactNode_SendMessage;
        List<Icon> iconList = new List<Icon>();

        /// <summary>
        /// INPUT or OUTPUT, copied from the clicked node's Tag; NONE when nothing is armed or the
        /// armed node has no FunctionType tag.
        /// </summary>
        public LadderCommand.FunctionType ActionType { get; private set; } = LadderCommand.FunctionType.NONE;

        private static Dictionary<EnumContactType, TreeNode> AllContactNodeTools = new Dictionary<EnumContactType, TreeNode>();
        ExplorerNode rungNode_InsertAbove;
        ExplorerNode rungNode_InsertBelow;
        ExplorerNode rungNode_InsertBranch;
        /// <summary>
        /// Bold copy of the form font, shared by all three category nodes.
        /// </summary>
        Font categoryFont;

        private IContainer components;
        private TreeView toolTreeView;
        private TableLayoutPanel tableLayoutPanel1;
        private PropertyGrid propertyGrid;
        private Panel panel1;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButton1;

        public LadderViewEventHandler EditAction
        {
            get => editAction;
            set
            {
                // Clearing the action also clears the tree selection and ActionType, so the
                // toolbox no longer shows a tool as chosen; Invalidate repaints the window.
                if (value == null)
                {
                    toolTreeView.SelectedNode = null;
                    ActionType = LadderCommand.FunctionType.NONE;
                    Invalidate();
                }

                // Runs on every assignment, null or not, so the active editor is marked for redraw
                // whenever the armed tool changes.
                if (LadderView.ActiveLadderEditor != null)
                {
                    LadderView.ActiveLadderEditor.Redraw = true;
                }
                editAction = value;
                // A cross cursor signals that a tool is armed.
                Cursor = value == null ? Cursors.Default : Cursors.Cross;
                return;
            }
        }

        /// <summary>
        /// Set by the first OnLoad so its setup runs only once.
        /// </summary>
        private bool loaded = false;
        public Toolbox()
        {
            InitializeComponent();

            // Event Handlers
            this.toolTreeView.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.NodeClick);
            // An empty 16x16, 32-bit image list is attached before any ExplorerNode is created,
            // because each node is built with an icon key and an image.
            this.toolTreeView.ImageList = new ImageList
            {
                ImageSize = new Size(16, 16), // Standard size for explorer icons
                ColorDepth = ColorDepth.Depth32Bit // High color depth for better quality
            };


            // Tools List
            categoryFont = new Font(Font, FontStyle.Bold);
            // The three category nodes have no OnLadderViewEdit, so clicking one disarms any tool
            // through NodeClick.
            inputContactsNode = new ExplorerNode("landabex_blank_icon", Resources.blank, toolTreeView);
            inputContactsNode.NodeFont = categoryFont;
            inputContactsNode.Text = inputContactsNode.Name = "Input Contacts    ";
            inputContactsNode.BackColor = Color.LightGreen;
            outputContactsNode = new ExplorerNode("landabex_blank_icon", Resources.blank, toolTreeView);
            outputContactsNode.NodeFont = categoryFont;
            outputContactsNode.Text = outputContactsNode.Name = "Output Coils    ";
            outputContactsNode.BackColor = Color.LightGreen;
            rungsNode = new ExplorerNode("landabex_blank_icon", Resources.blank, toolTreeView);
            rungsNode.NodeFont = categoryFont;
            rungsNode.Text = rungsNode.Name = "Rung  ";
            rungsNode.BackColor = Color.LightGreen;

            // Each contact node gets an edit callback, a help context menu naming its help page,
            // and a FunctionType Tag that NodeClick copies into ActionType.
            contactNode_NO = new ExplorerNode("landabex_NO_contact", Resources.NOContact, inputContactsNode);
            contactNode_NO.Text = "NO Contact";
            contactNode_NO.OnLadderViewEdit = OnNodeSelected_NO;
            contactNode_NO.ContextMenuStrip = new HelpContextMenu("42_NormallyOpenCommand.htm");
            contactNode_NO.Tag = LadderCommand.FunctionType.INPUT;

            contactNode_NC = new ExplorerNode("landabex_NC_contact", Resources.NCContact, inputContactsNode);
            contactNode_NC.Text = "NC Contact";
            contactNode_NC.OnLadderViewEdit = OnNodeSelected_NC;
            contactNode_NC.ContextMenuStrip = new HelpContextMenu("43_NormallyClosedCommand.htm");
            contactNode_NC.Tag = LadderCommand.FunctionType.INPUT;

            contactNode_Compare = new ExplorerNode("landabex_compare_contact", Resources.Compare, inputContactsNode);
            contactNode_Compare.Text = "Compare";
            contactNode_Compare.OnLadderViewEdit = OnNodeSelected_Compare;
            contactNode_Compare.ContextMenuStrip = new HelpContextMenu("44_CompareCommand.htm"); 
            contactNode_Compare.Tag = LadderCommand.FunctionType.INPUT;

            contactNode_Output = new ExplorerNode("landabex_output_contact", Resources.OutputContact, outputContactsNode);
            contactNode_Output.Text = "Output";
            contactNode_Output.OnLadderViewEdit = OnNodeSelected_Output;
            contactNode_Output.ContextMenuStrip = new HelpContextMenu("46_OutputCommand.htm"); 
            contactNode_Output.Tag = LadderCommand.FunctionType.OUTPUT;

            contactNode_Move = new ExplorerNode("landabex_move_contact", Resources.Move, outputContactsNode);
            contactNode_Move.Text = "Move";
            contactNode_Move.OnLadderViewEdit = OnNodeSelected_Move;
            contactNode_Move.ContextMenuStrip = new HelpContextMenu("48_MoveCommand.htm"); 
            contactNode_Move.Tag = LadderCommand.FunctionType.OUTPUT;

            contactNode_Math = new ExplorerNode("landabex_math_contact", Resources.calculator, outputContactsNode);
            contactNode_Math.Text = "Math";
            contactNode_Math.OnLadderViewEdit = OnNodeSelected_Math;
            contactNode_Math.ContextMenuStrip = new HelpContextMenu("49_MathCommand.htm");
            contactNode_Math.Tag = LadderCommand.FunctionType.OUTPUT;

            contactNode_Timer = new ExplorerNode("landabex_TC_contact", Resources.Clock, outputContactsNode);
            contactNode_Timer.Text = "Timer/Counter";
            contactNode_Timer.OnLadderViewEdit = OnNodeSelected_TimerCounter;
            contactNode_Timer.ContextMenuStrip = new HelpContextMenu("47_TimerCounterCommand.htm");
            contactNode_Timer.Tag = LadderCommand.FunctionType.OUTPUT;

            contactNode_Reset = new ExplorerNode("landabex_reset_contact", Resources.Reset, outputContactsNode);
            contactNode_Reset.Text = "Reset Timer/Counter";
            contactNode_Reset.OnLadderViewEdit = OnNodeSelected_Reset;
            contactNode_Reset.ContextMenuStrip = new HelpContextMenu("50_ResetCommand.htm");
            contactNode_Reset.Tag = LadderCommand.FunctionType.OUTPUT;

            contactNode_SendMessage = new ExplorerNode("landabex_send_message_contact", Resources.Mail, outputContactsNode);
            contactNode_SendMessage.Text = "Send Message";
            contactNode_SendMessage.OnLadderViewEdit = OnNodeSelected_SendMessage;
            contactNode_SendMessage.ContextMenuStrip = new HelpContextMenu("51_SendMessageCommand.htm");
            contactNode_SendMessage.Tag = LadderCommand.FunctionType.OUTPUT;

            // The rung insert nodes have no Tag, so arming one leaves ActionType at NONE.
            rungNode_InsertAbove = new ExplorerNode("landabex_insert_rung_above", Resources.RungAbove, rungsNode);
            rungNode_InsertAbove.Text = "Insert Rung Above";
            rungNode_InsertAbove.OnLadderViewEdit = OnNodeSelected_RungInsertAbove;
            rungNode_InsertAbove.ContextMenuStrip = new HelpContextMenu("8_LadderEditor.htm");

            rungNode_InsertBelow = new ExplorerNode("landabex_insert_rung_below", Resources.RungBelow, rungsNode);
            rungNode_InsertBelow.Text = "Insert Rung Below";
            rungNode_InsertBelow.OnLadderViewEdit = OnNodeSelected_RungInsertBelow;
            rungNode_InsertBelow.ContextMenuStrip = new HelpContextMenu("8_LadderEditor.htm");

            

            // Unlike the others, this node sets OnNodeClick rather than OnLadderViewEdit, so
            // NodeClick runs its handler immediately and then sets EditAction to null.
            rungNode_InsertBranch = new ExplorerNode("landabex_insert_branch", Resources.RungBranch, rungsNode);
            rungNode_InsertBranch.Text = "Insert Rung Branch";
            rungNode_InsertBranch.OnNodeClick = OnNodeSelected_RungInsertBranch;
            rungNode_InsertBranch.ContextMenuStrip = new HelpContextMenu("8_LadderEditor.htm");

            propertyGrid.CommandsVisibleIfAvailable = true;
            DoubleBuffered = true;
            // Called after all child nodes have been added, so every category opens expanded.
            toolTreeView.ExpandAll();

            // Assigned last, so Instance never exposes a half-built Toolbox.
            instance = this;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Repeated load events return early, before base.OnLoad is called again.
            if (loaded)
            {
                return;
            }
            loaded = true;
            ConfigureTelvoTixPlatformContacts();
            base.OnLoad(e);
        }

        /// <summary>
        /// Clears only the tree highlight; an armed EditAction survives losing focus.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            toolTreeView.SelectedNode = null;
            base.OnDeactivate(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            // DisplayedDocuments maps to collections of views; every view in every document has
            // its quick edit ended before the toolbox takes over.
            foreach(var c in LadderView.DisplayedDocuments.Values)
            {
                foreach(var v in c.Values)
                {
                    v.QuickEditEnd(false, false);
                }
            }
            base.OnActivated(e);
        }



        /// <summary>
        /// Also expands every grid item, so nested properties of the new object show at once;
        /// enable false makes the grid read-only in effect.
        /// </summary>
        public void SetSelectedObject(object selectedObject, bool enable)
        {
            propertyGrid.SelectedObject = selectedObject;
            propertyGrid.Enabled = enable;
            propertyGrid.ExpandAllGridItems();
        }





        private void ConfigureTelvoTixPlatformContacts()
        {
        }



        private void toolTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // While no tool is armed, any selection is removed again at once through OnDeactivate.
            if (EditAction == null)
            {
                OnDeactivate(new EventArgs());
            }
        }

        private void toolTreeView_MouseClick(object sender, MouseEventArgs e)
        {
        }

        void NodeClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Right clicks are ignored here, so opening a node's help menu never arms or disarms a
            // tool.
            if (e.Button != MouseButtons.Left || !(e.Node is ExplorerNode node))
                return;

            // Cancel any in-progress branch insertion
            if (LadderView.ActiveLadderEditor?.EditMode == EditMode.BranchInsert)
                LadderView.ActiveLadderEditor.EditMode = EditMode.Default;

            // Trigger node-specific action
            node.OnNodeClick?.Invoke(sender, e);

            // Update toolbox state
            if (node.OnLadderViewEdit == null)
            {
                // ActionType is set again after the EditAction setter has already set it to NONE;
                // both leave the toolbox disarmed.
                EditAction = null;
                ActionType = LadderCommand.FunctionType.NONE;
            }
            else
            {
                EditAction = node.OnLadderViewEdit;
                // A null Tag, or one that is not a FunctionType, falls back to NONE.
                ActionType = node.Tag as LadderCommand.FunctionType? ?? LadderCommand.FunctionType.NONE;
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Masking with KeyCode drops modifier bits, so Shift+Escape or Ctrl+Escape also
            // counts.
            if ((keyData & Keys.KeyCode) == Keys.Escape)
            {
                if (Instance?.EditAction != null)
                {
                    Cursor = Cursors.Default;
                    // Sets both the window cursor and the current cursor, so the default cursor
                    // shows at once instead of after the next mouse move.
                    Cursor.Current = Cursors.Default;
                    Instance.EditAction = null;
                }

                // Escape also leaves BranchInsert mode, even when no tool was armed.
                if (LadderView.ActiveLadderEditor?.EditMode == EditMode.BranchInsert)
                    LadderView.ActiveLadderEditor.EditMode = EditMode.Default;
            }

            // The key always goes on to the base handler, so Escape is never swallowed here.
            return base.ProcessCmdKey(ref msg, keyData);
        }



        /// <summary>
        /// Each contact callback in this group does nothing when the view has no selected contact;
        /// otherwise it replaces the selected contact with the given type, passed as the enum's int
        /// value.
        /// </summary>
        private void OnNodeSelected_NO(LadderView ladderView)
        {
            if (ladderView.SelectedContact == null)
                return;

            LadderCommand.OverwriteContact(ladderView.SelectedContact, (int)EnumContactType.NOContact);

        }

        private void OnNodeSelected_NC(LadderView ladderView)
        {
            if (ladderView.SelectedContact == null)
                return;

            LadderCommand.OverwriteContact(ladderView.SelectedContact, (int)EnumContactType.NCContact);
        }

        private void OnNodeSelected_Compare(LadderView ladderView)
        {
            if (ladderView.SelectedContact == null)
                return;

            LadderCommand.OverwriteContact(ladderView.SelectedContact, (int)EnumContactType.Compare);
        }

        private void OnNodeSelected_Output(LadderView ladderView)
        {
            if (ladderView.SelectedContact == null)
                return;

            LadderCommand.OverwriteContact(ladderView.SelectedContact, (int)EnumContactType.Output);
        }

        private void OnNodeSelected_TimerCounter(LadderView ladderView)
        {
            if (ladderView.SelectedContact == null)
                return;

            LadderCommand.OverwriteContact(ladderView.SelectedContact, (int)EnumContactType.TC);
        }

        private void OnNodeSelected_Move(LadderView ladderView)
        {
            if (ladderView.SelectedContact == null)
                return;
            LadderCommand.OverwriteContact(ladderView.SelectedContact, (int)EnumContactType.Move);
        }

        private void OnNodeSelected_SendMessage(LadderView ladderView)
        {
            if (ladderView.SelectedContact == null)
                return;

            LadderCommand.OverwriteContact(ladderView.SelectedContact, (int)EnumContactType.SendMessage);
        }

        private void OnNodeSelected_Math(LadderView ladderView)
        {
            if (ladderView.SelectedContact == null)
                return;

            LadderCommand.OverwriteContact(ladderView.SelectedContact, (int)EnumContactType.Math);
        }

        private void OnNodeSelected_Reset(LadderView ladderView)
        {
            if (ladderView.SelectedContact == null)
                return;

            LadderCommand.OverwriteContact(ladderView.SelectedContact, (int)EnumContactType.Reset);
        }

        private void OnNodeSelected_RungInsertAbove(LadderView ladderView)
        {
            // An empty ladder gets its first rung appended whatever is selected; a non-empty
            // ladder with no selected rung is left unchanged.
            if (ladderView.rungList.Count == 0)
            {
                ladderView.rungList.Add(new LadderRung(ladderView));
            }
            else if (ladderView.SelectedRung != null)
            {
                // The index is RungNumber minus one, so a selected rung numbered 3 gives index 2
                // and the new rung goes in just before it.
                ladderView.rungList.Insert(ladderView.SelectedRung.rungData.RungNumber - 1, new LadderRung(ladderView));
            }
        }

        private void OnNodeSelected_RungInsertBelow(LadderView ladderView)
        {
            if (ladderView.rungList.Count == 0)
            {
                ladderView.rungList.Add(new LadderRung(ladderView));
            }
            else if (ladderView.SelectedRung != null)
            {
                // Using RungNumber unchanged as the index puts the new rung just after the
                // selected one: rung 3 gives index 3, the slot after it.
                ladderView.rungList.Insert(ladderView.SelectedRung.rungData.RungNumber, new LadderRung(ladderView));
            }
        }

        /// <summary>
        /// Overload matching the LadderView callback shape; unlike the click overload below, it
        /// does not check for Monitoring mode.
        /// </summary>
        private void OnNodeSelected_RungInsertBranch(LadderView ladderView)
        {
            ladderView.EditMode = EditMode.BranchInsert;
        }

        private void OnNodeSelected_RungInsertBranch(object sender, EventArgs e)
        {
            // Nothing happens without an active editor or while it is in Monitoring mode, so
            // branches cannot be inserted during monitoring.
            if (LadderView.ActiveLadderEditor != null && LadderView.ActiveLadderEditor.EditMode != EditMode.Monitoring)
            {
                LadderView.ActiveLadderEditor.EditMode = EditMode.BranchInsert;
                // Activate and Select move focus to the editor so its next click places the
                // branch.
                LadderView.ActiveLadderEditor.Activate();
                LadderView.ActiveLadderEditor.Select();
            }
        }

        private void RedrawTools()
        {
            // The font family comes from the first root node, so at least one root node must exist
            // before this is called.
            var catFont = new Font(toolTreeView.Nodes[0].NodeFont.FontFamily, 10, FontStyle.Bold|FontStyle.Underline);
            // Only root category nodes are restyled; tool nodes keep their font and icons.
            foreach(TreeNode node in toolTreeView.Nodes)
            {
                node.NodeFont = catFont;
                node.Text = node.Text;
                node.ImageIndex = int.MaxValue;
                node.SelectedImageIndex = int.MaxValue;

            }
        }

        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // The toolbar button opens this window's help page.
            IDE.ShowHelp("10_ToolboxWindow.htm");
        }

        protected override void Dispose(bool disposing)
        {
            // Only managed designer components are released, and only when disposing explicitly;
            // the base class then disposes its own resources.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Splits the window into two equal rows: the top holds the toolbar and tool tree, the
        /// bottom the property grid. HideOnClose keeps the window alive when closed, and it opens
        /// auto-hidden on the left dock edge.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Toolbox));
            toolTreeView = new TreeView();
            tableLayoutPanel1 = new TableLayoutPanel();
            propertyGrid = new PropertyGrid();
            panel1 = new Panel();
            toolStrip1 = new ToolStrip();
            toolStripButton1 = new ToolStripButton();
            tableLayoutPanel1.SuspendLayout();
            panel1.SuspendLayout();
            toolStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // toolTreeView
            // 
            toolTreeView.BackColor = SystemColors.MenuBar;
            toolTreeView.Dock = DockStyle.Fill;
            toolTreeView.FullRowSelect = true;
            toolTreeView.HideSelection = false;
            toolTreeView.Indent = 19;
            toolTreeView.ItemHeight = 24;
            toolTreeView.Location = new Point(0, 25);
            toolTreeView.Name = "toolTreeView";
            toolTreeView.ShowLines = false;
            toolTreeView.ShowNodeToolTips = true;
            toolTreeView.Size = new Size(186, 274);
            toolTreeView.TabIndex = 3;
            toolTreeView.AfterSelect += new TreeViewEventHandler(toolTreeView_AfterSelect);
            toolTreeView.MouseClick += new MouseEventHandler(toolTreeView_MouseClick);
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            tableLayoutPanel1.Controls.Add(propertyGrid, 0, 1);
            tableLayoutPanel1.Controls.Add(panel1, 0, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(5, 5);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.Size = new Size(192, 611);
            tableLayoutPanel1.TabIndex = 4;
            // 
            // propertyGrid
            // 
            propertyGrid.Dock = DockStyle.Fill;
            propertyGrid.Location = new Point(3, 308);
            propertyGrid.Name = "propertyGrid";
            propertyGrid.Size = new Size(186, 300);
            propertyGrid.TabIndex = 4;
            // 
            // panel1
            // 
            panel1.Controls.Add(toolTreeView);
            panel1.Controls.Add(toolStrip1);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(3, 3);
            panel1.Name = "panel1";
            panel1.Size = new Size(186, 299);
            panel1.TabIndex = 5;
            // 
            // toolStrip1
            // 
            toolStrip1.BackColor = SystemColors.MenuBar;
            toolStrip1.Items.AddRange(new ToolStripItem[] { toolStripButton1 });
            toolStrip1.Location = new Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.RightToLeft = RightToLeft.Yes;
            toolStrip1.Size = new Size(186, 25);
            toolStrip1.TabIndex = 0;
            toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton1
            // 
            toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripButton1.Image = (Image)resources.GetObject("toolStripButton1.Image");
            toolStripButton1.ImageTransparentColor = Color.Magenta;
            toolStripButton1.Name = "toolStripButton1";
            toolStripButton1.Size = new Size(23, 22);
            toolStripButton1.Text = "toolStripButton1";
            toolStripButton1.Click += new EventHandler(toolStripButton1_Click);
            // 
            // Toolbox
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            ClientSize = new Size(202, 621);
            Controls.Add(tableLayoutPanel1);
            HideOnClose = true;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "Toolbox";
            Padding = new Padding(5);
            ShowHint = DockState.DockLeftAutoHide;
            TabText = "Toolbox";
            Text = "Toolbox";
            tableLayoutPanel1.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
