/*
 * Runs a dockable ladder-program window in one of two roles: an editor bound to a LadderProgram of
 * the open project, or a monitor bound to a LadderInstance running on a connected device. A static
 * two-level registry, DisplayedDocuments, maps program name and then instance name (empty for the
 * editor) to the open view. The static factories look views up there, OnLoad registers them and
 * OnClosing removes them again. Mouse and key handlers change the selection, branches and
 * quick-edit text boxes and raise Redraw, and painting then rebuilds or partly redraws a bitmap
 * canvas from the rung list. In monitor mode, device updates fill each command's MonitorData and
 * trigger a repaint; when an editor closes, Save copies its rungs back into the program.
 */
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Threading;
using System.Xml.Serialization;


using WeifenLuo.WinFormsUI.Docking;

using MelsaVio.Device;
using MelsaVio.Ladder;
using MelsaVio.Properties;

namespace MelsaVio
{
    /// <summary>
    /// The role of a view is fixed by LadderInstance: null makes it an editor of LadderProgram, and
    /// a value makes it a monitor of that instance. Most handlers branch on this, and so does the
    /// registry key used in OnLoad and OnClosing.
    /// </summary>
    public class LadderView : EditorWindow
    {
        /// <summary>
        /// The program whose rungs are shown. In a monitor view this is the ladder of the device
        /// project's instance, not the one in the open project.
        /// </summary>
        public required LadderProgram LadderProgram { get; init; }
        /// <summary>
        /// Set only by the object initializer in GetMonitorView, so it is already known when OnLoad
        /// picks the monitor layout and the registry key.
        /// </summary>
        public LadderInstance LadderInstance { get; private set; }
        /// <summary>
        /// Scope ID of the monitored instance, or 255 when there is no instance. OnPLCUpdate takes
        /// 255 to mean there is nothing to monitor and returns, and OnMonitorStateChanged passes
        /// this ID to the device monitor.
        /// </summary>
        public byte RuntimeID
        {
            get
            {
                return LadderInstance?.Scope.ID ?? 255;
            }
        }

        /// <summary>
        /// For a monitor view this is the device session's project, because GetMonitorView
        /// constructs the view with it.
        /// </summary>
        public Project Project { get; private set; }
        /// <summary>
        /// Keyed by program name, then by instance name, with "" for the editor. For example, the
        /// editor of program "Main" sits at ["Main"][""] and a monitor of its instance "Inst1" at
        /// ["Main"]["Inst1"]. A view enters only in OnLoad, so a view that is constructed but never
        /// shown is not listed.
        /// </summary>
        public static Dictionary<string, Dictionary<string, LadderView>> DisplayedDocuments = [];

        /// <summary>
        /// Returns the registered editor of the program, or builds a new one when the project's
        /// library contains the program, and returns null otherwise. Because registration waits for
        /// OnLoad, a view built by an earlier call but never shown is not found, and another is
        /// built. With displayInEnvironment the view is also shown.
        /// </summary>
        public static LadderView GetLadderEditor(Project project, LadderProgram ladderProgram, bool displayInEnvironment = false)
        {
            LadderView ladderEditor;
            if (DisplayedDocuments.TryGetValue(ladderProgram.Name, out var pgm) && pgm.TryGetValue("", out var editor))
            {
                ladderEditor = editor;
            }
            else
            {
                // A program outside the project's library gets no editor; the caller receives
                // null.
                if (!project.LadderLibrary.Contains(ladderProgram)) return null;
                ladderEditor = new(project, ladderProgram);
            }
            if (displayInEnvironment)
            {
                // A view not yet placed in a dock panel is docked as a document in the main form's
                // panel when that exists; otherwise Show() brings it up wherever it already is.
                if (ladderEditor.DockPanel is null && MainForm.Instance?.dockPanel is not null) ladderEditor.Show(MainForm.Instance.dockPanel, DockState.Document);
                else ladderEditor.Show();
            }
            return ladderEditor;
        }

        /// <summary>
        /// Opens or reuses a monitor for an instance, and needs a live session whose device project
        /// matches the open project. Without a session the user may open the editor instead. On a
        /// checksum mismatch the user may download, and this branch returns null either way.
        /// Otherwise the instance is looked up by name in the device's project, and the view is
        /// built from that copy so that addresses match what is running.
        /// </summary>
        public static LadderView GetMonitorView(Project project, LadderInstance ladderInstance, bool displayInEnvironment = false)
        {
            var ladderProgram = ladderInstance.Ladder;

            // No session: Yes with a known program falls back to the editor, shown in the
            // environment; any other answer yields null.
            if (!MelsaVio.Device.Session.Get(out var session))
            {
                if (MessageBox.Show("Monitoring requires an online connection with an IntellECAT device. Would you like to open the Ladder Editor instead?", "Open Ladder Editor?", MessageBoxButtons.YesNo) is DialogResult.Yes && ladderProgram is not null)
                {
                    return GetLadderEditor(project, ladderProgram, true);
                }
                return null;
            }
            // Both projects refresh their state before the comparison, so pending changes count
            // toward the checksums.
            project.Update();
            session.Device.Project?.Update();
            // On a mismatch no monitor opens, even after a successful download; the user has to
            // request the monitor again.
            if (session.Device.ProjectChecksum != project.Checksum)
            {
                if (MessageBox.Show("Warning: The open project does not match the project on the device.\nDo you want to download the project?", "Checksum Mismatch", MessageBoxButtons.YesNo) is DialogResult.Yes)
                {
                    var main = MainForm.Instance;
                    if (main is not null)
                    {
                        // The project is saved before the download starts, and a failed save stops
                        // the download.
                        if (!main.SaveProject(false))
                        {
                            MessageBox.Show("Failed to save project. Cannot download.");
                            return null;
                        }
                        // Open monitor views show the device's current project, so they are closed
                        // before it is replaced.
                        CloseMonitorViews();
                        session.DownloadAll(project, retVal =>
                        {
                            // The callback reacts only to this one return value, with a
                            // build-failure message; any other result passes without a message.
                            if (retVal == 0x7EEE0000)
                            {
                                MessageBox.Show("Failed to build the project. Check Debug window for details.", "Build Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        });
                    }
                }
                return null;
            }
            // The instance is found by name in the device's project; an instance missing there, or
            // one without a ladder, leads to the warning at the end.
            var instance = session.Device.Project?.InstanceLibrary[ladderInstance.Name];
            if (instance?.Ladder is not null and var ladder)
            {
                LadderView ladderView = null;
                // An existing monitor of the same program and instance is reused, and monitoring
                // is not toggled again.
                if (DisplayedDocuments.TryGetValue(instance.Ladder.Name, out var pgm) && pgm.TryGetValue(instance.Name, out var editor))
                {
                    ladderView = editor;
                }
                else
                {
                    // A new monitor switches device monitoring on. If monitoring is then running,
                    // the view starts its own updates at once. It also subscribes to StateChanged,
                    // so it follows later on/off changes until OnClosing unsubscribes it.
                    ladderView = new(session.Device.Project, ladder)
                    {
                        LadderInstance = instance
                    };
                    MelsaVio.Device.Monitor.ToggleMonitoring(true);
                    if (MelsaVio.Device.Monitor.Monitoring)
                    {
                        ladderView.OnMonitorStateChanged(true);
                    }
                    MelsaVio.Device.Monitor.StateChanged += ladderView.OnMonitorStateChanged;
                }

                if (ladderView is not null)
                {
                    if (displayInEnvironment)
                    {
                        if (ladderView.DockPanel is null && MainForm.Instance?.dockPanel is not null) ladderView.Show(MainForm.Instance.dockPanel, DockState.Document);
                        else ladderView.Show();
                    }
                    // Monitoring mode is set after the view is shown, and also when it is not
                    // shown. The EditMode setter then enables status-view updates and repaints.
                    ladderView.EditMode = EditMode.Monitoring;
                }
                return ladderView;
            }
            // Reached when the device project has no instance of that name or the instance has no
            // ladder.
            MessageBox.Show("Warning: The downloaded project on the device does not contain the ladder section you are trying to monitor. Please redownload the project.", "Missing Ladder", MessageBoxButtons.OK);
            return null;
        }

        /// <summary>
        /// Closes every monitor view and keeps editors, whose key is "". The ToArray snapshots are
        /// needed because Close runs OnClosing, which removes entries from these same dictionaries
        /// while the loop runs. A program entry that ends up empty is dropped.
        /// </summary>
        public static void CloseMonitorViews()
        {
            foreach (var (progName, pgm) in DisplayedDocuments.ToArray())
            {
                foreach (var (instName, view) in pgm.ToArray())
                {
                    if (instName != "")
                    {
                        view.Close();
                        pgm.Remove(instName);
                    }
                }
                if (pgm.Count == 0) DisplayedDocuments.Remove(progName);
            }
        }

        /// <summary>
        /// Closes every view, editor and monitors alike, of any program whose name no longer
        /// appears in ladders. Names are compared with string.Equals, which is ordinal and
        /// case-sensitive, so a program renamed from "Main" to "main" counts as removed.
        /// </summary>
        public static void ProjectLaddersUpdated(IEnumerable<LadderProgram> ladders)
        {
            var editorArray = DisplayedDocuments.ToArray();
            for (var i = 0; i < editorArray.Length; i++)
            {
                var editorPair = editorArray[i];
                var removed = true;
                foreach (var program in ladders)
                {
                    if (program.Name.Equals(editorPair.Key))
                    {
                        removed = false;
                        break;
                    }
                }
                if (removed)
                {
                    // Closing runs OnClosing, which may already remove the program entry; the
                    // Remove after the loop then finds nothing to remove.
                    foreach (var editor in editorPair.Value.ToArray())
                    {
                        editor.Value.Close();
                    }
                    DisplayedDocuments.Remove(editorPair.Key);
                }
            }
        }

        /// <summary>
        /// Closes every view of the named program, editor and monitors alike, then drops its entry;
        /// an unknown name changes nothing.
        /// </summary>
        public static void CloseLadderView(string ladderName)
        {
            if (DisplayedDocuments.TryGetValue(ladderName, out var value))
            {
                foreach (var (name, view) in value.ToArray()) view.Close();
            }
            DisplayedDocuments.Remove(ladderName);
        }

        public const int IDLE_TIME = 1000;

        /// <summary>
        /// Size of the first canvas bitmap only; each full redraw in OnPaintBackground replaces it
        /// with one 820 wide and as tall as CalculateProgramHeight returns.
        /// </summary>
        public const int CANVAS_WIDTH = 820;
        public const int CANVAS_HEIGHT = 2000;
        /// <summary>
        /// Used only to shrink the print preview window below the screen height.
        /// </summary>
        public const int CANVAS_VERTICAL_ALLOWANCE = 100;

        /// <summary>
        /// X positions of the left and right rails that DrawMargins draws on screen and on printed
        /// pages; OnMouseUp also offsets snapped branch connectors by LEFT_MARGIN.
        /// </summary>
        public const int LEFT_MARGIN = 15;
        public const int RIGHT_MARGIN = 805;

        public const float PEN_WIDTH = 2;

        /// <summary>
        /// The view that was activated last, cleared when that view is deactivated.
        /// UpdateRAMDisplay reads it, so the RAM label always describes this view's program.
        /// </summary>
        private static LadderView activeLadderEditor = null;
        public static LadderView ActiveLadderEditor
        {
            get
            {
                return activeLadderEditor;
            }
            // Each activation recomputes the program's addresses against the view's project before
            // anything else reads them.
            set
            {
                activeLadderEditor = value;
                if (value?.Project is not null)
                {
                    activeLadderEditor?.LadderProgram.UpdateAddresses(value.Project);
                }
            }
        }

        /// <summary>
        /// Recomputes the program's addresses against this view's project on request, outside
        /// activation.
        /// </summary>
        public void RefreshAddresses()
        {
            LadderProgram.UpdateAddresses(Project);
        }

        /// <summary>
        /// Reports the RAM of the active editor rather than the calling view, and shows 0 when none
        /// is active. The label is set through SafeInvoke. Draw calls this for editor views after
        /// each paint.
        /// </summary>
        public static void UpdateRAMDisplay()
        {
            int used = activeLadderEditor?.LadderProgram.GetTotalFileRAM() ?? 0;
            activeLadderEditor?.SafeInvoke(() => activeLadderEditor.RAMText.Text = $"RAM Usage: {used} bytes");
        }

        /// <summary>
        /// Only a locator that names both a contact and a ladder is followed; anything else is
        /// ignored.
        /// </summary>
        public static void LocateErrorSource(Project project, DebugLocator locator)
        {
            if (locator.Contact is not null && locator.Ladder is not null)
            {
                LocateErrorSource(project, locator.Contact, locator.Ladder);
            }
        }

        /// <summary>
        /// Opens the program's editor and scrolls to the command at the contact's level and
        /// position. When no rung holds the contact, rungIndex ends equal to the rung count; the
        /// check against editor.rungList.Count then returns without scrolling. The program is
        /// looked up again by name in the project, so a ladder taken from another project only
        /// works if its name exists here.
        /// </summary>
        public static void LocateErrorSource(Project project, Contact contactData, LadderProgram ladderProgram)
        {
            int rungIndex = 0;
            for (; rungIndex < ladderProgram.Rungs.Length; rungIndex++)
            {
                if (ladderProgram.Rungs[rungIndex].Contacts.Contains(contactData)) break;
            }
            var ladder = project.LadderLibrary[ladderProgram.Name];
            if (ladder is null) return;
            var editor = GetLadderEditor(project, ladder, true);
            if (editor is null) return;
            if (rungIndex >= editor.rungList.Count) return;
            var rung = editor.rungList[rungIndex];
            if (rung is null) return;
            // The command is matched by Level and Position, not by reference, because the editor's
            // commands are built from the program's data.
            foreach (var command in rung.ladderCommandList)
            {
                if (contactData.Level == command.contactData.Level && contactData.Position == command.contactData.Position)
                {
                    editor.ScrollToTarget(command);
                    return;
                }
            }
        }

        /// <summary>
        /// The rungs that intersect the visible part of the canvas, rebuilt by UpdateViewableRungs.
        /// Hit tests in OnMouseDown and OnMouseMove search only this list, so rungs scrolled out of
        /// view cannot be clicked or hovered.
        /// </summary>
        private List<LadderRung> viewableRungs = [];
        /// <summary>
        /// Created with this view before InitializeComponent; its order is the order Save writes
        /// into the program and the order in which rungs are drawn.
        /// </summary>
        public LdrRungList rungList;
        private LadderInstanceStatusView statusView;
        public LadderInstanceStatusView StatusView { get { return statusView; } }

        public System.Drawing.Graphics Graphics { get { return canvasPanel.CanvasGraphics; } }
        /// <summary>
        /// AutoScrollPosition reads back as negative values once scrolled, for example -400 when
        /// scrolled 400 px down, which is why UpdateViewableRungs negates Y. It is assigned as
        /// positive values.
        /// </summary>
        private Point ScrollOffset { get { return panel1.AutoScrollPosition; } set { panel1.AutoScrollPosition = value; } }
        /// <summary>
        /// Last mouse position over the canvas, set by OnMouseMove. OnMouseDown runs its rung test
        /// on this value before it calls OnMouseMove, so that test relies on the move events that
        /// came before the click.
        /// </summary>
        private Point TranslatedMousePosition { get; set; } = Point.Empty;

        private System.Drawing.SolidBrush backColorBrush = new(Color.Black);
        /// <summary>
        /// Rebuilds the brush whenever BackColor has changed since the last call and disposes the
        /// old one, so callers must not keep a returned brush across a color change.
        /// </summary>
        public System.Drawing.SolidBrush BackColorBrush
        {
            get
            {
                if (BackColor != backColorBrush.Color)
                {
                    backColorBrush.Dispose();
                    backColorBrush = new(BackColor);
                }
                return backColorBrush;
            }
        }

        /// <summary>
        /// Filled by StartBranchInsert when BranchInsert mode begins and cleared by EndBranchInsert
        /// when it ends; Draw shows these points only in that mode.
        /// </summary>
        private List<BranchPoint> branchPoints = [];

        /// <summary>
        /// Only a change from false to true flags every rung for a full update and invalidates.
        /// Setting true while it is already true only stores the value, and the next
        /// OnPaintBackground resets the field to false.
        /// </summary>
        public bool Redraw
        {
            get { return redraw; }
            set
            {
                if (redraw != value && value)
                {
                    foreach (var rung in rungList)
                    {
                        if (!rung.FullUpdate) rung.FullUpdate = true;
                    }
                    Invalidate();
                }
                redraw = value;
            }
        }
        /// <summary>
        /// Starts true, so the first paint builds the full-height canvas and the list of visible
        /// rungs.
        /// </summary>
        private bool redraw = true;

        public bool checkSumMatch = false;

        /// <summary>
        /// Set by a left press over a branch connector in Default mode and cleared in OnMouseUp;
        /// while it is set, OnMouseMove moves the connector.
        /// </summary>
        private bool dragStart;
        /// <summary>
        /// Written by DrawDragConnector during each paint and read by OnMouseUp, so the outcome of
        /// a drop depends on the last paint before the button was released.
        /// </summary>
        private bool validBranchPlacement;

        /// <summary>
        /// Set while hovering a branch body or connector, and by OnMouseDown for output branches. A
        /// left click does not clear it; only a right click does, before the hover test runs again.
        /// </summary>
        public Branch selectedBranch;

        /// <summary>
        /// First point of a two-click branch insert; EndBranchInsert resets it whenever the mode
        /// changes away from BranchInsert.
        /// </summary>
        private BranchPoint startBranchPoint;

        private EditMode editMode;
        /// <summary>
        /// Once ReadOnly is set, every later assignment is ignored. BranchInsert generates branch
        /// points, Monitoring leaves branch state alone, and any other mode ends a branch insert.
        /// Each accepted set turns status-view updates on only for Monitoring, forces a full redraw
        /// and repaints at once through Refresh.
        /// </summary>
        public EditMode EditMode
        {
            get { return editMode; }
            set
            {
                if (editMode == EditMode.ReadOnly) return;
                switch (value)
                {
                    case EditMode.ReadOnly:
                        ContextMenuStrip = null;
                        break;
                    case EditMode.BranchInsert:
                        StartBranchInsert();
                        break;
                    case EditMode.Monitoring:
                        break;
                    default:
                        EndBranchInsert();
                        break;
                }
                editMode = value;
                if (StatusView is not null) StatusView.EnableUpdates = (value == EditMode.Monitoring);
                Redraw = true;
                Refresh();
            }
        }

        private LadderRung selectedRung;
        /// <summary>
        /// Flags the old and the new rung for redraw and marks the context menu as rung context. It
        /// passes the rung to the toolbox, editable unless monitoring, on every set, even when the
        /// value is the same.
        /// </summary>
        public LadderRung SelectedRung
        {
            get { return selectedRung; }
            set
            {
                if (value != selectedRung)
                {
                    if (selectedRung is not null) selectedRung.Redraw = true;
                    if (value is not null)
                    {
                        value.Redraw = true;
                        contextMenuType = ContextMenuType.Rung;
                    }
                }
                selectedRung = value;
                Invalidate();
                Toolbox.Instance?.SetSelectedObject(selectedRung, EditMode != EditMode.Monitoring);
            }
        }

        private LadderCommand selectedContact;
        /// <summary>
        /// Tells the old command it lost selection and the new one it gained it, and selects the
        /// new command's rung through SelectedRung. Setting null leaves the rung selection as it
        /// is.
        /// </summary>
        public LadderCommand SelectedContact
        {
            get { return selectedContact; }
            set
            {
                if (selectedContact == value) return;
                if (selectedContact is not null) selectedContact.OnSelectedChanged(false);
                selectedContact = value;
                if (selectedContact is not null) SelectedRung = selectedContact.Rung;
                if (selectedContact is not null) selectedContact.OnSelectedChanged(true);
                Invalidate();
            }
        }

        /// <summary>
        /// Header control above the rungs that holds the program description; its
        /// CommentRect.Bottom plus 30 is where the first rung starts in drawing, hit tests and
        /// height sums.
        /// </summary>
        private LadderHeader ladderHeader;
        /// <summary>
        /// When set, the next Draw opens the contact-type menu for the selected contact and then
        /// clears the flag.
        /// </summary>
        private bool contactChanged;
        /// <summary>
        /// Built in OnLoad and given to the toolbox by the Properties menu item.
        /// </summary>
        private LadderViewProperties properties;
        /// <summary>
        /// Set by every invalidation and cleared after a paint; OnPLCUpdate repaints only while it
        /// is set.
        /// </summary>
        private bool invalidateQueued;

        /// <summary>
        /// Reads the program's own flag, so every view of the same program reports the same value.
        /// In the setter, any assignment, even false, clears Compiled, unless the view is ReadOnly.
        /// </summary>
        public override bool SaveRequired
        {
            get
            {
                return LadderProgram?.saveRequired ?? false;
            }
            set
            {
                if (EditMode == EditMode.ReadOnly) return;
                LadderProgram.Compiled = false;
                // The base marks the project changed; saving the view into the program does not
                // save the project, so the project's flag is never cleared here.
                base.SaveRequired = LadderProgram.saveRequired = value;
                // Editing a program makes its running instances out of date. Every monitor view of
                // this program is closed and monitoring is stopped; the rungs a view adds while it
                // is built are no edit.
                if (value && EditMode != EditMode.Loading && DisplayedDocuments.TryGetValue(LadderProgram.Name, out var dict))
                {
                    // The snapshot is needed because Close removes the view from dict while the
                    // loop runs.
                    foreach (var editor in dict.Values.Where(x => x.LadderInstance is not null).ToArray()) editor.Close();
                    MelsaVio.Device.Monitor.ToggleMonitoring(false);
                }
            }
        }

        #region Constructors

        /// <summary>
        /// Builds the editor state for a program: a LadderRung for each stored rung, plus the
        /// header control sized to the description. The view is registered and wired to its events
        /// only later, in OnLoad.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
        public LadderView(Project project, LadderProgram ladderProgram, bool readOnly = false)
        {
            Project = project;
            DataBindings.Add(new Binding("Font", UIViewModel.Instance, nameof(UIViewModel.DefaultFont)));
            // The rung list needs this view and must exist before InitializeComponent, because
            // control events can reach code that walks rungList.
            rungList = new(this);
            LadderProgram = ladderProgram;
            InitializeComponent();
            canvasPanel.Canvas = new(CANVAS_WIDTH, CANVAS_HEIGHT);
            // Loading is set before the rungs are added, which the SaveRequired setter checks.
            EditMode = EditMode.Loading;

            // A program without rungs gets an empty array written back into it, so later code can
            // loop over Rungs without null checks.
            ladderProgram.Rungs ??= [];
            foreach (var rung in ladderProgram.Rungs)
            {
                LadderRung ldRung = new(this, rung);
                rungList.Add(ldRung);
            }
            ladderHeader = new(this, ladderProgram);
            // The description is measured at width 790 with commentFormat, and its height becomes
            // the header rectangle at (30, 50), 760 wide. For example, a measured height of 45
            // gives a rectangle bottom of 95, so the first rung starts at y 125.
            var header = canvasPanel.CanvasGraphics.MeasureString(ladderProgram.Description + " ", ladderHeader.Font, 790, commentFormat);
            ladderHeader.CommentRect = new(new Point(30, 50), new SizeF(760, header.Height));
            // The handler closes the view when project disposal ends, whatever result it reports.
            FileManager.OnProjectDisposeEnd += OnProjectDisposeEnd;
        }

        /// <summary>
        /// Builds a view over a newly created project and an empty program named "Test Program". It
        /// loads no rungs and subscribes to nothing.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
        public LadderView()
        {
            Project = Project.Create();
            LadderProgram = new() { Name = "Test Program" };
            rungList = new(this);
            InitializeComponent();
            ladderHeader = new(this, LadderProgram);
            SizeF header = canvasPanel.CanvasGraphics.MeasureString(LadderProgram.Description + " ", ladderHeader.Font, 790, commentFormat);
            ladderHeader.CommentRect = new(new Point(30, 50), new SizeF(760, header.Height));
        }

        /// <summary>
        /// Closes the view whenever project disposal ends, whatever result it reports.
        /// </summary>
        void OnProjectDisposeEnd(bool result)
        {
            Close();
        }
        #endregion

        /// <summary>
        /// Draws the two rail lines in sea green straight on the form's own graphics, as tall as
        /// the clip rectangle of the canvas event.
        /// </summary>
        private void OnCanvasInitialized(object sender, PaintEventArgs e)
        {
            Pen pen = new(Brushes.Red, PEN_WIDTH);
            var g = e.Graphics;
            using (var graphics = CreateGraphics())
            {
                Pen marginPen = new(Color.SeaGreen, PEN_WIDTH);
                graphics.DrawLine(marginPen, new(LEFT_MARGIN, 0), new(LEFT_MARGIN, e.ClipRectangle.Height));
                graphics.DrawLine(marginPen, new(RIGHT_MARGIN, 0), new(RIGHT_MARGIN, e.ClipRectangle.Height));
            }
        }

        bool loaded;
        /// <summary>
        /// Runs its body once per view. It sets up the editor or monitor layout, registers the view
        /// in DisplayedDocuments, wires text-box, menu and device events, and finally leaves
        /// Loading by switching to Default mode.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (loaded) return;
            loaded = true;
            // Editors show the RAM label and the print and properties menu items; monitors show
            // the monitoring and ladder-name labels and add a status view docked at the top.
            if (LadderInstance is null)
            {
                toolStripSeparator5.Visible = printToolStripMenuItem.Visible = propertiesToolStripMenuItem.Visible = true;
                RAMText.Visible = true;
                monitoringLabel.Visible = false;
                ladderNameLabel.Visible = false;
                panelMappedSlaves.Visible = false;
            }
            else
            {
                RAMText.Visible = false;
                monitoringLabel.Visible = true;
                ladderNameLabel.Visible = true;
                ladderNameLabel.Text = LadderInstance.Ladder.Name;
                statusView = IDE.GetLadderStatusView(LadderInstance, LadderProgram);
                if (statusView is not null)
                {
                    statusView.Dock = DockStyle.Top;
                    Controls.Add(statusView);
                    statusView.BringToFront();
                    // The ladder panel fills what the status view leaves, so it docks last.
                    panel1.BringToFront();
                }
            }

            // When a view is already registered under the same program and instance, this one does
            // not register. It adds a Load handler that closes it, which base.OnLoad raises, and
            // stops setting up.
            if (DisplayedDocuments.TryGetValue(LadderProgram.Name, out var pgm))
            {
                if (pgm.ContainsKey(LadderInstance?.Name ?? ""))
                {
                    Load += (object sender, EventArgs args) => Close();
                    base.OnLoad(e);
                    return;
                }
            }
            else
            {
                DisplayedDocuments.Add(LadderProgram.Name, pgm = []);
            }
            // Registration happens here, not in the constructor; GetLadderEditor and
            // GetMonitorView find a view only after this line.
            pgm.Add(LadderInstance?.Name ?? "", this);

            properties = new(this, rungList, LadderProgram);
            Icon = LadderInstance is not null ? Resources.conveyor : Resources.Ladder;
            Text = LadderInstance is not null ? $"{LadderInstance.Name} Monitor" : LadderProgram.Name;

            panel1.Scroll += OnVerticalScrollValueChanged;
            panel1.MouseWheel += OnMouseWheel;
            // Every edit box shares the same handlers: Enter commits and Escape cancels through
            // QuickEditEnd, and the preview handler makes sure those keys reach KeyDown.
            headerEditTextBox.KeyDown += OnEditTextBoxKeyPressDown;
            headerEditTextBox2.KeyDown += OnEditTextBoxKeyPressDown;
            headerEditTextBox3.KeyDown += OnEditTextBoxKeyPressDown;
            commentEditTextBox.KeyDown += OnEditTextBoxKeyPressDown;
            headerEditTextBox.PreviewKeyDown += OnEditTextBoxKeyPressPreview;
            headerEditTextBox2.PreviewKeyDown += OnEditTextBoxKeyPressPreview;
            headerEditTextBox3.PreviewKeyDown += OnEditTextBoxKeyPressPreview;
            commentEditTextBox.PreviewKeyDown += OnEditTextBoxKeyPressPreview;
            commentEditTextBox.Font = SystemFonts.DialogFont;
            commentEditTextBox.TextChanged += OnCommentEditTextBox_TextChanged;
            // Clicking or closing the context menu invalidates the view, so hover and selection
            // marks are redrawn.
            contextMenuStrip.Click += (object sender, EventArgs arg) => { Invalidate(); };
            contextMenuStrip.Closing += (object sender, ToolStripDropDownClosingEventArgs arg) => { Invalidate(); };
            commentEditTextBox.ContextMenuStrip = new();
            // The comment box gets its own menu, whose only item hides the box without writing its
            // text.
            commentEditTextBox.ContextMenuStrip.Items.Add(new ToolStripMenuItem("Close", null, (object sender, EventArgs arg) => { commentEditTextBox.Enabled = commentEditTextBox.Visible = false; }));

            monitoringLabel.Tag = "";

            // Computes the visible rungs for the initial scroll position before the first paint.
            OnVerticalScrollValueChanged(null, new ScrollEventArgs(ScrollEventType.EndScroll, 0));
            // Applies the current connection state at once: with a session the status view gets
            // the device's instance states, and without one every monitor view is closed.
            OnConnectionChanged(MelsaVio.Device.Session.Instance);
            MelsaVio.Device.Session.ConnectionChanged += OnConnectionChanged;
            MelsaVio.Device.Session.InstancesUpdated += OnInstanceStatusUpdate;
            // From here on, editors are past Loading, so edits mark SaveRequired and close
            // monitors of the program.
            EditMode = EditMode.Default;
            Redraw = true;
            base.OnLoad(e);
        }

        /// <summary>
        /// Sums the header bottom plus 30 and every rung's height, then adds one client height so
        /// the last rung can be scrolled to the top. For example, a header bottom of 95, rungs of
        /// 150 and 200 and a client height of 500 give 125 + 350 + 500 = 975. It also lets each
        /// rung recompute its height, which later layout code reads from Bound.
        /// </summary>
        private int CalculateProgramHeight(System.Drawing.Graphics graphics)
        {
            int height = 30 + (int)ladderHeader.CommentRect.Bottom;
            foreach (var rung in rungList)
            {
                rung.CalculateDrawHeight(graphics);
                height += rung.Bound.Height;
            }
            return height + ClientSize.Height;
        }

        /// <summary>
        /// rungNumber is an index into rungList. The view scrolls to the rung's first command, then
        /// selects the rung itself with no contact, so rung-level actions apply.
        /// </summary>
        public void ScrollToTarget(int rungNumber)
        {
            if (rungNumber >= rungList.Count || rungList[rungNumber]?.ladderCommandList[0] is not LadderCommand firstCommand) return;
            ScrollToTarget(firstCommand);
            SelectedContact = null;
            SelectedRung = rungList[rungNumber];
            Redraw = true;
        }
        /// <summary>
        /// Selects the control and scrolls so that its top-left corner sits at the center of the
        /// client area, within the scroll limits. An InvalidOperationException raised through
        /// SafeInvoke is ignored.
        /// </summary>
        public void ScrollToTarget(LadderControl control)
        {
            try
            {
                this.SafeInvoke(() =>
                {
                    if (control is LadderRung r) SelectedRung = r;
                    else if (control is LadderCommand c) SelectedContact = c;
                    control.Redraw = true;

                    // The largest scroll offset is the canvas size minus the client size, kept
                    // between 0 and the panel's scrollbar Maximum.
                    Point maxScrollOffset = new(canvasPanel.Width - ClientSize.Width, canvasPanel.Height - ClientSize.Height);
                    if (maxScrollOffset.X < 0) maxScrollOffset.X = 0;
                    else if (maxScrollOffset.X > panel1.HorizontalScroll.Maximum) maxScrollOffset.X = panel1.HorizontalScroll.Maximum;
                    if (maxScrollOffset.Y < 0) maxScrollOffset.Y = 0;
                    else if (maxScrollOffset.Y > panel1.VerticalScroll.Maximum) maxScrollOffset.Y = panel1.VerticalScroll.Maximum;

                    // For example, a control at y 1500 in a 500-high client gives 1500 - 250 =
                    // 1250, which is then clamped to the maximum offset found above.
                    Point scroll = new(control.Bound.Location.X - ClientSize.Width / 2, control.Bound.Location.Y - ClientSize.Height / 2);
                    if (scroll.X < 0) scroll.X = 0;
                    else if (scroll.X > maxScrollOffset.X) scroll.X = maxScrollOffset.X;
                    if (scroll.Y < 0) scroll.Y = 0;
                    else if (scroll.Y > maxScrollOffset.Y) scroll.Y = maxScrollOffset.Y;

                    SuspendLayout();

                    ScrollOffset = scroll;
                    PerformLayout();
                    ResumeLayout();
                    // The scroll position changed, so the list of visible rungs is rebuilt for it.
                    OnVerticalScrollValueChanged(null, new ScrollEventArgs(ScrollEventType.EndScroll, 0));
                });
            }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// The control whose comment, and for a command whose headers, the edit boxes currently
        /// hold; null when no quick edit is open.
        /// </summary>
        private LadderControl QuickEditTarget { get; set; }
        /// <summary>
        /// Opens edit boxes for the selected command or rung, or for the header when nothing is
        /// selected and the mouse is over it. An edit already open is committed first, and monitor
        /// views never edit. The command wins over the rung when both are allowed and it is not a
        /// short placeholder. With allowRung false and no eligible command, nothing opens.
        /// </summary>
        public void QuickEditStart(bool allowRung = true, bool allowContact = true)
        {
            try
            {
                this.SafeInvoke(() =>
                {
                    if (QuickEditTarget is not null) QuickEditEnd();
                    if (EditMode == EditMode.Monitoring) return;

                    SuspendLayout();
                    if (SelectedRung is not null && MainForm.Instance?.dockPanel is not null)
                    {
                        Toolbox.Instance?.Show(MainForm.Instance.dockPanel);
                        if (allowRung) QuickEditTarget = SelectedRung;
                        if (allowContact && SelectedContact is not null && !SelectedContact.IsShort) QuickEditTarget = SelectedContact;
                    }
                    else
                    {
                        // With no rung selected, only the header can be edited, and only when the
                        // last mouse position lies over it.
                        if (!ladderHeader.IsMouseOver(TranslatedMousePosition)) return;
                        QuickEditTarget = ladderHeader;
                    }

                    TextBox last = null;
                    if (QuickEditTarget is LadderControl control)
                    {
                        // The comment box covers the control's comment rectangle, 4 px left, 3 px
                        // up and 28 px wider, and at least 20 px tall. For example, a rectangle at
                        // (100, 300) of size 200 by 15 gives a box at (96, 297) of size 228 by 20.
                        commentEditTextBox.Bounds = new Rectangle(
                            ((int)control.CommentRect.X) - 4,
                            ((int)control.CommentRect.Y) - 3,
                            ((int)control.CommentRect.Width) + 28,
                            (int)Math.Max(20, control.CommentRect.Height));
                        commentEditTextBox.Text = control.Comment;
                        commentEditTextBox.Enabled = commentEditTextBox.Visible = true;
                        last = commentEditTextBox;
                    }

                    if (QuickEditTarget is LadderCommand command)
                    {
                        // Header boxes stack upward from 20 px above the command, 21 px apart: the
                        // third header lowest, then the second, then the first. Output commands
                        // get 118 px wide boxes and others 98 px. A header whose text is null gets
                        // no box, and its stored rectangle stays unchanged.
                        var loc = command.Bound.Location - new Size(4, 20);

                        if (command.HeaderText3 is not null)
                        {
                            var bounds = headerEditTextBox3.Bounds = command.headerRect3 = new Rectangle(loc, new(command.Function == LadderCommand.FunctionType.OUTPUT ? 118 : 98, 20));
                            headerEditTextBox3.Text = command.HeaderText3;
                            headerEditTextBox3.Enabled = headerEditTextBox3.Visible = true;
                            last = headerEditTextBox3;
                            loc -= new Size(0, 21);
                        }
                        if (command.HeaderText2 is not null)
                        {
                            var bounds = headerEditTextBox2.Bounds = command.headerRect2 = new Rectangle(loc, new(command.Function == LadderCommand.FunctionType.OUTPUT ? 118 : 98, 20));
                            headerEditTextBox2.Text = command.HeaderText2;
                            headerEditTextBox2.Enabled = headerEditTextBox2.Visible = true;
                            last = headerEditTextBox2;
                            loc -= new Size(0, 21);
                        }
                        if (command.HeaderText1 is not null)
                        {
                            var bounds = headerEditTextBox.Bounds = command.headerRect = new Rectangle(loc, new(command.Function == LadderCommand.FunctionType.OUTPUT ? 118 : 98, 20));
                            headerEditTextBox.Text = command.HeaderText1;
                            headerEditTextBox.Enabled = headerEditTextBox.Visible = true;
                            last = headerEditTextBox;
                        }
                    }
                    // Focus goes to the box shown last: the first header when it exists, otherwise
                    // the second or third header, otherwise the comment box.
                    last?.Focus();
                    ResumeLayout();
                });
            }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Writes the boxes back unless cancelled, then hides and disables all of them; with
        /// activateEditor it also activates the view.
        /// </summary>
        public void QuickEditEnd(bool cancel = false, bool activateEditor = false)
        {
            try
            {
                this.SafeInvoke(() =>
                {
                    // On commit, all three header texts are written, trimmed, even if their boxes
                    // were not shown. A cancel skips writing entirely and only hides the boxes.
                    // The target is read once, because a header write ends the quick edit through
                    // ValuesChanged and clears QuickEditTarget before the comment is written.
                    var target = QuickEditTarget;
                    if (!cancel)
                    {
                        if (target is LadderCommand command)
                        {
                            command.HeaderText1 = headerEditTextBox.Text.Trim();
                            command.HeaderText2 = headerEditTextBox2.Text.Trim();
                            command.HeaderText3 = headerEditTextBox3.Text.Trim();
                            Toolbox.Instance?.SetSelectedObject(command, EditMode != EditMode.Monitoring);
                        }
                        if (target is LadderControl control)
                        {
                            control.Comment = commentEditTextBox.Text.Trim();
                            Toolbox.Instance?.SetSelectedObject(control, EditMode != EditMode.Monitoring);
                        }
                    }
                    SuspendLayout();
                    QuickEditTarget = null;
                    commentEditTextBox.Visible = commentEditTextBox.Enabled = false;
                    headerEditTextBox.Visible = headerEditTextBox.Enabled = false;
                    headerEditTextBox2.Visible = headerEditTextBox2.Enabled = false;
                    headerEditTextBox3.Visible = headerEditTextBox3.Enabled = false;
                    // Clearing the active control hands the keys back to the form; ProcessCmdKey
                    // ignores keys while the comment or first header box is still enabled.
                    ActiveControl = null;
                    ResumeLayout();
                    if (activateEditor) Activate();
                });
            }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Inserts an empty rung, then fills it from the clipboard. The index is the selected
        /// rung's RungNumber, minus one for Above. For example, a selected rung number 4 inserts at
        /// list index 4 for Below and 3 for Above. With no rung selected, the new rung is appended.
        /// </summary>
        private void PasteLadderRung(bool aboveSelected = false)
        {
            var pastedRung = new LadderRung(this);
            if (SelectedRung is not null)
            {
                int pasteRungIndex = SelectedRung.rungData.RungNumber + (aboveSelected ? -1 : 0);
                rungList.Insert(pasteRungIndex, pastedRung);
            }
            else
            {
                rungList.Add(pastedRung);
            }
            pastedRung.PasteOverFromClipboard();
        }

        /// <summary>
        /// Copies every rung of the view into the program as a new array, in view order, then
        /// resets the title to the program name. It throws when there is no program or the program
        /// has no name.
        /// </summary>
        public override void Save()
        {
            if (LadderProgram is null) throw new Exception();
            if (string.IsNullOrEmpty(LadderProgram.Name)) throw new Exception();

            List<Rung> rungs = [];
            foreach (LadderRung rung in rungList)
            {
                rungs.Add(rung.Save());
            }
            LadderProgram.Rungs = [.. rungs];
            this.SafeInvoke(() => Text = LadderProgram.Name);
            base.Save();
        }

        /// <summary>
        /// The dock panel's persist string is the type name followed by ":" and the program name,
        /// so it changes when the program is renamed.
        /// </summary>
        protected override string GetPersistString()
        {
            return GetType().ToString() + ":" + LadderProgram.Name;
        }

        static XmlSerializer xSerializer = new(typeof(LdrCmdFormat));
        /// <summary>
        /// Deserialized once per process from the embedded XML resource and shared by every view; a
        /// null result becomes an empty format object.
        /// </summary>
        public static LdrCmdFormat LdrCmdFmt = (xSerializer.Deserialize(new StringReader(Resources.LdrCmdFormat)) as LdrCmdFormat) ?? new();

        /// <summary>
        /// Handles editing shortcuts. Monitor views, and views with the comment or first header box
        /// enabled, return false at once, so nothing is handled here. Every other path ends in
        /// base.ProcessCmdKey.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (EditMode == EditMode.Monitoring || commentEditTextBox.Enabled || headerEditTextBox.Enabled) return false;

            // The upper 16 bits hold the modifier flags and the lower 16 the key code. For
            // example, Ctrl+C splits into Keys.Control and Keys.C.
            Keys invokingKey = keyData & unchecked((Keys)0xFFFF0000);
            Keys actualKey = keyData & (Keys)0x0000FFFF;

            // Control Operation
            if ((invokingKey & Keys.Control) == Keys.Control)
            {
                if (actualKey == Keys.F) findToolStripMenuItem_Click(null, new()); // Find
                else if (actualKey == Keys.C) // Copy
                {
                    // Copy takes the selected command unless it is a short placeholder, and
                    // otherwise the selected rung.
                    if (SelectedContact is not null and not { IsShort: true }) SelectedContact.CopyToClipboard();
                    else SelectedRung?.CopyToClipboard();
                }
                else if (actualKey == Keys.V) // Paste
                {
                    // Paste goes over the selected command when there is one; otherwise it inserts
                    // a rung above when Shift is held and below when it is not.
                    if (SelectedContact is not null) SelectedContact.PasteOverFromClipboard();
                    else if ((Control.ModifierKeys & Keys.Shift) != 0) PasteLadderRung(true); //Paste Above
                                                                    else PasteLadderRung(); //Paste Below
                }
            }
            // Alt Operation
            else if ((invokingKey & Keys.Alt) == Keys.Alt)
            {
                if (actualKey == Keys.Up) moveUpToolStripMenuItem_Click(this, EventArgs.Empty);
                else if (actualKey == Keys.Down) moveDownToolStripMenuItem_Click(this, EventArgs.Empty);
            }
            // No Invoking Key
            else
            {
                // The arrow keys move the rung selection one step and stop at the first and last
                // rung; with no rung selected they do nothing.
                if (actualKey == Keys.Up)   // [Arrow-Up]: User selects rung above
                {
                    LadderRung selectedRung = SelectedRung;
                    if (selectedRung is not null)
                    {
                        int index = rungList.IndexOf(selectedRung);
                        if (index >= 1) SelectedRung = rungList[index - 1];
                    }
                }
                else if (actualKey == Keys.Down)    // [Arrow-Down]: User selects rung below
                {
                    LadderRung selectedRung = SelectedRung;
                    if (selectedRung is not null)
                    {
                        int index = rungList.IndexOf(selectedRung);
                        if (index < rungList.Count - 1) SelectedRung = rungList[index + 1];
                    }
                }
            }
            // This and the checks below sit outside the modifier branches, so they also fire with
            // a modifier held; Ctrl+Delete deletes as well.
            if (actualKey == Keys.Delete)   // [Delete]: Delete selected contact or delete selected rung
            {
                if (SelectedContact is not null)
                {
                    deleteContactToolStripMenuItem_Click(null, new());
                }
                else if (SelectedRung is not null)
                {
                    deleteRungToolStripMenuItem_Click(null, new());
                }
            }
            // Escape leaves branch insert and cancels any pending toolbox action, resetting the
            // cursor.
            if (actualKey == Keys.Escape)   // [Escape]: Cancel selection in various modes
            {
                if (EditMode == EditMode.BranchInsert)
                {
                    EditMode = EditMode.Default;
                }

                // Cancel the current edit action, set cursor back
                if (Toolbox.Instance?.EditAction is not null)
                {
                    Cursor = Cursors.Default;
                    Toolbox.Instance.EditAction = null;
                    Redraw = true;
                }
            }
            // Enter opens header and comment editing for the selected command only, never for a
            // rung.
            if (actualKey == Keys.Enter)
            {
                if (!headerEditTextBox.Enabled && selectedContact is not null)
                {
                    QuickEditStart(false, true);
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }


        /// <summary>
        /// Skipped when the main window closes. Otherwise it stops this view's instance monitoring
        /// and unsubscribes, saves editor views and removes the view from the registry. It then
        /// turns device monitoring off when no monitor view remains and hides the toolbox when no
        /// editor remains.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (e is FormClosingEventArgs f && f.CloseReason is CloseReason.MdiFormClosing) return;

            // Editor views also pass through here, with RuntimeID 255.
            OnMonitorStateChanged(false);
            MelsaVio.Device.Monitor.StateChanged -= OnMonitorStateChanged;

            // Only editors save, so closing an editor always writes its rungs back into the
            // program.
            if (LadderInstance is null) Save();

            if (DisplayedDocuments.TryGetValue(LadderProgram.Name, out var dict))
            {
                dict.Remove(LadderInstance?.Name ?? "");
                if (dict.Count == 0) DisplayedDocuments.Remove(LadderProgram.Name);
            }
            else
            {
                // When no entry exists under the current program name, every entry is searched for
                // this exact view instead.
                foreach (var (progName, pgm) in DisplayedDocuments.ToArray())
                {
                    foreach (var (instName, view) in pgm.ToArray())
                    {
                        if (view == this)
                        {
                            pgm.Remove(instName);
                            if (pgm.Count == 0) DisplayedDocuments.Remove(progName);
                        }
                    }
                }
            }
            var alreadyOpenStandAlone = false;
            foreach (var (name, pgm) in DisplayedDocuments)
            {
                if (pgm.ContainsKey(""))
                {
                    alreadyOpenStandAlone = true;
                    break;
                }
            }

            // Device monitoring stays on while any monitor view is still registered.
            if (MelsaVio.Device.Monitor.Monitoring && !DisplayedDocuments.Any(x => x.Value.Any(y => y.Key != "")))
            {
                MelsaVio.Device.Monitor.ToggleMonitoring(false);
            }
            if (!alreadyOpenStandAlone) Toolbox.Instance?.Hide();
            MelsaVio.Device.Session.InstancesUpdated -= OnInstanceStatusUpdate;
            MelsaVio.Device.Session.ConnectionChanged -= OnConnectionChanged;
            Thread.Sleep(25);
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            Redraw = true;
            base.OnClientSizeChanged(e);
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            Redraw = true;
            base.OnClientSizeChanged(e);
        }

        /// <summary>
        /// Becomes the active editor, forcing a full redraw and enabling the toolbox. A monitor
        /// shows its mapped slaves and brings up the master status view; an editor brings up the
        /// toolbox when it is hidden.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            Redraw = true;
            ActiveLadderEditor = this;
            if (Toolbox.Instance is not null) Toolbox.Instance.Enabled = true;

            if (LadderInstance is not null)
            {
                string s = "";
                s += LadderInstance.GetSlavemapString(Project?.SlaveLibrary);
                labelSlaves.Text = s;

                if (!MasterStatusView.Instance.Visible) if (MainForm.Instance?.dockPanel is not null)
                    {
                        var dockPanel = MainForm.Instance.dockPanel;
                        MasterStatusView.Instance.Show(dockPanel, DockState.DockRight);
                    }
            }
            else if (Toolbox.Instance?.Visible == false) if (MainForm.Instance?.dockPanel is not null)
                {
                    var dockPanel = MainForm.Instance.dockPanel;
                    Toolbox.Instance.Show(dockPanel, DockState.DockRight);
                }
        }

        /// <summary>
        /// A monitor clears the toolbox selection. The view gives up the active-editor slot only
        /// when it still holds it.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            if (EditMode == EditMode.Monitoring) Toolbox.Instance?.SetSelectedObject(null, false);

            Invalidate();
            if (Toolbox.Instance is not null)
            {
                Toolbox.Instance.Enabled = true;
            }

            if (ActiveLadderEditor == this) ActiveLadderEditor = null;
        }

        /// <summary>
        /// Shows an I-beam over the header only while idle: Default mode, no toolbox action, no
        /// drag and no connector under the mouse.
        /// </summary>
        private void Panel1_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (EditMode == EditMode.Default && Toolbox.Instance?.EditAction is null && !dragStart && VerticalConnector.SelectedConnector is null)
            {
                if (ladderHeader.IsMouseOver(TranslatedMousePosition))
                {
                    Cursor = Cursors.IBeam;
                    return;
                }
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Tracks the mouse in canvas coordinates. While a connector is dragged it moves that
        /// connector; otherwise it finds the branch body or connector under the mouse in the first
        /// visible rung hit. Every command's hover flag is updated on every move.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Only the low 16 bits are kept, so a coordinate of -1 becomes 65535.
            int x = e.Location.X & 0xFFFF;
            int y = e.Location.Y & 0xFFFF;
            TranslatedMousePosition = new Point(x, y);

            if (EditMode == EditMode.Default && Toolbox.Instance?.EditAction is null)
            {
                if (dragStart && VerticalConnector.SelectedConnector is not null)
                {
                    VerticalConnector.SelectedConnector.XPosition = TranslatedMousePosition.X;
                    if (SelectedRung is not null) SelectedRung.Redraw = true;
                    Invalidate();
                }
                else
                {
                    // The hover connector is cleared first and set again only when the mouse is
                    // over a connector; OnMouseDown starts a drag only when this left one set.
                    VerticalConnector.SelectedConnector = null;
                    foreach (LadderRung rung in viewableRungs)
                    {
                        if (rung.IsMouseOver(TranslatedMousePosition))
                        {
                            contextMenuType = ContextMenuType.Contact;
                            foreach (var branch in rung.branches)
                            {
                                if (branch.IsOverBranch(TranslatedMousePosition))
                                {
                                    contextMenuType = ContextMenuType.Branch;
                                    selectedBranch = branch;
                                    break;
                                }
                                else if (branch.IsOverLeftVConnector(TranslatedMousePosition))
                                {
                                    contextMenuType = ContextMenuType.Branch;
                                    Cursor = Cursors.SizeWE;
                                    selectedBranch = branch;
                                    VerticalConnector.SelectedConnector = branch.left;
                                    break;
                                }
                                else if (branch.IsOverRightVConnector(TranslatedMousePosition))
                                {
                                    contextMenuType = ContextMenuType.Branch;
                                    Cursor = Cursors.SizeWE;
                                    selectedBranch = branch;
                                    VerticalConnector.SelectedConnector = branch.right;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
            }

            // Hover flags use the raw event location and cover every rung, not only the visible
            // ones.
            foreach (var rung in rungList)
            {
                foreach (var contact in rung.Contacts)
                {
                    contact.Hovered = contact.IsMouseOver(e.Location);
                }
            }
            Panel1_OnMouseMove(sender, e);
        }

        /// <summary>
        /// Finishes a connector drag in Default mode. A valid drop moves the branch end into the
        /// gap the mouse lies in. An invalid drop snaps the connector back beside the branch's
        /// first or last contact. The dragged connector is cleared on any release in Default mode.
        /// </summary>
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (EditMode == EditMode.Default)
            {
                if (dragStart)
                {
                    dragStart = false;
                    if (SelectedRung is not null) SelectedRung.Redraw = true;
                    if (selectedBranch is not null && VerticalConnector.SelectedConnector is not null)
                    {
                        if (validBranchPlacement)
                        {
                            // The loop searches for the gap with LocXpos[i-1] < x < LocXpos[i].
                            // For i = 0 the index -1 throws, and the catch sets the lower bound to
                            // 0. The left connector then updates from i + 1 and the right from i.
                            for (int i = 0; i < LadderRung.LocXpos.Length; i++)
                            {
                                int xtemp;
                                try
                                {
                                    xtemp = LadderRung.LocXpos[i - 1];
                                }
                                catch
                                {
                                    xtemp = 0;
                                }

                                if (TranslatedMousePosition.X < LadderRung.LocXpos[i])
                                {
                                    if (TranslatedMousePosition.X > xtemp)
                                    {
                                        if (VerticalConnector.SelectedConnector == selectedBranch.left) selectedBranch.UpdateFromLeft(i + 1, true);
                                        else if (VerticalConnector.SelectedConnector == selectedBranch.right) selectedBranch.UpdateFromRight(i, true);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Left snaps to the first contact's column minus LEFT_MARGIN; right
                            // snaps to the last contact's column plus 90 plus LEFT_MARGIN. For
                            // example, a first contact at position 3 puts the left connector at
                            // LocXpos[2] - 15.
                            if (VerticalConnector.SelectedConnector == selectedBranch.left)
                                VerticalConnector.SelectedConnector.XPosition = LadderRung.LocXpos[selectedBranch.contacts[0].contactData.Position - 1] - LEFT_MARGIN;

                            else if (VerticalConnector.SelectedConnector == selectedBranch.right)
                                VerticalConnector.SelectedConnector.XPosition = LadderRung.LocXpos[selectedBranch.contacts.Last().contactData.Position - 1] + 90 + LEFT_MARGIN;
                        }
                    }

                    Cursor = Cursors.Default;
                }
                VerticalConnector.SelectedConnector = null;
            }
            Invalidate();
        }

        /// <summary>
        /// A short placeholder gets a menu of the contact types allowed at its place: output-side
        /// types in the output position, input types elsewhere. Any other target opens quick edit
        /// for the rung and command.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (selectedContact?.contactData.ContactType is ContactType.Short or ContactType.ShortOutput)
            {
                var contextMenuStrip = new ContextMenuStrip();
                if (selectedContact.contactData.Position == (int)LadderPosition.Output)
                {
                    contextMenuStrip.Items.AddRange(
                    [
                        new ToolStripMenuItem("Output", null, (_, _) => { SetContactType(this, ContactType.Output); }),
                        new ToolStripMenuItem("Move", null, (_, _) => { SetContactType(this, ContactType.Move); }),
                        new ToolStripMenuItem("Move Range", null, (_, _) => { SetContactType(this, ContactType.MoveRange); }),
                        new ToolStripMenuItem("Math", null, (_, _) => { SetContactType(this, ContactType.Math); }),
                        new ToolStripMenuItem("Timer / Counter", null, (_, _) => { SetContactType(this, ContactType.TC); }),
                        new ToolStripMenuItem("Reset Timer / Counter", null, (_, _) => { SetContactType(this, ContactType.Reset); }),
                        new ToolStripMenuItem("Send Message", null, (_, _) => { SetContactType(this, ContactType.SendMessage); }),
                    ]);
                }
                else
                {
                    contextMenuStrip.Items.AddRange(
                    [
                        new ToolStripMenuItem("NO Contact", null, (_, _) => { SetContactType(this, ContactType.NO); }),
                        new ToolStripMenuItem("NC Contact", null, (_, _) => { SetContactType(this, ContactType.NC); }),
                        new ToolStripMenuItem("Compare", null, (_, _) => { SetContactType(this, ContactType.Compare); }),
                    ]);
                }
                contextMenuStrip.Show(MousePosition);
            }
            else
            {
                QuickEditStart(true, true);
            }
        }

        /// <summary>
        /// Replaces the selected command in its rung with a new one of the given type; it needs
        /// both a rung and a command selected.
        /// </summary>
        internal static void SetContactType(LadderView ladderView, ContactType type)
        {
            if (ladderView.SelectedRung is null || ladderView.SelectedContact is null) return;
            ladderView.SelectedRung.OverwriteContact(ladderView.SelectedContact, type);
        }

        /// <summary>
        /// Set some context menu items as enabled/disabled by context
        /// </summary>
        /// <param name="dropDownItems">Set of menu items that should be as default</param>
        /// <param name="enableAll">true: enable all items inside, false: enable items if they belongs to current context</param>
        private void ToggleContextMenuItemsEnable(ToolStripItemCollection dropDownItems, bool enableAll)
        {
            foreach (ToolStripItem item in dropDownItems)
            {
                // enable all menu items
                if (enableAll)
                {
                    item.Enabled = true;
                }
                else
                {
                    // if upper menu belongs to superior object, disable it
                    // e.g if selectedbranch is inside the selectedrung region,
                    // branch menu items should be disabled
                    if ((item.MergeIndex < (int)contextMenuType) && item.MergeIndex >= 0)
                    {
                        item.Enabled = false;
                    }
                    // if not, it is enabled by default
                }

                if (item is ToolStripMenuItem parent && parent.DropDownItems.Count > 0)
                {
                    // Children are processed first, so the parent check below sees their final
                    // state.
                    ToggleContextMenuItemsEnable(parent.DropDownItems, enableAll);
                    if (!enableAll)
                    {
                        // if at least one child item is enabled, don't disable the selected item
                        var shouldBeEnabled = false;
                        foreach (ToolStripItem child in parent.DropDownItems)
                        {
                            shouldBeEnabled |= child.Enabled;
                        }
                        if (!shouldBeEnabled)
                        {
                            item.Enabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks what a click selects, then either applies the pending toolbox action or starts a
        /// drag or branch insert for a left click, or resets the mode for a right click. A click on
        /// the header only selects the header in the toolbox and returns.
        /// </summary>
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // An open quick edit is committed, not cancelled, before the click is handled.
            QuickEditEnd(false, true);
            // Activate does not move the keyboard focus under Mono; the click takes it.
            Focus();
            // A dock panel's auto-hide pane that is slid out is collapsed.
            if (DockPanel?.ActiveAutoHideContent is not null)
            {
                DockPanel.ActiveAutoHideContent = null;
            }
            Toolbox.Instance?.SetSelectedObject(null, EditMode != EditMode.Monitoring);

            if (ladderHeader.IsMouseOver(e.Location))
            {
                Toolbox.Instance?.SetSelectedObject(ladderHeader, EditMode != EditMode.Monitoring);
                return;
            }

            // The selection is cleared before the hit tests, so a click on empty space deselects.
            contextMenuType = ContextMenuType.None;
            SelectedRung = null;
            SelectedContact = null;
            if (e.Button == MouseButtons.Right) selectedBranch = null;

            foreach (var rung in viewableRungs)
            {
                if (rung.IsMouseOver(TranslatedMousePosition))
                {
                    contextMenuType = ContextMenuType.Contact;
                    SelectedRung = rung;
                    break;
                }
            }
            // Rerunning the hover logic refreshes the branch and connector under the mouse, which
            // the drag start below depends on.
            OnMouseMove(sender, e);

            if (SelectedRung is not null)
            {
                foreach (var branch in SelectedRung.branches)
                {
                    // A branch is selected when its first contact is in the output position and
                    // under the mouse, so Delete on that output can remove the whole branch.
                    if (branch.contacts[0].contactData.Position == (int)LadderPosition.Output && branch.contacts[0].IsMouseOver(TranslatedMousePosition))
                    {
                        contextMenuType = ContextMenuType.Contact;
                        selectedBranch = branch;
                        break;
                    }
                }

                // There is no break, so when commands overlap the last one hit is selected.
                foreach (var contact in SelectedRung.ladderCommandList)
                {
                    if (contact.IsMouseOver(TranslatedMousePosition))
                    {
                        contextMenuType = ContextMenuType.Contact;
                        SelectedContact = contact;
                    }
                }
            }

            if (e.Button == MouseButtons.Left && EditMode != EditMode.Monitoring)
            {
                // A pending toolbox action applies to this view and is dropped afterward unless
                // Ctrl is held, which lets several be placed. After the full redraw, quick edit
                // opens on the resulting command.
                if (Toolbox.Instance?.EditAction is LadderViewEventHandler eventHandler)
                {
                    Toolbox.Instance.EditAction(this);
                    if (!ModifierKeys.HasFlag(Keys.Control))
                    {
                        Cursor = Cursors.Default;
                        Toolbox.Instance.EditAction = null;
                    }
                    Redraw = true;
                    Refresh();
                    QuickEditStart(false, true);
                }
                else switch (EditMode)
                    {
                        case EditMode.Default:      // User is dragging a branch point. For this class, find the current vConnector that is being dragged around
                            // A drag starts only when the hover test left a connector under the
                            // mouse.
                            if (VerticalConnector.SelectedConnector is not null) dragStart = true;
                            break;

                        case EditMode.BranchInsert:
                            // User is placing a branch

                            // Cycle all branch points to see if the mouse is near it (user does not need to click exactly on it)
                            foreach (var point in branchPoints)
                            {
                                // Find the LadderRung that contains this branch point
                                var rung = rungList[point.rungNumber - 1];

                                // Check if this branch lies within the current mouse position
                                if (rung is not null && point.MouseOver(TranslatedMousePosition))
                                {
                                    // Check if this is the first point clicked
                                    if (startBranchPoint is null)
                                    {
                                        // Position 6 is the output point.
                                        if (point.position == 6)
                                        {
                                            // The output point was the first point
                                            rung.AddNewOutputBranch(point);
                                            // Each mode change clears branchPoints, which this
                                            // loop iterates, so the break that follows must stay.
                                            // With Ctrl held, setting BranchInsert again generates
                                            // fresh points for the next branch.
                                            EditMode = EditMode.Default;
                                            if ((ModifierKeys & Keys.Control) != 0) EditMode = EditMode.BranchInsert;
                                            break;
                                        }

                                        startBranchPoint = point;
                                        startBranchPoint.selected = true;
                                        break;
                                    }

                                    // Check to see if trying to place the branch within itself, such as from [1-2] to [2-3]
                                    if (startBranchPoint.position < point.position)
                                    {
                                        // A second point at a lower or equal position is ignored,
                                        // and the first point stays chosen.
                                        rung.AddNewInputBranch(startBranchPoint, point);
                                        EditMode = EditMode.Default;
                                    }
                                    break;
                                }
                            }
                            break;
                    }
            }

            // A right click in an editor returns to Default mode and drops any toolbox action. It
            // then sets which copy and paste items the context menu offers for the new selection.
            if (e.Button == MouseButtons.Right)
            {
                if (EditMode != EditMode.Monitoring) EditMode = EditMode.Default;
                if (Toolbox.Instance is not null) Toolbox.Instance.EditAction = null;

                this.copyContactToolStripMenuItem.Enabled = SelectedContact is not null and not { IsShort: true };
                this.pasteContactToolStripMenuItem.Enabled = SelectedContact is not null;
                (this.copyRungToolStripMenuItem.Enabled, this.pasteRungToolStripMenuItem.Enabled) = (SelectedRung is not null, SelectedRung is not null);
                Cursor = Cursors.Default;
            }
            OnScroll(new(ScrollEventType.ThumbPosition, panel1.VerticalScroll.Value, ScrollOrientation.VerticalScroll));
            canvasPanel.Invalidate();
        }

        /// <summary>
        /// The wheel scrolls the panel, so the visible rungs are recomputed before the event passes
        /// on.
        /// </summary>
        private void OnMouseWheel(object sender, MouseEventArgs e)
        {
            OnVerticalScrollValueChanged(null, new ScrollEventArgs(ScrollEventType.EndScroll, 0));
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// With a session, the status view receives the device's instance states. When the session
        /// goes away, every monitor view in the registry is closed, not only this one.
        /// </summary>
        private void OnConnectionChanged(MelsaVio.Device.Session session)
        {
            if (session is not null)
            {
                OnInstanceStatusUpdate(session.Device.Instances);
                return;
            }
            foreach (var pgm in DisplayedDocuments.Values.ToArray())
            {
                foreach (var view in pgm.Values.ToArray())
                {
                    if (view.LadderInstance is not null) view.Close();
                }
            }
        }

        private void OnInstanceStatusUpdate(InstanceStatus[] status)
        {
            StatusView?.OnStatusUpdate(status);
        }

        /// <summary>
        /// Resolves an address through the monitored instance and reads its raw 32-bit value from
        /// the update. A float address reinterprets those bits, so 1065353216 reads as 1.0; any
        /// other type converts the integer, giving 1065353216.0. Returns false when there is no
        /// address, no instance mapping or no value in this update.
        /// </summary>
        private bool TryReadMonitorValue(LogicalAddress address, PLCUpdate update, out MonitorValue value)
        {
            value = default;
            if (address is null || LadderInstance?.Resolve(address) is not MonitorAddress monitorAddress) return false;
            if (!update.Files.TryGetValue(monitorAddress, out int raw)) return false;
            value = (MonitorValue)(address.GetCompileType() == typeof(float) ? BitConverter.Int32BitsToSingle(raw) : (double)raw);
            return true;
        }

        /// <summary>
        /// Refreshes every enabled command of every enabled rung. Each source starts from its
        /// previous value; constants overwrite it, and addresses overwrite it only when this update
        /// carries them. MonitorData is assigned only when it differs. The status view gets the raw
        /// update, then a UI-thread callback repaints only if an invalidation is pending.
        /// </summary>
        private void OnPLCUpdate(PLCUpdate update)
        {
            if (!MelsaVio.Device.Session.Get(out var session) || session.Device.Project is null) return;
            // A view without an instance has nothing to monitor.
            if (RuntimeID == 255) return;

            foreach (var rung in rungList)
            {
                if (!rung.Enabled) continue;
                foreach (var command in rung.ladderCommandList)
                {
                    if (!command.Enabled) continue;

                    var src1 = command.MonitorData.Src1;
                    var src2 = command.MonitorData.Src2;
                    var dest = command.MonitorData.Dest;

                    if (command.Source1 is ConstValue constValue1) src1 = (MonitorValue)(double)constValue1.Value;
                    else if (TryReadMonitorValue(command.Source1 as LogicalAddress, update, out var value1)) src1 = value1;

                    if (command.Source2 is ConstValue constValue2) src2 = (MonitorValue)(double)constValue2.Value;
                    else if (TryReadMonitorValue(command.Source2 as LogicalAddress, update, out var value2)) src2 = value2;

                    if (TryReadMonitorValue(command.Dest, update, out var destValue)) dest = destValue;

                    MonitorData monitorData = new() { Src1 = src1, Src2 = src2, Dest = dest };
                    if (monitorData != command.MonitorData) command.MonitorData = monitorData;
                }
            }
            StatusView?.OnPLCUpdate(update);
            if (IsDisposed || Disposing) return;
            BeginInvoke(new Action(() =>
            {
                if (IsDisposed || Disposing) return;
                if (invalidateQueued) Refresh();
            }));
        }

        /// <summary>
        /// Registers this instance with the device monitor, then subscribes to updates and applies
        /// the current state at once, or unsubscribes. When turning on, every command refreshes
        /// itself and commands at position 1 also push state downstream. Every rung is flagged for
        /// redraw, and the label turns lime while monitoring and yellow otherwise.
        /// </summary>
        private void OnMonitorStateChanged(bool monitoring)
        {
            MelsaVio.Device.Monitor.ToggleInstance(RuntimeID, monitoring);
            if (monitoring)
            {
                OnPLCUpdate(MelsaVio.Device.Monitor.CurrentState);
                MelsaVio.Device.Monitor.PLCUpdated += OnPLCUpdate;
            }
            else
            {
                MelsaVio.Device.Monitor.PLCUpdated -= OnPLCUpdate;
            }
            foreach (var rung in rungList)
            {
                if (monitoring)
                {
                    foreach (var command in rung.ladderCommandList)
                    {
                        command.UpdateContact();
                        if (command.contactData.Position == 1) command.UpdateDownstream();
                    }
                }
                rung.Redraw = true;
            }
            BeginInvoke(new Action(() =>
            {
                monitoringLabel.BackColor = monitoring ? Color.Lime : Color.Yellow;
                Refresh();
            }));
        }

        /// <summary>
        /// Every invalidation is recorded so that OnPLCUpdate knows a repaint is pending.
        /// </summary>
        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            invalidateQueued = true;
            base.OnInvalidated(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            try
            {
                canvasPanel.Invalidate();
                // A full redraw rebuilds the canvas at the whole program height and recomputes
                // the visible rungs. Otherwise only the visible rungs are drawn onto the existing
                // canvas.
                if (Redraw)
                {
                    canvasPanel.Canvas = new(CANVAS_WIDTH, CalculateProgramHeight(e.Graphics), System.Drawing.Imaging.PixelFormat.Format32bppRgb);
                    UpdateViewableRungs(true);
                }
                // A full redraw draws every rung; otherwise only the visible rungs are drawn. The
                // redraw field is then cleared directly so that the rungs are not flagged again.
                Draw(canvasPanel.Canvas, canvasPanel.CanvasGraphics, Redraw, !Redraw);
                redraw = false;
                invalidateQueued = false;
            }
            catch (Exception ex)
            {
                // Paint exceptions are reported to the user and do not propagate.
                IDE.NotifyUser(NotifyType.ERROR_MISC, ex);
            }
        }

        /// <summary>
        /// Draws the header, the rungs, the rails, any dragged connector and, in branch insert, the
        /// branch points. Rungs are laid out downward from 30 px below the header. In viewable-only
        /// mode the y offset skips the heights of the rungs above the first visible one.
        /// </summary>
        public void Draw(Bitmap image, Graphics graphics, bool fullDraw, bool viewableOnly = true)
        {
            if (fullDraw) graphics.Clear(BackColor);
            graphics.DrawRectangle(new(Color.White, 1), Rectangle.Round(ladderHeader.CommentRect));
            graphics.DrawString(LadderProgram.Description, ladderHeader.Font, ladderHeader.Brush, ladderHeader.CommentRect, commentFormat);
            ladderHeader.Redraw = false;
            int y = (int)ladderHeader.CommentRect.Bottom + 30;
            // For example, a header bottom of 95 and two hidden rungs of 150 each put the first
            // visible rung at y 125 + 300 = 425.
            if (viewableOnly && viewableRungs.Count > 0)
            {
                foreach (var rung in rungList)
                {
                    if (rung == viewableRungs[0]) break;
                    y += rung.Bound.Height;
                }

                foreach (var rung in viewableRungs)
                {
                    rung.Draw(graphics, y, false, false);
                    // While the toolbox has an action type other than NONE, visible commands of
                    // that function type also get their bounds outlined.
                    if (Toolbox.Instance is null or { ActionType: not LadderCommand.FunctionType.NONE })
                        foreach (var command in rung.ladderCommandList)
                        {
                            if (command.Function == Toolbox.Instance?.ActionType)
                                command.DrawBound(graphics);
                        }
                    y += rung.Bound.Height;
                }
            }
            else if (rungList.Count > 0)
            {
                foreach (var rung in rungList)
                {
                    rung.Draw(graphics, y, false, false);
                    y += rung.Bound.Height;
                }
            }

            DrawMargins(graphics, image.Height, bluePen);
            DrawDragConnector(graphics);

            if (EditMode == EditMode.BranchInsert) foreach (var point in branchPoints) point.Draw(graphics);
            // Opens the contact-type menu as if the command had been double-clicked; the handler
            // reads only the selection, not the synthetic event.
            if (contactChanged && SelectedContact is not null)
            {
                OnMouseDoubleClick(new(MouseButtons.Left, 0, 0, 0, 0));
                contactChanged = false;
            }

            // Only editor views refresh the RAM label, and it shows the active editor's usage.
            if (LadderInstance is null) UpdateRAMDisplay();
        }

        /// <summary>
        /// Selection level for the context menu, compared with each item's MergeIndex in
        /// ToggleContextMenuItemsEnable.
        /// </summary>
        public ContextMenuType contextMenuType;

        /// <summary>
        /// Shared by every view and by printing; changing it changes all of them.
        /// </summary>
        public static System.Drawing.StringFormat commentFormat = new(StringFormatFlags.NoClip)
        {
            LineAlignment = StringAlignment.Near,
            Alignment = StringAlignment.Center,
            Trimming = StringTrimming.Word
        };
        public static System.Drawing.StringFormat leftAlignFormat = new(StringFormatFlags.LineLimit)
        {
            LineAlignment = StringAlignment.Near,
            Alignment = StringAlignment.Near,
            Trimming = StringTrimming.Character
        };
        private static readonly System.Drawing.Pen blackPen = new(Color.FromKnownColor(KnownColor.Black), PEN_WIDTH);
        private static readonly System.Drawing.Pen bluePen = new(Color.FromKnownColor(KnownColor.Blue), PEN_WIDTH);

        private void DrawMargins(System.Drawing.Graphics graphics, int height, System.Drawing.Pen pen)
        {
            graphics.DrawLine(pen, new(LEFT_MARGIN, 0), new(LEFT_MARGIN, height));
            graphics.DrawLine(pen, new(RIGHT_MARGIN, 0), new(RIGHT_MARGIN, height));
        }

        /// <summary>
        /// Draws only while a connector is dragged. Red marks an invalid spot: past the
        /// second-to-last column plus 120, or within 90 px of any column's start. White marks a
        /// valid one. The result is stored in validBranchPlacement for OnMouseUp. For example, with
        /// a column starting at 200, x 250 is invalid and x 300 is valid unless another column
        /// starts between 210 and 300.
        /// </summary>
        private void DrawDragConnector(System.Drawing.Graphics graphics)
        {
            if (VerticalConnector.SelectedConnector is null)
            {
                return;
            }
            if (dragStart)
            {
                if (TranslatedMousePosition.X >= (LadderRung.LocXpos[^2] + 90 + 30))
                {
                    VerticalConnector.SelectedConnector.Draw(graphics, new(Brushes.Red, PEN_WIDTH));
                    validBranchPlacement = false;
                    return;
                }

                for (int i = 0; i < LadderRung.LocXpos.Length; i++)
                {
                    if (TranslatedMousePosition.X >= LadderRung.LocXpos[i])
                    {
                        if (TranslatedMousePosition.X <= (LadderRung.LocXpos[i] + 90))
                        {
                            VerticalConnector.SelectedConnector.Draw(graphics, new(Brushes.Red, PEN_WIDTH));
                            validBranchPlacement = false;
                            return;
                        }
                    }
                }

                VerticalConnector.SelectedConnector.Draw(graphics, new(Brushes.White, PEN_WIDTH));
                validBranchPlacement = true;
            }
        }

        /// <summary>
        /// Collects the insert points of every rung, not only the visible ones.
        /// </summary>
        private void StartBranchInsert()
        {
            branchPoints.Clear();
            foreach (LadderRung rung in rungList)
            {
                foreach (BranchPoint branch in rung.GenerateBranchPoints())
                {
                    branchPoints.Add(branch);
                }
            }
        }

        /// <summary>
        /// Clears the points and any first point chosen, and forces a redraw.
        /// </summary>
        private void EndBranchInsert()
        {
            branchPoints.Clear();
            Redraw = true;
            startBranchPoint = null;
        }

        /// <summary>
        /// Pins the monitoring label to the top-left corner, then recomputes the visible rungs;
        /// exceptions are reported to the user.
        /// </summary>
        private void OnVerticalScrollValueChanged(object sender, ScrollEventArgs e)
        {
            monitoringLabel.Location = new System.Drawing.Point(5, 5);

            try
            {
                UpdateViewableRungs();
            }
            catch (Exception ex)
            {
                IDE.NotifyUser(NotifyType.ERROR_MISC, ex);
            }
        }

        /// <summary>
        /// Walks the rungs from y = header bottom + 30 and skips those ending above the scroll
        /// position. It collects and flags for redraw the rungs from there until y passes the
        /// bottom of the client area plus that start offset. For example, with a start of 125, a
        /// scroll of 400 and rungs 150 high, rung 1 (125 to 275) is skipped and rung 2 (275 to 425)
        /// is the first collected.
        /// </summary>
        private void UpdateViewableRungs(bool redraw = false)
        {
            var canvasY = (int)(ladderHeader.CommentRect.Bottom + 30);
            var y = canvasY;
            viewableRungs.Clear();
            foreach (var rung in rungList)
            {
                if (y + rung.Bound.Height < -ScrollOffset.Y) y += rung.Bound.Height;
                else
                {
                    if (y > -ScrollOffset.Y + ClientSize.Height + canvasY) return;
                    rung.Redraw = true;
                    viewableRungs.Add(rung);
                    y += rung.Bound.Height;
                }
            }
        }

        /// <summary>
        /// Marking Enter and Escape as input keys lets them reach the KeyDown handler below.
        /// </summary>
        private void OnEditTextBoxKeyPressPreview(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode is Keys.Enter or Keys.Escape)
                e.IsInputKey = true;
        }

        /// <summary>
        /// Enter commits and Escape cancels; both return activation to the editor.
        /// </summary>
        private void OnEditTextBoxKeyPressDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Enter: QuickEditEnd(false, true); break;
                case Keys.Escape: QuickEditEnd(true, true); break;
            }
        }

        /// <summary>
        /// While an address is typed, the comment box shows that address's stored comment, or
        /// clears when it has none. Commands with DoCommentLookup off, empty text and text that is
        /// not a valid address are left alone.
        /// </summary>
        private void headerEditTextBox_TextChanged(object sender, EventArgs e)
        {
            if (QuickEditTarget is LadderCommand command && !command.DoCommentLookup) return;
            if (String.IsNullOrEmpty(headerEditTextBox.Text)) return;
            if (LogicalAddress.TryParse(headerEditTextBox.Text, LadderProgram.TagDB, out var address, out var message))
            {
                commentEditTextBox.Text = LadderProgram.AddressDB.GetComment(address) ?? "";
            }
        }

        /// <summary>
        /// Grows the box to fit its lines. For example, a 15 px font, 3 lines and a 4 px border
        /// difference give a height of 15 × 3 + 3 + 4 = 52.
        /// </summary>
        private void OnCommentEditTextBox_TextChanged(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(commentEditTextBox.Text)) return;
            int count = commentEditTextBox.GetLineFromCharIndex(commentEditTextBox.TextLength) + 1;
            int heightOffset = commentEditTextBox.Height - commentEditTextBox.ClientSize.Height;
            commentEditTextBox.Height = commentEditTextBox.Font.Height * count + 3 + heightOffset;
        }

        /// <summary>
        /// The cross cursor means a toolbox action waits for a click.
        /// </summary>
        private void LadderView_MouseEnter(object sender, EventArgs e)
        {
            Cursor = Toolbox.Instance?.EditAction is not null ? Cursors.Cross : Cursors.Default;
        }

        /// <summary>
        /// Enables every item, then sets the context level. A selected rung gives Rung, narrowed to
        /// Branch when a branch is also selected and to Contact when a command is also selected;
        /// monitor views always get PLC_Control. It then disables the items that level excludes and
        /// sets a few items directly.
        /// </summary>
        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            contextMenuType = ContextMenuType.PLC_Control;
            ToggleContextMenuItemsEnable(contextMenuStrip.Items, true);

            // Parse Copy/Paste items.
            if (SelectedRung is not null)
            {
                contextMenuType = ContextMenuType.Rung;
                // Copy puts the XML text of a contact or a rung on the clipboard, so the text
                // decides which paste is offered.
                var clipboardText = Clipboard.GetText();
                pasteContactToolStripMenuItem.Enabled = FileManager.XMLToObj<Ladder.XML.XMLContact>(clipboardText, out _) is not null;
                pasteRungToolStripMenuItem.Enabled = pasteRungAboveToolStrip.Enabled = pasteRungBelowToolStrip.Enabled = FileManager.XMLToObj<Ladder.XML.XMLRung>(clipboardText, out _) is not null;

                if (selectedBranch is not null)
                {
                    contextMenuType = ContextMenuType.Branch;
                }

                if (SelectedContact is not null)
                {
                    contextMenuType = ContextMenuType.Contact;
                    // Short placeholders can be neither copied nor deleted.
                    if (SelectedContact.GetType() == typeof(ShortInputCmd) || SelectedContact.GetType() == typeof(ShortOutputCmd))
                    {
                        copyContactToolStripMenuItem.Enabled = false;
                        deleteContactToolStripMenuItem.Enabled = false;
                    }
                }
            }

            if (EditMode == EditMode.Monitoring)
            {
                contextMenuType = ContextMenuType.PLC_Control;
            }

            ToggleContextMenuItemsEnable(contextMenuStrip.Items, false);
            // Parse Delete items
            deleteBranchToolStripMenuItem.Enabled = selectedBranch is not null;
            // The description and properties items only make sense in an editor, and Edit Ladder
            // only in a monitor.
            ladderCommentToolStripMenuItem.Enabled = LadderInstance is null;
            editLadderToolStripMenuItem.Visible = LadderInstance is not null;
            moveUpToolStripMenuItem.Enabled = SelectedRung is not null && (rungList.IndexOf(SelectedRung) >= 1);
            moveDownToolStripMenuItem.Enabled = SelectedRung is not null && (rungList.IndexOf(SelectedRung) < rungList.Count - 1);
        }

        /// <summary>
        /// Focuses the existing find dialog or opens a new one. Either way the search is then
        /// pointed at this program.
        /// </summary>
        private void findToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (FindDialog.Instance is not null)
            {
                FindDialog.Instance.findComboBox.Focus();
            }
            else if (MainForm.Instance?.dockPanel is not null)
            {
                new FindDialog(this).Show();
            }

            FindDialog.Instance?.SetSearchLocation(LadderProgram);
        }

        /// <summary>
        /// Removes the selected branch from the selected rung and clears the branch and the toolbox
        /// selection; a full redraw follows whether or not a branch was removed.
        /// </summary>
        private void deleteBranchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (selectedBranch is not null)
            {
                SelectedRung?.RemoveBranch(selectedBranch);
                selectedBranch = null;
                Toolbox.Instance?.DeselectObject();
            }

            Redraw = true;
        }

        private void copyContactToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedContact is not null and not { IsShort: true }) SelectedContact.CopyToClipboard();
        }

        private void pasteContactToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedContact is not null) SelectedContact.PasteOverFromClipboard();
        }

        /// <summary>
        /// For an output-position command with a branch selected, the whole branch goes; otherwise
        /// only the command is deleted.
        /// </summary>
        private void deleteContactToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedContact is not null)
            {
                if (SelectedContact.contactData.Position == (int)LadderPosition.Output && selectedBranch is not null)

                {
                    SelectedContact.Rung.RemoveBranch(selectedBranch);
                }

                else
                {
                    SelectedContact.Rung.DeleteContact(SelectedContact);
                }

                SelectedContact = null;
                selectedBranch = null;
                Toolbox.Instance?.DeselectObject();
            }
            Redraw = true;
        }

        private void copyRungToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SelectedRung?.CopyToClipboard();
        }

        private void pasteAboveSelectedToolStrip_Click(object sender, EventArgs e)
        {
            PasteLadderRung(true);
        }

        private void pasteBelowSelectedToolStrip_Click(object sender, EventArgs e)
        {
            PasteLadderRung(false);
        }

        /// <summary>
        /// Asks before deleting; the message shows the rung number, or nothing when no rung is
        /// selected. Every selection is cleared afterward.
        /// </summary>
        private void deleteRungToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Delete Rung[" + SelectedRung?.RungNumber + "] permanently?", "Confirm Rung Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) is not DialogResult.Yes) return;

            if (SelectedRung is not null)
                rungList.Remove(SelectedRung);

            SelectedRung = null;
            SelectedContact = null;
            selectedBranch = null;
            Redraw = true;
        }

        /// <summary>
        /// Opens the comment box on the program description: shifted left by LEFT_MARGIN, 30 px
        /// wider than the header and 60 px tall. It bypasses QuickEditStart, so it also opens with
        /// rungs selected.
        /// </summary>
        private void rungCommentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            QuickEditTarget = ladderHeader;
            commentEditTextBox.Text = ladderHeader.Comment ?? "";
            commentEditTextBox.Enabled = commentEditTextBox.Visible = true;
            commentEditTextBox.SetBounds(
                (int)ladderHeader.CommentRect.X - LEFT_MARGIN,
                (int)ladderHeader.CommentRect.Y,
                (int)ladderHeader.CommentRect.Width + 30, 60);
            commentEditTextBox.Focus();
            Redraw = true;
        }

        /// <summary>
        /// Shows the toolbox and gives it the program properties; they are editable unless
        /// monitoring.
        /// </summary>
        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Toolbox.Instance?.Show(DockPanel);
            Toolbox.Instance?.SetSelectedObject(properties, EditMode != EditMode.Monitoring);
        }

        /// <summary>
        /// Prints every rung in list order.
        /// </summary>
        private void OnPrintLadderClicked(object sender, EventArgs e)
        {
            List<LadderRung> selectedList = [];
            for (int i = 0, n = rungList.Count; i < n; i++)
            {
                if (rungList[i] is LadderRung rung)
                    selectedList.Add(rung);
            }
            Print(selectedList);
        }

        /// <summary>
        /// Shared by all print jobs. Margins are in hundredths of an inch: left 20, right 50, top
        /// 50, bottom 30.
        /// </summary>
        static readonly PageSettings pageSettings = new()
        {
            Landscape = false,
            Color = false,
            Margins = new(20, 50, 50, 30)
        };

        /// <summary>
        /// Prints rungs in order, as many per page as fit above a 20 px footer. The description is
        /// drawn on the first page only, and each page ends with the project file name, or the
        /// program name, and a page number. rungNumber and pageNumber live in the closure across
        /// PrintPage calls and reset after the last page, so preview and print each start at rung
        /// 0.
        /// </summary>
        private void Print(List<LadderRung> selectedRungs)
        {
            if (selectedRungs is not null && selectedRungs.Count > 0)
            {
                int rungNumber = 0;
                int pageNumber = 1;
                int footerAllowance = 20;
                // Selection is cleared first so that highlights do not appear on paper.
                SelectedContact = null;
                SelectedRung = null;
                PrintDocument document = new();
                PrinterSettings printerSettings = document.PrinterSettings;
                printerSettings.Copies = 1;

                document.DefaultPageSettings = pageSettings;
                document.PrinterSettings = printerSettings;

                document.PrintPage += (object sender, PrintPageEventArgs e) =>
                {
                    var printerWidth = canvasPanel.Canvas.Width;
                    using Bitmap printImage = new(printerWidth, e.MarginBounds.Height - footerAllowance);
                    using var printGraphics = Graphics.FromImage(printImage);

                    int currentRungHeight = 0;
                    printGraphics.Clear(LadderControl.printerBackColor);
                    using System.Drawing.SolidBrush brush = new(LadderControl.printerBrushColor);

                    if (rungNumber == 0)
                    {
                        printGraphics.DrawString(LadderProgram.Description, SystemFonts.DialogFont, brush, ladderHeader.CommentRect, commentFormat);
                        currentRungHeight = (int)ladderHeader.CommentRect.Bottom + 30;
                    }

                    // At least one rung is placed on each page, even one taller than the page. For
                    // example, on a 1000 px image with 400 px rungs, two fit, since 800 + 400 >
                    // 1000.
                    do
                    {
                        selectedRungs[rungNumber].Draw(printGraphics, currentRungHeight, true, true);
                        if (!selectedRungs[rungNumber].Enabled)
                        {
                            // A disabled rung gets its label drawn vertically: the drawing is
                            // rotated by -90, then rotated back.
                            printGraphics.RotateTransform(-90);
                            printGraphics.DrawString("[RUNG:" + selectedRungs[rungNumber].RungNumber + " DISABLED]", SystemFonts.DialogFont, brush, new Point(-currentRungHeight - 120, -1));
                            printGraphics.RotateTransform(90);
                        }

                        currentRungHeight += selectedRungs[rungNumber].Bound.Height;
                        if (++rungNumber >= selectedRungs.Count) break;
                    } while ((currentRungHeight + selectedRungs[rungNumber].Bound.Height) <= printImage.Height);

                    DrawMargins(printGraphics, printImage.Height, blackPen);
                    // The page image is stretched to the margin width at its own height.
                    e.Graphics?.DrawImage(printImage, new Rectangle(e.MarginBounds.Location, new Size(e.MarginBounds.Width, printImage.Height)), 0, 0, printImage.Width, printImage.Height, GraphicsUnit.Pixel);

                    using (Font footerFont = new(SystemFonts.DialogFont.FontFamily, 9))
                    {
                        string footer = Path.GetFileName(FileManager.ActiveProjectPath);
                        if (string.IsNullOrEmpty(footer)) footer = LadderProgram.Name;
                        e.Graphics?.DrawString(footer, footerFont, Brushes.Black, new PointF(e.MarginBounds.X + LEFT_MARGIN + 10, e.MarginBounds.Height + e.MarginBounds.Top - footerAllowance), leftAlignFormat);
                        e.Graphics?.DrawString("Page:" + pageNumber.ToString(), footerFont, Brushes.Black, new Point(e.MarginBounds.Width - 25, e.MarginBounds.Height + e.MarginBounds.Top - footerAllowance), commentFormat);
                    }

                    e.HasMorePages = rungNumber < selectedRungs.Count;
                    pageNumber++;
                    if (!e.HasMorePages)
                    {
                        rungNumber = 0;
                        pageNumber = 1;
                    }
                };

                // The document is disposed when printing ends.
                document.EndPrint += (object sender, PrintEventArgs e) => { document.Dispose(); };

                using PrintDialog pdialog = new()
                {
                    Document = document,
                    UseEXDialog = true,
                    AllowSomePages = true,
                    PrinterSettings = printerSettings,
                };
                // Only an OK from the print dialog opens the preview, and a full redraw follows
                // afterward.
                if (pdialog.ShowDialog() == DialogResult.OK)
                {
                    using PrintPreviewDialog ppDialog = new()
                    {
                        ClientSize = Screen.PrimaryScreen?.Bounds.Size - new Size(50, CANVAS_VERTICAL_ALLOWANCE) ?? default,
                        Document = document
                    };
                    ppDialog.ShowDialog();
                    Redraw = true;
                }
                pdialog.Dispose();
            }
        }

        /// <summary>
        /// Centers the canvas horizontally and never moves it left of 0. For example, a 1000 px
        /// wide client and an 820 px canvas give x 90.
        /// </summary>
        private void panel1_Resize(object sender, EventArgs e)
        {
            canvasPanel.Location = new Point(Math.Max((ClientRectangle.Width / 2) - (canvasPanel.Width / 2), 0), canvasPanel.Location.Y);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            IDE.ShowHelp("8_LadderEditor.htm");
        }

        /// <summary>
        /// Opens the help page for the selected command's type; types without a page pass an empty
        /// page name. With nothing selected, the editor's general page opens.
        /// </summary>
        private void helpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedContact is not null)
            {
                string url = "";
                switch (SelectedContact.contactData.ContactType)
                {
                    case ContactType.Output:
                        url = "44_OutputCommand.htm";
                        break;
                    case ContactType.NC:
                        url = "41_NormallyClosedCommand.htm";
                        break;
                    case ContactType.NO:
                        url = "40_NormallyOpenCommand.htm";
                        break;
                    case ContactType.SendMessage:
                        url = "50_SendMessageCommand.htm";
                        break;
                    case ContactType.Reset:
                        url = "49_ResetCommand.htm";
                        break;
                    case ContactType.Math:
                        url = "48_MathCommand.htm";
                        break;
                    case ContactType.Move:
                        url = "46_MoveCommand.htm";
                        break;
                    case ContactType.Compare:
                        url = "42_CompareCommand.htm";
                        break;
                    case ContactType.TC:
                        url = "45_TimerCounterCommand.htm";
                        break;
                    default:
                        break;
                }
                IDE.ShowHelp(url);
                return;
            }
            IDE.ShowHelp("8_LadderEditor.htm");
        }

        /// <summary>
        /// Opens the editor of the monitored instance's ladder in the active project.
        /// </summary>
        private void editLadderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var project = FileManager.ActiveProject;
            if (project is not null)
            {
                if (LadderInstance?.Ladder is not null)
                {
                    GetLadderEditor(project, LadderInstance.Ladder, true);
                }
            }
        }

        /// <summary>
        /// Swaps the selected rung with the one above it; the first rung stays where it is.
        /// </summary>
        private void moveUpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var rung = selectedRung;
            if (rung is not null)
            {
                var i = rungList.IndexOf(rung);
                if (i >= 1) rungList.Swap(i - 1, i);
            }
        }

        /// <summary>
        /// Swaps the selected rung with the one below it; the last rung stays where it is.
        /// </summary>
        private void moveDownToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var rung = selectedRung;
            if (rung is not null)
            {
                var i = rungList.IndexOf(rung);
                if (i < rungList.Count - 1) rungList.Swap(i, i + 1);
            }
        }

        #region Designer

        private IContainer components;
        private MenuStrip mainMenu;
        private ToolTip toolTip;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem findToolStripMenuItem;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripMenuItem pasteToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripMenuItem ladderCommentToolStripMenuItem;
        private ToolStripMenuItem propertiesToolStripMenuItem;
        /// <summary>
        /// One box serves comments of rungs, commands and the header; it lives on the canvas, so
        /// its bounds use canvas coordinates.
        /// </summary>
        private TextBox commentEditTextBox;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripSeparator toolStripSeparator5;
        private Label monitoringLabel;
        /// <summary>
        /// The first of three header boxes; ProcessCmdKey checks only this one and the comment box.
        /// </summary>
        private TextBox headerEditTextBox;
        private ToolTip addressToolTip;
        private ImageList imageList1;
        private ToolStripMenuItem copyContactToolStripMenuItem;
        private ToolStripMenuItem copyRungToolStripMenuItem;
        private ToolStripMenuItem pasteContactToolStripMenuItem;
        private ToolStripMenuItem pasteRungToolStripMenuItem;
        private ToolStripMenuItem deleteContactToolStripMenuItem;
        private ToolStripMenuItem deleteRungToolStripMenuItem;
        private ToolStripMenuItem deleteBranchToolStripMenuItem;
        private ToolStripMenuItem pasteRungAboveToolStrip;
        private ToolStripMenuItem pasteRungBelowToolStrip;
        private FileSystemWatcher fileSystemWatcher1;
        private ToolStripMenuItem printToolStripMenuItem;
        /// <summary>
        /// Draw paints into this panel's bitmap; OnPaintBackground replaces the bitmap on full
        /// redraws.
        /// </summary>
        private DrawPanel canvasPanel;
        private Label RAMText;
        private Label labelSlavesHeader;
        private Panel panel1;
        private Button button1;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem editLadderToolStripMenuItem;
        private Label ladderNameLabel;
        private ToolStripMenuItem moveUpToolStripMenuItem;
        private ToolStripMenuItem moveDownToolStripMenuItem;
        private Panel panel2;
        private Label labelSlaves;
        private Panel panel3;
        private Panel panelMappedSlaves;
        private TextBox headerEditTextBox2;
        private TextBox headerEditTextBox3;

        /// <summary>
        /// Disposes the designer components before the base window.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components is not null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// MergeIndex values set here are the levels ToggleContextMenuItemsEnable compares: 0 for
        /// contact items, 1 for branch, 2 for rung, 200 for the submenu parents and 255 for
        /// ladder-wide items. Items left at the default of -1 are never disabled by level.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new(typeof(LadderView));
            toolTip = new ToolTip(components);
            headerEditTextBox = new TextBox();
            commentEditTextBox = new TextBox();
            headerEditTextBox2 = new TextBox();
            headerEditTextBox3 = new TextBox();
            contextMenuStrip = new ContextMenuStrip(components);
            findToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator1 = new ToolStripSeparator();
            moveUpToolStripMenuItem = new ToolStripMenuItem();
            moveDownToolStripMenuItem = new ToolStripMenuItem();
            copyToolStripMenuItem = new ToolStripMenuItem();
            copyContactToolStripMenuItem = new ToolStripMenuItem();
            copyRungToolStripMenuItem = new ToolStripMenuItem();
            pasteToolStripMenuItem = new ToolStripMenuItem();
            pasteContactToolStripMenuItem = new ToolStripMenuItem();
            pasteRungToolStripMenuItem = new ToolStripMenuItem();
            pasteRungAboveToolStrip = new ToolStripMenuItem();
            pasteRungBelowToolStrip = new ToolStripMenuItem();
            deleteToolStripMenuItem = new ToolStripMenuItem();
            deleteContactToolStripMenuItem = new ToolStripMenuItem();
            deleteBranchToolStripMenuItem = new ToolStripMenuItem();
            deleteRungToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator4 = new ToolStripSeparator();
            editLadderToolStripMenuItem = new ToolStripMenuItem();
            ladderCommentToolStripMenuItem = new ToolStripMenuItem();
            propertiesToolStripMenuItem = new ToolStripMenuItem();
            toolStripSeparator5 = new ToolStripSeparator();
            printToolStripMenuItem = new ToolStripMenuItem();
            helpToolStripMenuItem = new ToolStripMenuItem();
            addressToolTip = new ToolTip(components);
            imageList1 = new ImageList(components);
            mainMenu = new MenuStrip();
            monitoringLabel = new Label();
            fileSystemWatcher1 = new FileSystemWatcher();
            canvasPanel = new DrawPanel();
            labelSlavesHeader = new Label();
            RAMText = new Label();
            panel1 = new Panel();
            button1 = new Button();
            ladderNameLabel = new Label();
            panelMappedSlaves = new Panel();
            panel3 = new Panel();
            labelSlaves = new Label();
            contextMenuStrip.SuspendLayout();
            ((ISupportInitialize)fileSystemWatcher1).BeginInit();
            canvasPanel.SuspendLayout();
            panel1.SuspendLayout();
            panelMappedSlaves.SuspendLayout();
            panel3.SuspendLayout();
            SuspendLayout();
            // 
            // headerEditTextBox
            // 
            headerEditTextBox.BackColor = SystemColors.WindowText;
            headerEditTextBox.Enabled = false;
            headerEditTextBox.ForeColor = Color.LightBlue;
            headerEditTextBox.Location = new Point(153, 23);
            headerEditTextBox.Margin = new Padding(0);
            headerEditTextBox.Name = "headerEditTextBox";
            headerEditTextBox.Size = new Size(86, 23);
            headerEditTextBox.TabIndex = 0;
            toolTip.SetToolTip(headerEditTextBox, "Enter to confirm, ESC to cancel");
            headerEditTextBox.Visible = false;
            headerEditTextBox.TextChanged += headerEditTextBox_TextChanged;
            // 
            // commentEditTextBox
            // 
            commentEditTextBox.BackColor = SystemColors.WindowText;
            commentEditTextBox.Enabled = false;
            commentEditTextBox.ForeColor = Color.LightBlue;
            commentEditTextBox.Location = new Point(153, 40);
            commentEditTextBox.Margin = new Padding(0);
            commentEditTextBox.Multiline = true;
            commentEditTextBox.Name = "commentEditTextBox";
            commentEditTextBox.ScrollBars = ScrollBars.Vertical;
            commentEditTextBox.Size = new Size(86, 18);
            commentEditTextBox.TabIndex = 3;
            toolTip.SetToolTip(commentEditTextBox, "Enter to confirm, ESC to cancel");
            commentEditTextBox.Visible = false;
            // 
            // headerEditTextBox2
            // 
            headerEditTextBox2.BackColor = SystemColors.WindowText;
            headerEditTextBox2.Enabled = false;
            headerEditTextBox2.ForeColor = Color.LightBlue;
            headerEditTextBox2.Location = new Point(300, 162);
            headerEditTextBox2.Margin = new Padding(0);
            headerEditTextBox2.Name = "headerEditTextBox2";
            headerEditTextBox2.Size = new Size(86, 23);
            headerEditTextBox2.TabIndex = 1;
            toolTip.SetToolTip(headerEditTextBox2, "Enter to confirm, ESC to cancel");
            headerEditTextBox2.Visible = false;
            // 
            // headerEditTextBox3
            // 
            headerEditTextBox3.BackColor = SystemColors.WindowText;
            headerEditTextBox3.Enabled = false;
            headerEditTextBox3.ForeColor = Color.LightBlue;
            headerEditTextBox3.Location = new Point(308, 170);
            headerEditTextBox3.Margin = new Padding(0);
            headerEditTextBox3.Name = "headerEditTextBox3";
            headerEditTextBox3.Size = new Size(86, 23);
            headerEditTextBox3.TabIndex = 2;
            toolTip.SetToolTip(headerEditTextBox3, "Enter to confirm, ESC to cancel");
            headerEditTextBox3.Visible = false;
            // 
            // contextMenuStrip
            // 
            contextMenuStrip.Items.AddRange(new ToolStripItem[] { findToolStripMenuItem, toolStripSeparator1, moveUpToolStripMenuItem, moveDownToolStripMenuItem, copyToolStripMenuItem, pasteToolStripMenuItem, deleteToolStripMenuItem, toolStripSeparator4, editLadderToolStripMenuItem, ladderCommentToolStripMenuItem, propertiesToolStripMenuItem, toolStripSeparator5, printToolStripMenuItem, helpToolStripMenuItem });
            contextMenuStrip.Name = "contextMenuStrip";
            contextMenuStrip.Size = new Size(174, 264);
            contextMenuStrip.Opening += contextMenuStrip_Opening;
            // 
            // findToolStripMenuItem
            // 
            findToolStripMenuItem.Name = "findToolStripMenuItem";
            findToolStripMenuItem.Size = new Size(173, 22);
            findToolStripMenuItem.Text = "Find";
            findToolStripMenuItem.Click += findToolStripMenuItem_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(170, 6);
            // 
            // moveUpToolStripMenuItem
            // 
            moveUpToolStripMenuItem.Name = "moveUpToolStripMenuItem";
            moveUpToolStripMenuItem.Size = new Size(173, 22);
            moveUpToolStripMenuItem.Text = "Move Rung Up";
            moveUpToolStripMenuItem.Click += moveUpToolStripMenuItem_Click;
            // 
            // moveDownToolStripMenuItem
            // 
            moveDownToolStripMenuItem.Name = "moveDownToolStripMenuItem";
            moveDownToolStripMenuItem.Size = new Size(173, 22);
            moveDownToolStripMenuItem.Text = "Move Rung Down";
            moveDownToolStripMenuItem.Click += moveDownToolStripMenuItem_Click;
            // 
            // copyToolStripMenuItem
            // 
            copyToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { copyContactToolStripMenuItem, copyRungToolStripMenuItem });
            copyToolStripMenuItem.MergeIndex = 200;
            copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            copyToolStripMenuItem.Size = new Size(173, 22);
            copyToolStripMenuItem.Text = "Copy";
            // 
            // copyContactToolStripMenuItem
            // 
            copyContactToolStripMenuItem.MergeIndex = 0;
            copyContactToolStripMenuItem.Name = "copyContactToolStripMenuItem";
            copyContactToolStripMenuItem.Size = new Size(116, 22);
            copyContactToolStripMenuItem.Text = "Contact";
            copyContactToolStripMenuItem.Click += copyContactToolStripMenuItem_Click;
            // 
            // copyRungToolStripMenuItem
            // 
            copyRungToolStripMenuItem.MergeIndex = 2;
            copyRungToolStripMenuItem.Name = "copyRungToolStripMenuItem";
            copyRungToolStripMenuItem.Size = new Size(116, 22);
            copyRungToolStripMenuItem.Text = "Rung";
            copyRungToolStripMenuItem.Click += copyRungToolStripMenuItem_Click;
            // 
            // pasteToolStripMenuItem
            // 
            pasteToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { pasteContactToolStripMenuItem, pasteRungToolStripMenuItem });
            pasteToolStripMenuItem.MergeIndex = 200;
            pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            pasteToolStripMenuItem.Size = new Size(173, 22);
            pasteToolStripMenuItem.Text = "Paste";
            // 
            // pasteContactToolStripMenuItem
            // 
            pasteContactToolStripMenuItem.MergeIndex = 0;
            pasteContactToolStripMenuItem.Name = "pasteContactToolStripMenuItem";
            pasteContactToolStripMenuItem.Size = new Size(116, 22);
            pasteContactToolStripMenuItem.Text = "Contact";
            pasteContactToolStripMenuItem.Click += pasteContactToolStripMenuItem_Click;
            // 
            // pasteRungToolStripMenuItem
            // 
            pasteRungToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { pasteRungAboveToolStrip, pasteRungBelowToolStrip });
            pasteRungToolStripMenuItem.MergeIndex = 2;
            pasteRungToolStripMenuItem.Name = "pasteRungToolStripMenuItem";
            pasteRungToolStripMenuItem.Size = new Size(116, 22);
            pasteRungToolStripMenuItem.Text = "Rung";
            // 
            // pasteRungAboveToolStrip
            // 
            pasteRungAboveToolStrip.MergeIndex = 2;
            pasteRungAboveToolStrip.Name = "pasteRungAboveToolStrip";
            pasteRungAboveToolStrip.Size = new Size(108, 22);
            pasteRungAboveToolStrip.Text = "Above";
            pasteRungAboveToolStrip.Click += pasteAboveSelectedToolStrip_Click;
            // 
            // pasteRungBelowToolStrip
            // 
            pasteRungBelowToolStrip.MergeIndex = 2;
            pasteRungBelowToolStrip.Name = "pasteRungBelowToolStrip";
            pasteRungBelowToolStrip.Size = new Size(108, 22);
            pasteRungBelowToolStrip.Text = "Below";
            pasteRungBelowToolStrip.Click += pasteBelowSelectedToolStrip_Click;
            // 
            // deleteToolStripMenuItem
            // 
            deleteToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { deleteContactToolStripMenuItem, deleteBranchToolStripMenuItem, deleteRungToolStripMenuItem });
            deleteToolStripMenuItem.MergeIndex = 200;
            deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            deleteToolStripMenuItem.Size = new Size(173, 22);
            deleteToolStripMenuItem.Text = "Delete";
            // 
            // deleteContactToolStripMenuItem
            // 
            deleteContactToolStripMenuItem.MergeIndex = 0;
            deleteContactToolStripMenuItem.Name = "deleteContactToolStripMenuItem";
            deleteContactToolStripMenuItem.Size = new Size(116, 22);
            deleteContactToolStripMenuItem.Text = "Contact";
            deleteContactToolStripMenuItem.Click += deleteContactToolStripMenuItem_Click;
            // 
            // deleteBranchToolStripMenuItem
            // 
            deleteBranchToolStripMenuItem.MergeIndex = 1;
            deleteBranchToolStripMenuItem.Name = "deleteBranchToolStripMenuItem";
            deleteBranchToolStripMenuItem.Size = new Size(116, 22);
            deleteBranchToolStripMenuItem.Text = "Branch";
            deleteBranchToolStripMenuItem.Click += deleteBranchToolStripMenuItem_Click;
            // 
            // deleteRungToolStripMenuItem
            // 
            deleteRungToolStripMenuItem.MergeIndex = 2;
            deleteRungToolStripMenuItem.Name = "deleteRungToolStripMenuItem";
            deleteRungToolStripMenuItem.Size = new Size(116, 22);
            deleteRungToolStripMenuItem.Text = "Rung";
            deleteRungToolStripMenuItem.Click += deleteRungToolStripMenuItem_Click;
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new Size(170, 6);
            // 
            // editLadderToolStripMenuItem
            // 
            editLadderToolStripMenuItem.Name = "editLadderToolStripMenuItem";
            editLadderToolStripMenuItem.Size = new Size(173, 22);
            editLadderToolStripMenuItem.Text = "Edit Ladder";
            editLadderToolStripMenuItem.Click += editLadderToolStripMenuItem_Click;
            // 
            // ladderCommentToolStripMenuItem
            // 
            ladderCommentToolStripMenuItem.MergeIndex = 255;
            ladderCommentToolStripMenuItem.Name = "ladderCommentToolStripMenuItem";
            ladderCommentToolStripMenuItem.Size = new Size(173, 22);
            ladderCommentToolStripMenuItem.Text = "Ladder Description";
            ladderCommentToolStripMenuItem.Click += rungCommentToolStripMenuItem_Click;
            // 
            // propertiesToolStripMenuItem
            // 
            propertiesToolStripMenuItem.MergeIndex = 255;
            propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            propertiesToolStripMenuItem.Size = new Size(173, 22);
            propertiesToolStripMenuItem.Text = "Ladder Properties";
            propertiesToolStripMenuItem.Visible = false;
            propertiesToolStripMenuItem.Click += propertiesToolStripMenuItem_Click;
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            toolStripSeparator5.Size = new Size(170, 6);
            toolStripSeparator5.Visible = false;
            // 
            // printToolStripMenuItem
            // 
            printToolStripMenuItem.Name = "printToolStripMenuItem";
            printToolStripMenuItem.Size = new Size(173, 22);
            printToolStripMenuItem.Text = "Print &Preview";
            printToolStripMenuItem.Visible = false;
            printToolStripMenuItem.Click += OnPrintLadderClicked;
            // 
            // helpToolStripMenuItem
            // 
            helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            helpToolStripMenuItem.Size = new Size(173, 22);
            helpToolStripMenuItem.Text = "Help";
            helpToolStripMenuItem.Click += helpToolStripMenuItem_Click;
            // 
            // imageList1
            // 
            imageList1.ColorDepth = ColorDepth.Depth8Bit;
            imageList1.ImageSize = new Size(16, 16);
            imageList1.TransparentColor = Color.Transparent;
            // 
            // mainMenu
            // 
            mainMenu.Location = new Point(0, 3);
            mainMenu.Name = "mainMenu";
            mainMenu.Padding = new Padding(5, 2, 0, 2);
            mainMenu.Size = new Size(965, 21);
            mainMenu.TabIndex = 1;
            mainMenu.Visible = false;
            // 
            // monitoringLabel
            // 
            monitoringLabel.AutoSize = true;
            monitoringLabel.BackColor = Color.Lime;
            monitoringLabel.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            monitoringLabel.ForeColor = Color.Black;
            monitoringLabel.Location = new Point(13, 10);
            monitoringLabel.Name = "monitoringLabel";
            monitoringLabel.Size = new Size(102, 16);
            monitoringLabel.TabIndex = 5;
            monitoringLabel.Text = "MONITORVIEW";
            monitoringLabel.Visible = false;
            // 
            // fileSystemWatcher1
            // 
            fileSystemWatcher1.EnableRaisingEvents = true;
            fileSystemWatcher1.SynchronizingObject = this;
            // 
            // canvasPanel
            // 
            canvasPanel.BackColor = Color.Black;
            canvasPanel.Canvas = (Bitmap)resources.GetObject("canvasPanel.Canvas") ?? new Bitmap(1, 1);
            canvasPanel.Controls.Add(headerEditTextBox);
            canvasPanel.Controls.Add(headerEditTextBox2);
            canvasPanel.Controls.Add(headerEditTextBox3);
            canvasPanel.Controls.Add(commentEditTextBox);
            canvasPanel.ForeColor = SystemColors.ButtonHighlight;
            canvasPanel.Location = new Point(-3, 0);
            canvasPanel.MinimumSize = new Size(686, 347);
            canvasPanel.Name = "canvasPanel";
            canvasPanel.Size = new Size(686, 347);
            canvasPanel.TabIndex = 7;
            canvasPanel.OnCanvasInitialized += OnCanvasInitialized;
            canvasPanel.MouseDoubleClick += OnMouseDoubleClick;
            canvasPanel.MouseDown += OnMouseDown;
            canvasPanel.MouseMove += OnMouseMove;
            canvasPanel.MouseUp += OnMouseUp;
            // 
            // labelSlavesHeader
            // 
            labelSlavesHeader.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
            labelSlavesHeader.ForeColor = SystemColors.ControlLight;
            labelSlavesHeader.Location = new Point(5, 5);
            labelSlavesHeader.Name = "labelSlavesHeader";
            labelSlavesHeader.Size = new Size(70, 55);
            labelSlavesHeader.TabIndex = 8;
            labelSlavesHeader.Text = "Mapped\r\nDevices\r\n---------";
            // 
            // RAMText
            // 
            RAMText.AutoSize = true;
            RAMText.BackColor = Color.Black;
            RAMText.BorderStyle = BorderStyle.Fixed3D;
            RAMText.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            RAMText.ForeColor = Color.Red;
            RAMText.ImageAlign = ContentAlignment.TopLeft;
            RAMText.Location = new Point(9, 6);
            RAMText.Name = "RAMText";
            RAMText.Size = new Size(140, 22);
            RAMText.TabIndex = 8;
            RAMText.Text = "RAM Usage: (--/--)";
            // 
            // panel1
            // 
            panel1.AutoScroll = true;
            panel1.AutoScrollMinSize = new Size(1, 1);
            panel1.Controls.Add(canvasPanel);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 1);
            panel1.Name = "panel1";
            panel1.Size = new Size(758, 572);
            panel1.TabIndex = 6;
            panel1.MouseEnter += LadderView_MouseEnter;
            panel1.MouseMove += Panel1_OnMouseMove;
            panel1.Resize += panel1_Resize;
            // 
            // button1
            // 
            button1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            button1.BackgroundImage = (Image)resources.GetObject("button1.BackgroundImage");
            button1.BackgroundImageLayout = ImageLayout.Zoom;
            button1.FlatAppearance.MouseOverBackColor = SystemColors.Highlight;
            button1.FlatStyle = FlatStyle.Flat;
            button1.Location = new Point(711, 5);
            button1.Name = "button1";
            button1.Size = new Size(23, 20);
            button1.TabIndex = 8;
            button1.TabStop = false;
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;
            // 
            // ladderNameLabel
            // 
            ladderNameLabel.AutoSize = true;
            ladderNameLabel.BackColor = Color.Black;
            ladderNameLabel.BorderStyle = BorderStyle.Fixed3D;
            ladderNameLabel.Font = new Font("Arial", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            ladderNameLabel.ForeColor = Color.White;
            ladderNameLabel.Location = new Point(5, 25);
            ladderNameLabel.Name = "ladderNameLabel";
            ladderNameLabel.Size = new Size(135, 21);
            ladderNameLabel.TabIndex = 9;
            ladderNameLabel.Text = "Ladder Program";
            ladderNameLabel.Visible = false;
            // 
            // panelMappedSlaves
            // 
            panelMappedSlaves.AutoSize = true;
            panelMappedSlaves.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panelMappedSlaves.BorderStyle = BorderStyle.Fixed3D;
            panelMappedSlaves.Controls.Add(labelSlavesHeader);
            panelMappedSlaves.Controls.Add(panel3);
            panelMappedSlaves.Location = new Point(5, 50);
            panelMappedSlaves.MaximumSize = new Size(200, 300);
            panelMappedSlaves.MinimumSize = new Size(80, 80);
            panelMappedSlaves.Name = "panelMappedSlaves";
            panelMappedSlaves.Size = new Size(82, 89);
            panelMappedSlaves.TabIndex = 8;
            // 
            // panel3
            // 
            panel3.AutoScroll = true;
            panel3.AutoScrollMargin = new Size(20, 0);
            panel3.AutoSize = true;
            panel3.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panel3.Controls.Add(labelSlaves);
            panel3.Location = new Point(5, 55);
            panel3.MaximumSize = new Size(200, 200);
            panel3.MinimumSize = new Size(70, 10);
            panel3.Name = "panel3";
            panel3.Padding = new Padding(0, 0, 30, 0);
            panel3.Size = new Size(70, 27);
            panel3.TabIndex = 10;
            // 
            // labelSlaves
            // 
            labelSlaves.AutoSize = true;
            labelSlaves.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
            labelSlaves.ForeColor = SystemColors.ControlLight;
            labelSlaves.Location = new Point(0, 10);
            labelSlaves.Name = "labelSlaves";
            labelSlaves.Size = new Size(0, 17);
            labelSlaves.TabIndex = 9;
            // 
            // LadderView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = false;
            BackColor = SystemColors.ControlText;
            ClientSize = new Size(758, 573);
            ContextMenuStrip = contextMenuStrip;
            Controls.Add(button1);
            Controls.Add(RAMText);
            Controls.Add(monitoringLabel);
            Controls.Add(ladderNameLabel);
            Controls.Add(panelMappedSlaves);
            Controls.Add(panel1);
            Controls.Add(mainMenu);
            Font = new Font("Segoe UI", 9F);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MainMenuStrip = mainMenu;
            Name = "LadderView";
            Padding = new Padding(0, 1, 0, 0);
            contextMenuStrip.ResumeLayout(false);
            ((ISupportInitialize)fileSystemWatcher1).EndInit();
            canvasPanel.ResumeLayout(false);
            canvasPanel.PerformLayout();
            panel1.ResumeLayout(false);
            panelMappedSlaves.ResumeLayout(false);
            panelMappedSlaves.PerformLayout();
            panel3.ResumeLayout(false);
            panel3.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        /// <summary>
        /// Lets a property grid show the program's name, rungs and description. Its fields refer to
        /// the view's own rung list and program, so changes made through it reach them.
        /// </summary>
        [TypeConverter(typeof(PropertySorter))]
        public struct LadderViewProperties
        {
            /// <summary>
            /// Used only to mark the view changed and redraw it when the description is edited.
            /// </summary>
            private LadderView ladderView;
            private LdrRungList ladderRungs;
            public LadderProgram ladderProgram;

            [Browsable(true)]
            [Category("Ladder Program")]
            [PropertyOrder(0)]
            public string Name
            {
                get
                {
                    return ladderProgram.Name;
                }
            }

            [Browsable(true)]
            [Category("Ladder Program")]
            [PropertyOrder(10)]
            [Editor(typeof(RungCollectionEditor), typeof(UITypeEditor))]
            public LdrRungList LadderRungs
            {
                // Reading the rungs stores them in a static field of RungCollectionEditor, so the
                // collection editor opened next works on this list.
                get
                {
                    RungCollectionEditor.currentRungList = ladderRungs;
                    return ladderRungs;
                }
                set
                {
                    ladderRungs = value;
                }
            }

            [Browsable(true)]
            [Category("Ladder Program")]
            [PropertyOrder(100)]
            [Description("General description for this ladder program")]
            public string Description
            {
                get
                {
                    return ladderProgram.Description;
                }
                // Trims the value and ignores it when unchanged; a real change marks the view as
                // needing save and forces a full redraw.
                set
                {
                    value = value.Trim();
                    if (ladderProgram.Description == value)
                        return;
                    ladderProgram.Description = value;
                    ladderView.SaveRequired = true;
                    ladderView.Redraw = true;
                }
            }

            /// <summary>
            /// Copies the three references; the view passes its own rungList and program from
            /// OnLoad.
            /// </summary>
            public LadderViewProperties(LadderView ladderView, LdrRungList ladderRungs, LadderProgram ladderProgram)
            {
                this.ladderView = ladderView;
                this.ladderRungs = ladderRungs;
                this.ladderProgram = ladderProgram;
            }
        }
    }
}
