/*
 * Hosts a docked ladder-logic editor and live monitor. Each view wraps one LadderProgram, turns
 * its rungs into LadderRung objects in rungList, paints them into the DrawPanel's bitmap, and
 * routes mouse, keyboard and context-menu input into rung, contact and branch edits. The static
 * DisplayedDocuments table keys open views by ladder name and then by instance name, using an
 * empty string for the editing view. The GetLadderEditor overloads reuse or create views through
 * that table, while OnLoad and OnClosing add and remove its entries. Painting is driven by the
 * Redraw flag: setting it invalidates, OnPaintBackground rebuilds the bitmap and the list of rungs
 * in view, and Draw renders them. In monitoring mode the view takes Monitor updates, copies live
 * values into each command's MonitorData and refreshes; an edit that marks the file dirty closes
 * monitor views of the same ladder.
 */
using Device;
using Ladder;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using WeifenLuo.WinFormsUI.Docking;

namespace Studio
{
    public partial class LadderView : EditorWindow
    {
        public const int IDLE_TIME = 1000;
        /// <summary>
        /// Width of every canvas bitmap this view creates; the margin rails at LEFT_MARGIN and
        /// RIGHT_MARGIN both fall inside it.
        /// </summary>
        public const int CANVAS_WIDTH = 820;
        /// <summary>
        /// Height of the first canvas bitmap only; once Redraw is set, OnPaintBackground replaces
        /// it with one as tall as CalculateProgramHeight returns.
        /// </summary>
        public const int CANVAS_HEIGHT = 2000;
        /// <summary>
        /// Print uses this to shrink the preview window's height below the primary screen's height.
        /// </summary>
        public const int CANVAS_VERTICAL_ALLOWANCE = 100;
        /// <summary>
        /// X positions of the left and right rails, drawn by DrawMargins and OnCanvasInitialized;
        /// the right-branch snap-back in OnMouseUp and the header edit box also offset by
        /// LEFT_MARGIN.
        /// </summary>
        public const int LEFT_MARGIN = 15;
        public const int RIGHT_MARGIN = 805;
        public const float PEN_WIDTH = 2.0f;

        /// <summary>
        /// Outer key is the ladder name; inner key is the monitored instance name, or "" for the
        /// editing view, so one ladder can have one editor plus one monitor per instance. OnLoad
        /// registers a view and OnClosing removes it, dropping the outer entry when its inner table
        /// empties.
        /// </summary>
        public static Dictionary<string, Dictionary<string, LadderView>> DisplayedDocuments = new Dictionary<string, Dictionary<string, LadderView>>();

        /// <summary>
        /// Backing field for ActiveLadderEditor; OnActivated sets it and OnDeactivate clears it,
        /// and UpdateRAMDisplay reports only on the view held here.
        /// </summary>
        private static LadderView activeLadderEditor = null;
        private static XmlSerializer xSerializer = new XmlSerializer(typeof(LdrCmdFormat));
        /// <summary>
        /// Built once when the type is first used, by deserializing the embedded resource text; the
        /// null-coalescing and the "as" cast fall back to an empty LdrCmdFormat when
        /// deserialization yields null or another type.
        /// </summary>
        public static LdrCmdFormat LdrCmdFmt = (xSerializer.Deserialize(new StringReader(Properties.Resources.LdrCmdFormat)) ?? new LdrCmdFormat()) as LdrCmdFormat ?? new LdrCmdFormat();
        /// <summary>
        /// Shared by the header description on screen and in print and by the page-number footer:
        /// text is centred, not clipped, and trimmed at word boundaries.
        /// </summary>
        public static StringFormat commentFormat = new StringFormat(StringFormatFlags.NoClip)
        {
            LineAlignment = StringAlignment.Near,
            Alignment = StringAlignment.Center,
            Trimming = StringTrimming.Word
        };
        /// <summary>
        /// Used for the print footer's file name: left-aligned, and LineLimit keeps partial lines
        /// from being drawn.
        /// </summary>
        public static StringFormat leftAlignFormat = new StringFormat(StringFormatFlags.LineLimit)
        {
            LineAlignment = StringAlignment.Near,
            Alignment = StringAlignment.Near,
            Trimming = StringTrimming.Character
        };

        /// <summary>
        /// Black rails are drawn on printed pages and blue ones on screen, both PEN_WIDTH wide.
        /// </summary>
        private static readonly Pen blackPen = new Pen(Color.FromKnownColor(KnownColor.Black), PEN_WIDTH);
        private static readonly Pen bluePen = new Pen(Color.FromKnownColor(KnownColor.Blue), PEN_WIDTH);
        /// <summary>
        /// Shared by every print job: portrait and monochrome, with Margins(left 20, right 50, top
        /// 50, bottom 30) in hundredths of an inch.
        /// </summary>
        private static PageSettings pageSettings = new PageSettings
        {
            Landscape = false,
            Color = false,
            Margins = new Margins(20,50,50,30)
        };

        /// <summary>
        /// The data model this view edits; Save rebuilds its Rungs array from rungList, and the
        /// header and properties read its Description and Name.
        /// </summary>
        public LadderProgram ladderProgramFile;
        /// <summary>
        /// View-side rungs in program order; LocateErrorSource and ScrollToTarget index it by the
        /// same position as ladderProgramFile.Rungs.
        /// </summary>
        public LdrRungList rungList;
        private LadderInstanceStatusView statusView;
        public bool checkSumMatch;
        /// <summary>
        /// True from a left click on a hovered vertical connector until the next mouse up; while
        /// set, OnMouseMove drags the connector's X.
        /// </summary>
        private bool dragStart;
        /// <summary>
        /// Written by DrawDragConnector during painting and read by OnMouseUp, so the last painted
        /// frame decides whether a dropped connector is kept or snapped back.
        /// </summary>
        private bool validBranchPlacement;
        /// <summary>
        /// Branch under the mouse, set by OnMouseMove hover tests and OnMouseDown's output-branch
        /// test; right clicks clear it, and delete and the context menu read it.
        /// </summary>
        public Branch selectedBranch;
        /// <summary>
        /// First point chosen in a two-click input-branch insert; null until the first click and
        /// reset by EndBranchInsert.
        /// </summary>
        private BranchPoint startBranchPoint;
        /// <summary>
        /// Property-grid wrapper built in OnLoad and shown by the Ladder Properties menu item.
        /// </summary>
        private LadderViewProperties properties;
        /// <summary>
        /// Guards OnLoad so its registration and event hooks run only once per view.
        /// </summary>
        private bool loaded;

        /// <summary>
        /// Non-null only for monitor views made by GetLadderEditor(LadderInstance); OnLoad,
        /// OnClosing and OnPLCUpdate branch on it.
        /// </summary>
        public LadderInstance XMLInstance { get; private set; } = null;
        /// <summary>
        /// Runtime scope ID of the monitored instance, or 255 when there is none; OnPLCUpdate
        /// returns early on 255.
        /// </summary>
        public byte RuntimeID => XMLInstance?.Scope.ID ?? (byte)255;

        public Project Project { get; private set; }

        /// <summary>
        /// Returns the editing view for a ladder, reusing the one registered under key "" or
        /// building a new one; a new view joins DisplayedDocuments only once OnLoad runs.
        /// </summary>
        public static LadderView GetLadderEditor(LadderProgram ladderProgram, bool displayInEnvironment = false)
        {
            LadderView editor = null;

            if (DisplayedDocuments.TryGetValue(ladderProgram.Name, out var editors) && editors.TryGetValue("", out var _editor))
                editor = _editor;
            else
                editor = new LadderView(ladderProgram);

            // The view is shown only when asked and a project is open, and it then takes that
            // project so ActiveLadderEditor can resolve addresses against it.
            if (displayInEnvironment && FileManager.ActiveProject != null)
            {
                editor.Project = FileManager.ActiveProject;
                // A view not yet hosted is docked as a document in the main dock panel; an already
                // docked view is just shown again.
                if (editor.DockPanel == null && MainForm.Instance?.dockPanel != null)
                    editor.Show(MainForm.Instance.dockPanel, DockState.Document);
                else
                    editor.Show();
            }

            return editor;
        }

        public static LadderView GetLadderEditor(string name, bool displayInEnvironment = false)
        {
            // Looks the ladder up by name in the active project; null comes back when there is no
            // project or the lookup yields null.
            var file = FileManager.ActiveProject?.LadderLibrary[name];
            if (file != null)
                return GetLadderEditor(file, displayInEnvironment);
            return null;
        }

        /// <summary>
        /// Returns a monitor view for an instance, which needs a live session whose project
        /// checksum matches the open project. In either failure case the user can open the plain
        /// editor instead, and otherwise gets null.
        /// </summary>
        public static LadderView GetLadderEditor(LadderInstance instance, bool displayInEnvironment = false)
        {
            if (!Session.Get(out var session))
            {
                if (MessageBox.Show(
                    $"Monitoring requires an online connection with a SmartASI device. Would you like to open the Ladder Editor instead?",
                    "Open Ladder Editor?", 
                    MessageBoxButtons.YesNo
                ) == DialogResult.Yes)
                    return GetLadderEditor(instance.LadderName, true);
                else
                    return null;
            }

            if (session.ProjectChecksum != FileManager.ActiveProject?.Checksum)
            {
                if (MessageBox.Show(
                    $"Monitoring requires the current project to match the connected SmartASI device. Please download the project before monitoring. Would you like to open the Ladder Editor instead?",
                    "Open Ladder Editor?", 
                    MessageBoxButtons.YesNo
                ) == DialogResult.Yes)
                    return GetLadderEditor(instance.LadderName, true);
                else
                    return null;
            }

            // The instance and its ladder come from the session's project, so the monitor shows
            // what is on the device rather than the local copy.
            var reference = session.Project?.InstanceLibrary[instance.Name];
            var ladderProgram = reference?.Ladder;

            if (ladderProgram == null) return null;

            LadderView editor = null;

            // Monitor views are found by ladder name plus instance name, so each instance gets its
            // own view.
            if (DisplayedDocuments.TryGetValue(reference.LadderName, out var editors) && editors.TryGetValue(reference.Name, out var _editor))
                editor = _editor;
            else
            {
                editor = new LadderView(ladderProgram)
                {
                    Project = session.Project,
                    XMLInstance = reference
                };
                // Reading Handle forces the window handle to exist before OnMonitorStateChanged
                // calls BeginInvoke, which needs a created handle. The view then follows later
                // Monitor state changes.
                Monitor.ToggleMonitoring(true);
                var handle = editor.Handle;
                if (Monitor.Monitoring)
                    editor.OnMonitorStateChanged(true);
                Monitor.StateChanged += editor.OnMonitorStateChanged;
            }

            if (editor != null)
            {
                if (displayInEnvironment)
                {
                    if(editor.DockPanel == null && MainForm.Instance?.dockPanel != null)
                        editor.Show(MainForm.Instance.dockPanel, DockState.Document);
                    else
                        editor.Show();
                }
                
                // Reused and new monitor views are both put into Monitoring mode, which blocks key
                // commands and quick edits and enables status-view updates.
                editor.EditMode = EditMode.Monitoring;
            }

            return editor;
        }

        /// <summary>
        /// Closes every open view whose ladder name is not in the new ladder set and drops its
        /// table entry.
        /// </summary>
        public static void ProjectLaddersUpdated(IEnumerable<LadderProgram> ladders)
        {
            // Both loops walk copies, because Close runs OnClosing, which removes entries from
            // these same dictionaries.
            foreach (var editorPair in DisplayedDocuments.ToArray())
            {
                if (!ladders.Any(ladder => ladder.Name.Equals(editorPair.Key)))
                {
                    foreach (var reference in editorPair.Value.ToArray())
                        reference.Value.Close();
                    DisplayedDocuments.Remove(editorPair.Key);
                }
            }
        }

        /// <summary>
        /// Closes the editor and all monitor views of one ladder; the final Remove also clears an
        /// entry that OnClosing left behind.
        /// </summary>
        public static void CloseLadderView(string ladderName)
        {
            if (DisplayedDocuments.TryGetValue(ladderName, out var editors))
                foreach (var editor in editors.ToArray())
                    editor.Value.Close();
            DisplayedDocuments.Remove(ladderName);
        }

        public static LadderView ActiveLadderEditor
        {
            get => activeLadderEditor;
            // Setting a view that has a project refreshes its ladder's resolved addresses against
            // that project before it is used.
            set
            {
                activeLadderEditor = value;
                if(value?.Project != null)
                    activeLadderEditor?.ladderProgramFile.UpdateAddresses(value.Project);
            }
        }

        /// <summary>
        /// Writes the active view's total file RAM to its label on the UI thread; with no active
        /// view nothing is shown.
        /// </summary>
        public static void UpdateRAMDisplay()
        {

            var usage = activeLadderEditor?.ladderProgramFile.GetTotalFileRAM() ?? 0;

            activeLadderEditor?.SafeInvoke(() =>
            {
                activeLadderEditor.RAMText.Text = $"RAM Usage: {usage} bytes";
            });
        }

        /// <summary>
        /// Builds a view around an empty program, keeping the designer's canvas bitmap, and sizes
        /// the header box from the description.
        /// </summary>
        public LadderView() 
        {
            ladderProgramFile = new LadderProgram();
            rungList = new LdrRungList(this);

            InitializeComponent();

            // The trailing space makes an empty description still measure one line high; the text
            // is wrapped at 790 pixels in the header font.
            var size = canvasPanel.CanvasGraphics.MeasureString(
                ladderProgramFile.Description + " ",
                LadderHeader.headerFont,
                790,
                commentFormat
            );

            // The header box starts at (30,50) and is 760 wide; its height is the measured text
            // height, and every rung is placed below its Bottom.
            ladderHeader = new LadderHeader(this, ladderProgramFile)
            {
                CommentRect = new RectangleF(new Point(30, 50), new SizeF(760, size.Height))
            };
        }

        /// <summary>
        /// Builds a view for an existing program, turning each stored Rung into a LadderRung before
        /// the header is measured.
        /// </summary>
        public LadderView(LadderProgram ladderProgramFile, bool readOnly = false)
        {
            // Binds the form font to the shared UI view model, so font changes there reach this
            // view.
            DataBindings.Add(new Binding("Font", UIViewModel.Instance, nameof(UIViewModel.Instance.DefaultFont)));
            rungList = new LdrRungList(this);
            this.ladderProgramFile = ladderProgramFile;

            InitializeComponent();

            canvasPanel.Canvas = new Bitmap(CANVAS_WIDTH, CANVAS_HEIGHT, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            // Loading mode makes the SaveRequired setter ignore writes, so building rungs from
            // stored data does not mark the file dirty.
            EditMode = EditMode.Loading;

            // A program without rungs gets an empty array, so the loop below and later Save work
            // on zero rungs.
            if (ladderProgramFile.Rungs == null)
                ladderProgramFile.Rungs = new Rung[0];
            
            foreach (var rung in ladderProgramFile.Rungs)
            {
                var unpackedRung = new LadderRung(this, rung);
                rungList.Add(unpackedRung);
            }

            var size = canvasPanel.CanvasGraphics.MeasureString(
                ladderProgramFile.Description + " ",
                LadderHeader.headerFont,
                790,
                commentFormat
            );

            ladderHeader = new LadderHeader(this, ladderProgramFile)
            {
                CommentRect = new RectangleF(new Point(30, 50), new SizeF(760, size.Height))
            };

            // The view closes itself once the project is disposed.
            FileManager.OnProjectDisposeEnd += OnProjectDisposeEnd;
        }

        /// <summary>
        /// Creates a brand-new ladder named documentName with one empty rung and saves it right
        /// away, so the program has a Rungs array from the start.
        /// </summary>
        public LadderView(string documentName)
        {
            DataBindings.Add(new Binding("Font", UIViewModel.Instance, nameof(UIViewModel.Instance.DefaultFont)));
            this.rungList = new LdrRungList(this);

            ladderProgramFile = new LadderProgram { Name = documentName };

            InitializeComponent();

            canvasPanel.Canvas = new Bitmap(CANVAS_WIDTH, CANVAS_HEIGHT, System.Drawing.Imaging.PixelFormat.Format16bppRgb555);

            rungList.Add(new LadderRung(this));

            var size = canvasPanel.CanvasGraphics.MeasureString(
                ladderProgramFile.Description + " ",
                LadderHeader.headerFont,
                790,
                commentFormat
            );

            ladderHeader = new LadderHeader(this, ladderProgramFile)
            {
                CommentRect = new RectangleF(new Point(30, 50), new SizeF(760, size.Height))
            };

            // Save throws if documentName is null or empty, so a name is required.
            Save();
            FileManager.OnProjectDisposeEnd += OnProjectDisposeEnd;
        }

        private void OnProjectDisposeEnd(bool result)
        {
            Close();
        }

        /// <summary>
        /// Last mouse position in canvas-panel coordinates, which match drawing coordinates, so hit
        /// tests compare it with rung and contact bounds directly.
        /// </summary>
        private Point TranslatedMousePosition { get; set; } = Point.Empty;
        
        /// <summary>
        /// Rungs overlapping the visible scroll window, rebuilt by UpdateViewableRungs; hit tests
        /// and partial draws use only these.
        /// </summary>
        private List<LadderRung> viewableRungs = new List<LadderRung>();
        /// <summary>
        /// Branch insert points for every rung, filled by StartBranchInsert while in BranchInsert
        /// mode and cleared when that mode ends.
        /// </summary>
        private List<BranchPoint> branchPoints = new List<BranchPoint>();

        private SolidBrush backColorBrush = new SolidBrush(Color.Black);
        /// <summary>
        /// Returns a brush in the current BackColor, replacing and disposing the cached one
        /// whenever BackColor has changed since it was made.
        /// </summary>
        public SolidBrush BackColorBrush
        {
            get
            {
                if(BackColor != backColorBrush.Color)
                {
                    backColorBrush.Dispose();
                    backColorBrush = new SolidBrush(BackColor);
                }

                return backColorBrush;
            }
        }

        public Graphics Graphics => canvasPanel.CanvasGraphics;

        private bool redraw = true;
        /// <summary>
        /// Only a false-to-true change flags every rung for a full update and invalidates; setting
        /// true while already true does nothing more. OnPaintBackground clears the field directly,
        /// so that reset does not invalidate again.
        /// </summary>
        public bool Redraw
        {
            get => redraw;
            set
            {
                if(redraw != value && value == true)
                {
                    foreach (var rung in rungList)
                        if (!rung.FullUpdate)
                            rung.FullUpdate = true;

                    Invalidate();
                }

                redraw = value;
            }
        }

        /// <summary>
        /// WinForms reports AutoScrollPosition as negative offsets, so -ScrollOffset.Y is how far
        /// the content has scrolled down; assigning takes positive values.
        /// </summary>
        private Point ScrollOffset
        {
            get => panel1.AutoScrollPosition;
            set => panel1.AutoScrollPosition = value;
        }

        /// <summary>
        /// Draws the two margin rails straight onto the form's surface, as tall as the painted clip
        /// region.
        /// </summary>
        void OnCanvasInitialized(object sender, PaintEventArgs e)
        {
            using (Graphics bottomgraphics = CreateGraphics())
            {
                Pen bluePen = new Pen(Color.SeaGreen, 2);
                bottomgraphics.DrawLine(bluePen, new Point(LEFT_MARGIN, 0), new Point(LEFT_MARGIN, e.ClipRectangle.Height));
                bottomgraphics.DrawLine(bluePen, new Point(RIGHT_MARGIN, 0), new Point(RIGHT_MARGIN, e.ClipRectangle.Height));
                bottomgraphics.Dispose();
            }
        }

        /// <summary>
        /// The first load registers the view in DisplayedDocuments, wires input and session events,
        /// and leaves Loading mode for Default.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (loaded)
                return;
            loaded = true;

            // Monitor views hide the RAM label, show the monitoring banner and dock the instance's
            // status view at the bottom; editing views hide the slave list instead.
            if (XMLInstance != null)
            {
                RAMText.Visible = false;
                monitoringLabel.Visible = true;
                statusView = IDE.GetLadderStatusView(XMLInstance);
                if (statusView != null)
                {
                    statusView.Dock = DockStyle.Bottom;
                    Controls.Add(statusView);
                }
            }
            else
            {
                labelSlaves.Visible = false;
            }

            // If a view with the same ladder and instance key is already registered, this
            // duplicate closes itself once its Load event fires and skips registration.
            if (DisplayedDocuments.TryGetValue(ladderProgramFile.Name, out var instances))
            {
                if (instances.ContainsKey(XMLInstance?.Name ?? ""))
                {
                    Load += (sender, args) => Close();
                    base.OnLoad(e);
                    return;
                }
            }
            else
            {
                DisplayedDocuments.Add(ladderProgramFile.Name, instances = new Dictionary<string, LadderView>());
            }

            // Registers under the instance name, or "" for the editor, matching the key OnClosing
            // removes.
            instances.Add(XMLInstance?.Name ?? "", this);

            properties = new LadderViewProperties(this, rungList, ladderProgramFile);

            Icon = XMLInstance != null ? Properties.Resources.conveyor : Properties.Resources.Ladder;
            Text = XMLInstance != null ? XMLInstance.Name + " Monitor" : ladderProgramFile.Name;

            // Scrolling and the wheel both recompute which rungs are in view.
            panel1.Scroll += OnVerticalScrollValueChanged;
            panel1.MouseWheel += OnMouseWheel;

            // Enter and Escape in either edit box end the quick edit; the preview handler marks
            // them as input keys so KeyDown receives them.
            headerEditTextBox.KeyDown += OnEditTextBoxKeyPressDown;
            commentEditTextBox.KeyDown += OnEditTextBoxKeyPressDown;
            headerEditTextBox.PreviewKeyDown += OnEditTextBoxKeyPressPreview;
            commentEditTextBox.PreviewKeyDown += OnEditTextBoxKeyPressPreview;
            commentEditTextBox.Font = SystemFonts.DialogFont;
            commentEditTextBox.TextChanged += OnCommentEditTextBox_TextChanged;

            // Any click on or closing of the context menu forces a repaint, so the menu's changes
            // appear.
            contextMenuStrip.Click += (sender, arg) => Invalidate();
            contextMenuStrip.Closing += (sender, arg) => Invalidate();

            // The comment box gets its own menu with a single Close item, which hides and disables
            // the box without writing the text back.
            commentEditTextBox.ContextMenuStrip = new ContextMenuStrip();
            commentEditTextBox.ContextMenuStrip.Items.Add(new ToolStripMenuItem("Close", null, (sender, arg) =>
            {
                commentEditTextBox.Enabled = commentEditTextBox.Visible = false;
            }));

            monitoringLabel.Tag = "";

            // Computes the first set of visible rungs before the first paint.
            OnVerticalScrollValueChanged(null, new ScrollEventArgs(ScrollEventType.EndScroll, 0));

            // Applies the current session's instance status right away, then follows later
            // connection and status changes.
            OnConnectionChanged(Session.Instance);
            Session.ConnectionChanged += OnConnectionChanged;
            Session.InstancesUpdated += OnInstanceStatusUpdate;

            // Leaving Loading for Default lets later edits set SaveRequired; Redraw forces the
            // first full paint.
            EditMode = EditMode.Default;
            Redraw = true;
            base.OnLoad(e);
        }

        /// <summary>
        /// Height of the whole program in pixels: 30 plus the header bottom plus each rung's height
        /// after CalculateDrawHeight refreshes it, plus a client height of slack. With header
        /// bottom 70, two 80-pixel rungs and a 573-pixel client, it returns 100 + 160 + 573 = 833.
        /// </summary>
        private int CalculateProgramHeight(Graphics graphics)
        {
            int height = 30;
            height += (int)ladderHeader.CommentRect.Bottom;

            foreach (LadderRung rung in rungList)
            {
                rung.CalculateDrawHeight(graphics);
                height += rung.Bound.Height;
            }

            return height + ClientSize.Height;
        }

        EditMode editMode;
        /// <summary>
        /// Switching mode also starts or ends branch insertion, enables status updates only while
        /// monitoring, and repaints at once.
        /// </summary>
        public EditMode EditMode
        {
            get => editMode;
            set
            {
                // ReadOnly is final: once set, later assignments are ignored.
                if (editMode == EditMode.ReadOnly)
                    return;

                switch (value)
                {
                    // ReadOnly drops the context menu, BranchInsert builds the insert points,
                    // Monitoring keeps them as they are, and every other mode clears them.
                    case Studio.EditMode.ReadOnly:
                        ContextMenuStrip = null;
                        break;
                    case Studio.EditMode.BranchInsert:
                        StartBranchInsert();
                        break;
                    case Studio.EditMode.Monitoring:
                        break;
                    default:
                        EndBranchInsert();
                        break;
                }

                editMode = value;
                if (StatusView != null)
                    StatusView.EnableUpdates = value == EditMode.Monitoring;

                Redraw = true;

                // Refresh paints synchronously, so branch points or their removal show before the
                // setter returns.
                Refresh();
            }
        }

        public LadderInstanceStatusView StatusView => statusView;

        Ladder.LadderRung selectedRung;
        /// <summary>
        /// A change flags both the old and new rung for redraw and sets the context type to Rung;
        /// the new rung is then shown in the toolbox, read-only while monitoring.
        /// </summary>
        public LadderRung SelectedRung
        {
            get => selectedRung;
            set
            {
                if(value != selectedRung)
                {
                    if (selectedRung != null)
                        selectedRung.Redraw = true;
                    if(value != null)
                    {
                        value.Redraw = true;
                        contextMenuType = ContextMenuType.Rung;
                    }

                }

                selectedRung = value;
                Invalidate();

                if (selectedRung != null)
                {
                    Toolbox.Instance?.SetSelectedObject(selectedRung, EditMode != EditMode.Monitoring);
                }
            }
        }


        private LadderCommand selectedContact;
        /// <summary>
        /// Tells the old contact it was deselected and the new one it was selected, and selects the
        /// new contact's rung too, which also refreshes the toolbox.
        /// </summary>
        public LadderCommand SelectedContact
        {
            get => selectedContact;
            set
            {
                if (selectedContact == value)
                    return;

                if (selectedContact != null)
                    selectedContact.OnSelectedChanged(false);

                selectedContact = value;

                if (selectedContact != null)
                    SelectedRung = selectedContact.rung;

                if (selectedContact != null)
                    selectedContact.OnSelectedChanged(true);

                Invalidate();
            }
        }

        /// <summary>
        /// The dirty flag lives on the program file. Setting it, except while loading, clears the
        /// compiled flag, tells FileManager and the base window, and on true closes monitor views
        /// of this ladder and stops monitoring, since they no longer match the device.
        /// </summary>
        public override bool SaveRequired
        {
            get => ladderProgramFile?.saveRequired ?? false;
            set
            {
                if (EditMode == EditMode.Loading)
                    return;
                ladderProgramFile.Compiled = false;
                FileManager.SaveRequired = value;
                base.SaveRequired = ladderProgramFile.saveRequired = value;

                if (value && DisplayedDocuments.TryGetValue(ladderProgramFile.Name, out var instances))
                {
                    foreach (var editor in instances.Values.Where(x => x.XMLInstance != null).ToArray()) editor.Close();
                    Monitor.ToggleMonitoring(false);
                }
            }
        }

        private LadderHeader ladderHeader;
        private bool contactChanged;
        /// <summary>
        /// Decides which context-menu items stay enabled, through its numeric value compared with
        /// each item's MergeIndex in ToggleContextMenuItemsEnable.
        /// </summary>
        public ContextMenuType contextMenuType;

        /// <summary>
        /// Jumps to the contact named by a debug locator, doing nothing if the locator lacks the
        /// contact or the program.
        /// </summary>
        public static void LocateErrorSource(DebugLocator locator)
        {
            if (locator.contactData == null) return;
            if (locator.ladderProgram == null) return;
            LocateErrorSource(locator.contactData, locator.ladderProgram);
        }

        /// <summary>
        /// Finds the index of the stored rung holding the contact, opens the project's editor for
        /// that ladder, and scrolls to the view command with the same Level and Position in the
        /// rung at that index.
        /// </summary>
        public static void LocateErrorSource(Contact contactData, LadderProgram ladderProgram)
        {
            Rung rungData = null;

            int i = 0;
            for(; i < ladderProgram.Rungs.Length; i++)
            {
                if(ladderProgram.Rungs[i].Contacts.Contains(contactData))
                {
                    rungData = ladderProgram.Rungs[i];
                    break;
                }
            }

            var fileEditor = FileManager.ActiveProject?.LadderLibrary[ladderProgram.Name];
            if (fileEditor == null) return;

            var reference = GetLadderEditor(fileEditor, true);
            if (reference == null) return;
            // If no rung held the contact, i equals the rung count and the method usually returns
            // here; the same check guards a view with fewer rungs.
            if (i >= reference.rungList.Count) return;
            var targetRung = reference.rungList[i];
            if(targetRung == null) return;

            foreach(LadderCommand command in targetRung.ladderCommandList)
            {
                if(contactData.Level == command.contactData.Level && contactData.Position == command.contactData.Position)
                {
                    reference.ScrollToTarget(command);
                    return;
                }
            }
        }

        /// <summary>
        /// Scrolls so the rung's first command is centred, then selects the whole rung in place of
        /// that command; out-of-range numbers are ignored.
        /// </summary>
        public void ScrollToTarget(int rungNumber)
        {
            if (rungNumber >= rungList.Count)
                return;

            var rung = rungList[rungNumber]?.ladderCommandList[0];
            if (rung == null) return;

            ScrollToTarget(rung);

            SelectedContact = null;
            SelectedRung = rungList[rungNumber];

            Redraw = true;
        }

        /// <summary>
        /// Selects the control, then scrolls so its top-left sits in the middle of the client area,
        /// clamped to the scrollable range.
        /// </summary>
        public void ScrollToTarget(LadderControl control)

        {
            try
            {
                this.SafeInvoke(() =>
                {
                    if (control is LadderRung)
                        SelectedRung = (LadderRung)control;
                    else if (control is LadderCommand)
                        SelectedContact = (LadderCommand)control;
                    control.Redraw = true;
                    // The largest useful scroll offset is the canvas size minus the client size,
                    // kept between 0 and the panel's scroll maximum.
                    Point _right_bottom = new Point(this.canvasPanel.Width - ClientSize.Width, this.canvasPanel.Height - ClientSize.Height);
                    if (_right_bottom.X < 0)
                        _right_bottom.X = 0;
                    else if (_right_bottom.X > panel1.HorizontalScroll.Maximum)
                        _right_bottom.X = panel1.HorizontalScroll.Maximum;
                    if (_right_bottom.Y < 0)
                        _right_bottom.Y = 0;
                    else if (_right_bottom.Y > panel1.VerticalScroll.Maximum)
                        _right_bottom.Y = panel1.VerticalScroll.Maximum;


                    // Centring subtracts half the client size from the control's position: a
                    // control at y 900 in a 573-pixel-high client gives 900 - 286 = 614, then
                    // clamped to 0 and the limit above.
                    Point _point_to_view = new Point(control.Bound.Location.X - this.ClientSize.Width / 2,
                        control.Bound.Location.Y - this.ClientSize.Height / 2);
                    if (_point_to_view.X < 0)
                        _point_to_view.X = 0;
                    else if (_point_to_view.X > _right_bottom.X)
                        _point_to_view.X = _right_bottom.X;
                    if (_point_to_view.Y < 0)
                        _point_to_view.Y = 0;
                    else if (_point_to_view.Y > _right_bottom.Y)
                        _point_to_view.Y = _right_bottom.Y;
                    SuspendLayout();
                    ScrollOffset = _point_to_view;
                    this.PerformLayout();
                    ResumeLayout();
                    // Scrolling moves the visible window, so the rung list used for hit tests and
                    // partial draws is rebuilt.
                    this.OnVerticalScrollValueChanged(null, new ScrollEventArgs(ScrollEventType.EndScroll, 0));
                    return;

                });
            }
            catch (InvalidOperationException e)
            {
                return;
            }
        }

        /// <summary>
        /// Opens in-place editors over the selection: the comment box over a rung or contact, and
        /// the address box above a contact that has an address. With no rung selected it edits the
        /// ladder header only if the mouse is over it.
        /// </summary>
        public void QuickEditStart(bool allowRung = true, bool allowContact = true)
        {
            try
            {
                this.SafeInvoke(() =>
                {
                    // A tag on the comment box marks an edit in progress, which is committed first
                    // so two edits never overlap.
                    if(commentEditTextBox.Tag != null)
                        QuickEditEnd();

                    if (EditMode == EditMode.Monitoring)
                        return;

                    SuspendLayout();

                    if (SelectedRung != null && MainForm.Instance?.dockPanel != null)
                    {
                        Toolbox.Instance?.Show(MainForm.Instance.dockPanel);
                        if (allowRung)
                            commentEditTextBox.Tag = SelectedRung;
                        // Short commands take no comment; otherwise a selected contact's comment
                        // replaces the rung's as the edit target.
                        if (allowContact && !(SelectedContact == null || SelectedContact.IsShort))
                        {
                            commentEditTextBox.Tag = SelectedContact;
                            if (SelectedContact.AddressText != null)
                                headerEditTextBox.Tag = SelectedContact;
                        }
                    }
                    else
                    {
                        if (!ladderHeader.IsMouseOver(TranslatedMousePosition))
                            return;

                        commentEditTextBox.Tag = ladderHeader;
                    }

                    // The box covers the comment area widened by 28 pixels and shifted 4 left and
                    // 3 up, and is at least 20 pixels tall.
                    if (commentEditTextBox.Tag is LadderControl selectedCommentObject)
                    {
                        commentEditTextBox.Bounds = new System.Drawing.Rectangle((int)selectedCommentObject.CommentRect.X - 4, (int)selectedCommentObject.CommentRect.Y - 3, (int)selectedCommentObject.CommentRect.Width + 28, (int)Math.Max(20.0f, selectedCommentObject.CommentRect.Height));
                        commentEditTextBox.Text = selectedCommentObject.Comment;
                        commentEditTextBox.Enabled = commentEditTextBox.Visible = true;
                        commentEditTextBox.Focus();
                    }

                    if (headerEditTextBox.Tag is LadderCommand selectedContactCommand)
                    {
                        // The address box sits 20 pixels above the contact, 118 wide for output
                        // commands and 98 for the rest.
                        headerEditTextBox.Bounds = new System.Drawing.Rectangle(selectedContactCommand.Bound.Location - new Size(4, 20),
                            new Size(selectedContactCommand.Function == LadderCommand.FunctionType.OUTPUT ? 118 : 98, 20));
                        headerEditTextBox.Text = selectedContactCommand.AddressText;
                        headerEditTextBox.Enabled = headerEditTextBox.Visible = true;
                        headerEditTextBox.Focus();
                    }

                    ResumeLayout();

                });
            }
            catch (InvalidOperationException e)
            {
                return;
            }
        }

        /// <summary>
        /// Unless cancelled, writes the trimmed edit texts back to the tagged objects; it then
        /// hides both boxes, clears their tags and takes focus off them.
        /// </summary>
        public void QuickEditEnd(bool cancel = false, bool activateEditor = false)
        {
            try
            {
                this.SafeInvoke(() =>
                {
                    if (!cancel)
                    {
                        var selectedContactCommand = headerEditTextBox.Tag as LadderCommand;

                        if (selectedContactCommand != null)
                        {
                            // Setting the address first matters: typing an address also loads that
                            // address's stored comment into the comment box, which is written to
                            // the comment target next.
                            selectedContactCommand.AddressText = headerEditTextBox.Text.Trim();
                            selectedContactCommand.LookupSameAddress();
                            Toolbox.Instance?.SetSelectedObject(selectedContactCommand, EditMode != EditMode.Monitoring);
                        }

                        var selectedCommentObject = commentEditTextBox.Tag as LadderControl;

                        if (selectedCommentObject != null)
                        {
                            selectedCommentObject.Comment = commentEditTextBox.Text.Trim();
                            Toolbox.Instance?.SetSelectedObject(selectedCommentObject, EditMode != EditMode.Monitoring);
                        }
                    }
                    SuspendLayout();

                    commentEditTextBox.Tag = null;
                    commentEditTextBox.Visible = commentEditTextBox.Enabled = false;

                    headerEditTextBox.Tag = null;
                    headerEditTextBox.Visible = headerEditTextBox.Enabled = false;

                    // Clearing ActiveControl moves focus away from the hidden boxes, so later keys
                    // reach ProcessCmdKey again.
                    ActiveControl = null;

                    ResumeLayout();
                    if (activateEditor)
                        Activate();
                });
            }
            catch (InvalidOperationException e)
            {
                return;
            }
        }

        /// <summary>
        /// Inserts a new rung next to the selected one, or appends it when none is selected, then
        /// fills it from the clipboard.
        /// </summary>
        private void PasteLadderRung(bool aboveSelected = false)
        {
            var rung = new LadderRung(this);

            if (SelectedRung != null)
            {
                // The insert index is the selected rung's RungNumber for below and one less for
                // above.
                int index = SelectedRung.rungData.RungNumber + (aboveSelected ? -1 : 0);
                rungList.Insert(index, rung);
            }
            else
            {
                rungList.Add(rung);
            }

            rung.PasteOverFromClipboard();
        }

        /// <summary>
        /// Rebuilds the program's Rungs array from the view's rungs in order and resets the title
        /// to the ladder name on the UI thread before the base save.
        /// </summary>
        public override void Save()
        {
            // A program with no name cannot be saved.
            if (ladderProgramFile == null) throw new Exception();
            if (string.IsNullOrEmpty(ladderProgramFile.Name)) throw new Exception();

            var rungs = new List<Rung>();

            foreach (var ladderRung in rungList)
            {
                rungs.Add(ladderRung.Save());
            }

            ladderProgramFile.Rungs = rungs.ToArray();

            this.SafeInvoke(() =>
            {
                Text = ladderProgramFile.Name;
            });

            base.Save();
        }

        /// <summary>
        /// The docking layout stores each document as "type:ladder name".
        /// </summary>
        protected override string GetPersistString()
        {
            return GetType().ToString() + ":" + ladderProgramFile.Name;
        }

        /// <summary>
        /// Handles editor shortcuts and then always passes the key on to the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // While monitoring or while either edit box is open, no shortcut is handled and false
            // is returned.
            if (this.EditMode == EditMode.Monitoring || commentEditTextBox.Enabled || headerEditTextBox.Enabled)
                return false;

            // keyData holds modifier flags and the key code together; splitting them lets
            // Ctrl+Shift+V still match V.
            var modifier = keyData & Keys.Modifiers;
            var key = keyData & ~Keys.Modifiers;
            if ((Keys.Control & modifier) == Keys.Control)
            {
                if (key == Keys.F)
                {
                    findToolStripMenuItem_Click(null, new EventArgs());
                }
                else if (key == Keys.C)
                {
                    // Copy takes the selected contact unless it is a short command, and falls back
                    // to the whole rung.
                    if (SelectedContact != null && !SelectedContact.IsShort)
                    {
                        SelectedContact.CopyToClipboard();
                    }
                    else if (SelectedRung != null)
                    {
                        SelectedRung.CopyToClipboard();
                    }
                }
                else if (key == Keys.V)
                {
                    // Paste overwrites a selected contact; with none selected it inserts a rung
                    // from the clipboard, above the selection when Shift is held.
                    if(SelectedContact != null)
                    {
                        SelectedContact.PasteOverFromClipboard();
                    }
                    else if((ModifierKeys & Keys.Shift) != 0)
                    {
                        PasteLadderRung(true);
                    }
                    else
                    {
                        PasteLadderRung();
                    }
                }
                    
            }
            // Delete removes the selected contact before considering the rung, and the rung delete
            // asks for confirmation.
            if (key == Keys.Delete)
            {
                if (SelectedContact != null)
                {
                    deleteContactToolStripMenuItem_Click(null, new EventArgs());
                }
                else if (SelectedRung != null)
                {
                    deleteRungToolStripMenuItem_Click(null, new EventArgs());
                }
            }
            // Escape leaves branch insertion and disarms any pending toolbox action.
            if(key == Keys.Escape)
            {
                if (EditMode == EditMode.BranchInsert) EditMode = EditMode.Default;
                if(Toolbox.Instance?.EditAction != null)
                {
                    Cursor = Cursors.Default;
                    Toolbox.Instance.EditAction = null;
                    Redraw = true;

                }
            }
            // Enter opens the quick edit for a selected contact, unless the address box is already
            // open.
            if (key == Keys.Enter)
            {
                if (!headerEditTextBox.Enabled && selectedContact != null)
                    QuickEditStart(true, true);
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Skipped when the parent window closes everything. Otherwise stops this view's
        /// monitoring, saves editing views, unregisters the view, and hides the toolbox or stops
        /// monitoring when no editor or monitor views remain.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (e is FormClosingEventArgs formClosing)
            {
                if (formClosing.CloseReason == CloseReason.MdiFormClosing)
                    return;
            }
            OnMonitorStateChanged(false);
            Monitor.StateChanged -= OnMonitorStateChanged;
            // Only editing views save; monitor views show device data.
            if (XMLInstance == null) Save();
            if (DisplayedDocuments.TryGetValue(ladderProgramFile.Name, out var instances))
            {
                instances.Remove(XMLInstance?.Name ?? "");
                if (instances.Count == 0)
                    DisplayedDocuments.Remove(ladderProgramFile.Name);
            }
            else
            {
                // If the ladder name is no longer a key, every entry is searched for this view by
                // reference and removed.
                foreach (var ladderName in DisplayedDocuments.ToArray())
                    foreach (var instance in ladderName.Value.ToArray())
                        if (instance.Value == this)
                        {
                            ladderName.Value.Remove(instance.Key);
                            if (ladderName.Value.Count == 0)
                                DisplayedDocuments.Remove(ladderName.Key);
                        }
            }

            // The toolbox stays visible while any ladder still has an editing view, under key "".
            bool hideToolbox = true;
            foreach (var file in DisplayedDocuments)
            {
                if (file.Value.ContainsKey(""))
                {
                    hideToolbox = false;
                    break;
                }
            }

            // Monitoring stops once no registered view has an instance key.
            if (Monitor.Monitoring)
            {
                if (!DisplayedDocuments.Any(x => x.Value.Any(y => y.Key != "")))
                    Monitor.ToggleMonitoring(false);
            }

            if (hideToolbox) Toolbox.Instance?.Hide();
            Session.InstancesUpdated -= OnInstanceStatusUpdate;
            Session.ConnectionChanged -= OnConnectionChanged;
            System.Threading.Thread.Sleep(25);
        }

        protected override void OnResizeEnd(EventArgs e)
        {
            Redraw = true;
            base.OnClientSizeChanged(e);
        }
        /// <summary>
        /// A size change invalidates all rung layouts through Redraw.
        /// </summary>
        protected override void OnClientSizeChanged(EventArgs e)
        {
            Redraw = true;
            base.OnClientSizeChanged(e);
        }

        /// <summary>
        /// Becoming active makes this the RAM-reporting view and enables the toolbox. Monitor views
        /// list the instance's slave mappings and show the master status panel; editing views show
        /// the toolbox if it is hidden.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            Redraw = true;

            ActiveLadderEditor = this;

            if (Toolbox.Instance != null)
            {
                Toolbox.Instance.Enabled = true;
            }

            if(XMLInstance != null)
            {
                // Each mapping adds a line starting with its index in the mapping array; ASI
                // entries format their ID through ASIUtility.GetAddress.
                string slaveIds = $"Mapped\nSlaves\n---------";
                for (int i = 0; i < XMLInstance.SlaveMappings.Length; i++)
                {
                    var mapping = XMLInstance.SlaveMappings[i];
                    switch (mapping.Protocol)
                    {

                        // A mapping whose protocol equals this combined flag value adds nothing,
                        // nor does any value without a case.
                        case SlaveProtocol.JALDANIX | SlaveProtocol.ASIStandard:
                            continue;
                        case SlaveProtocol.JALDANIX:
                            slaveIds += $"\n{i} = JALDANIX {mapping.ID}";
                            continue;
                        case SlaveProtocol.ASIExtended:
                        case SlaveProtocol.ASIStandard:
                            slaveIds += $"\n{i} = ASI {ASIUtility.GetAddress(mapping.ID)}";
                            continue;
                        case SlaveProtocol.ECAT:
                            slaveIds += $"\n{i} = ECAT {mapping.ID}";
                            continue;
                        default:
                            continue;
                    }
                }
                labelSlaves.Text = slaveIds;
                
                if (!MasterStatusView.Instance.Visible)
                {
                    if(MainForm.Instance?.dockPanel != null)
                    {
                        var main = MainForm.Instance.dockPanel;

                        MasterStatusView.Instance.Show(main, DockState.DockRight);
                    }
                }
            }
            else if(Toolbox.Instance?.Visible == false)
            {
                if (MainForm.Instance?.dockPanel != null)
                {
                    var main = MainForm.Instance.dockPanel;

                    Toolbox.Instance.Show(main, DockState.DockRight);
                }
            }
        }

        /// <summary>
        /// Leaving the view clears the toolbox selection while monitoring and gives up the
        /// active-editor slot if this view held it.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            if (this.EditMode == EditMode.Monitoring)
            {
                Toolbox.Instance?.SetSelectedObject(null, false);
            }

            Invalidate();

            if (Toolbox.Instance != null)
            {
                Toolbox.Instance.Enabled = true;
            }

            if(ActiveLadderEditor == this)
            {
                ActiveLadderEditor = null;
            }
        }

        /// <summary>
        /// With no tool armed, no drag and no connector hovered, shows a text cursor over the
        /// ladder header.
        /// </summary>
        private void Panel1_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (EditMode == EditMode.Default)
            {
                if (Toolbox.Instance?.EditAction == null && !dragStart && VerticalConnector.SelectedConnector == null)
                {
                    if (ladderHeader.IsMouseOver(TranslatedMousePosition))
                    {
                        Cursor = Cursors.IBeam;
                    }
                    else
                    {
                        Cursor = Cursors.Default;
                    }
                }
            }
        }
        
        /// <summary>
        /// Records the mouse position, then either drags the grabbed connector or hit-tests the
        /// visible rungs for the branch or connector under the mouse, and finally updates every
        /// command's hover flag.
        /// </summary>
        void OnMouseMove(object sender, MouseEventArgs e)
        {
            TranslatedMousePosition = e.Location;
            if (EditMode == EditMode.Default)
            {
                if (Toolbox.Instance?.EditAction == null)
                {
                    // During a drag the connector just follows the mouse X; OnMouseUp later snaps
                    // it to a slot or back.
                    if (dragStart && VerticalConnector.SelectedConnector != null)
                    {
                        VerticalConnector.SelectedConnector.XPosition = TranslatedMousePosition.X;
                        if (this.SelectedRung != null)
                            this.SelectedRung.Redraw = true;
                        Invalidate();
                    }
                    else
                    {
                        // The hovered connector is re-found on every move; only the first visible
                        // rung under the mouse is checked, and the first matching branch wins.
                        VerticalConnector.SelectedConnector = null;

                        foreach (LadderRung rung in viewableRungs)
                        {
                            if (rung.IsMouseOver(TranslatedMousePosition))
                            {
                                contextMenuType = ContextMenuType.Contact;

                                // Hovering a connector sets the resize cursor and
                                // SelectedConnector, which OnMouseDown uses to start a drag and
                                // which stops Panel1_OnMouseMove from resetting the cursor.
                                foreach (Branch branch in rung.branches)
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
            }

            // Mark Contact as Hovered when mouse is over it
            foreach (LadderRung rung in rungList)
            {
                // Hover is updated over every rung, not just the visible ones, so a contact that
                // scrolled out of view loses its hover flag.
                foreach (LadderCommand command in rung.Contacts)
                {
                    if (command.IsMouseOver(e.Location))
                        command.Hovered = true;
                    else
                        command.Hovered = false;
                }
            }

            Panel1_OnMouseMove(sender, e);
        }

        /// <summary>
        /// Ends a connector drag: a placement marked valid moves the branch end to the slot under
        /// the mouse, and an invalid one returns the connector to the branch's current end.
        /// </summary>
        void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (EditMode == EditMode.Default)
            {
                if (dragStart)
                {
                    dragStart = false;
                    if (SelectedRung != null)
                        SelectedRung.Redraw = true;
                    if (selectedBranch != null)
                    {
                        if (VerticalConnector.SelectedConnector != null)
                        {

                            // Finds slot i whose X range runs from the previous slot's X to
                            // LocXpos[i], both ends excluded. With the mouse between LocXpos[2]
                            // and LocXpos[3], i is 3, so a left end moves to position 4 and a
                            // right end to position 3.
                            if (validBranchPlacement == true)
                            {
                                for (int i = 0; i < LadderRung.LocXpos.Length; i++)
                                {
                                    int previous;
                                    try
                                    {
                                        // For i = 0 the index is -1; the exception is caught and
                                        // the lower bound becomes 0.
                                        previous = LadderRung.LocXpos[i - 1];
                                    }
                                    catch
                                    {
                                        previous = 0;
                                    }
                                    if (TranslatedMousePosition.X < LadderRung.LocXpos[i] && TranslatedMousePosition.X > previous)
                                    {
                                        if (VerticalConnector.SelectedConnector == selectedBranch.left)
                                        {
                                            selectedBranch.UpdateFromLeft(i + 1, true);
                                        }
                                        else if (VerticalConnector.SelectedConnector == selectedBranch.right)
                                        {
                                            selectedBranch.UpdateFromRight(i, true);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The left connector returns to just before its first contact's
                                // slot, and the right one to 90 pixels past its last contact's
                                // slot plus LEFT_MARGIN.
                                if (VerticalConnector.SelectedConnector == selectedBranch.left)
                                {
                                    VerticalConnector.SelectedConnector.XPosition = LadderRung.LocXpos[selectedBranch.contacts[0].contactData.Position - 1] - LEFT_MARGIN;
                                }
                                else if (VerticalConnector.SelectedConnector == selectedBranch.right)
                                {
                                    VerticalConnector.SelectedConnector.XPosition = LadderRung.LocXpos[selectedBranch.contacts.Last().contactData.Position - 1] + 90 + LEFT_MARGIN;
                                }
                            }
                        }
                    }

                    this.Cursor = Cursors.Default;
                }
                VerticalConnector.SelectedConnector = null;
            }

            Invalidate();
        }

        /// <summary>
        /// A click commits any open quick edit, closes an auto-hidden panel, clears the selection,
        /// and re-selects from what lies under the mouse before running the active tool or
        /// branch-insert step.
        /// </summary>
        void OnMouseDown(object sender, MouseEventArgs e)
        {
            QuickEditEnd(activateEditor: true);
            if (DockPanel?.ActiveAutoHideContent != null)
                DockPanel.ActiveAutoHideContent = null;
            Toolbox.Instance?.SetSelectedObject(null, EditMode != EditMode.Monitoring);
            contextMenuType = ContextMenuType.None;

            SelectedRung = null;
            SelectedContact = null;
            // Only right clicks drop the branch selection; a left click keeps the branch found
            // while hovering, so a connector drag can use it.
            if (e.Button == MouseButtons.Right)
                selectedBranch = null;

            // The first visible rung under the mouse becomes the selected rung.
            foreach (LadderRung rung in viewableRungs)
            {
                if (rung.IsMouseOver(TranslatedMousePosition))
                {
                    contextMenuType = ContextMenuType.Contact;
                    SelectedRung = rung;
                    break;
                }
            }
            OnMouseMove(e);

            if (SelectedRung != null)
            {
                foreach (Branch branch in SelectedRung.branches)
                {
                    // A branch starting at position 6, the slot branch insertion treats as the
                    // output position, is selected when its first contact is clicked.
                    if (branch.contacts[0].contactData.Position == 6)
                    {
                        if (branch.contacts[0].IsMouseOver(TranslatedMousePosition))
                        {
                            contextMenuType = ContextMenuType.Contact;
                            selectedBranch = branch;
                            break;
                        }
                    }
                }

                // Every command is tested without stopping, so the last one under the mouse
                // becomes the selected contact.
                foreach (LadderCommand command in SelectedRung.ladderCommandList)
                {
                    if (command.IsMouseOver(TranslatedMousePosition))
                    {
                        contextMenuType = ContextMenuType.Contact;
                        SelectedContact = command;
                    }
                }
            }

            if (e.Button == MouseButtons.Left && EditMode != EditMode.Monitoring)
            {
                // An armed toolbox action is applied once; holding Ctrl keeps it armed for more
                // clicks. The quick edit then opens for the resulting contact only.
                if (Toolbox.Instance?.EditAction != null)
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

                if (EditMode == EditMode.Default)
                {
                    // In Default mode, a click on a hovered connector starts a drag.
                    if (VerticalConnector.SelectedConnector != null)
                        dragStart = true;
                }
                else if (EditMode == EditMode.BranchInsert)
                {
                    foreach (BranchPoint branch in branchPoints)
                    {
                        // Branch points store 1-based rung numbers, hence the minus one.
                        LadderRung rung = rungList[branch.rungNumber - 1];
                        if (rung != null && branch.MouseOver(TranslatedMousePosition))
                        {
                            if (startBranchPoint == null)
                            {
                                // A click at the output position adds an output branch at once;
                                // holding Ctrl re-enters BranchInsert, which regenerates the
                                // points for another insert.
                                if (branch.position == 6)
                                {
                                    rung.AddNewOutputBranch(branch);
                                    EditMode = EditMode.Default;

                                    if ((ModifierKeys & Keys.Control) != 0) EditMode = EditMode.BranchInsert;
                                }
                                else
                                {
                                    startBranchPoint = branch;
                                    startBranchPoint.selected = true;
                                }
                            }
                            else
                            {
                                // The second click must lie to the right of the first; other
                                // clicks are ignored and the start point is kept.
                                if (startBranchPoint.position < branch.position)
                                {
                                    rung.AddNewInputBranch(startBranchPoint, branch);
                                    EditMode = EditMode.Default;
                                }
                            }
                            break;
                        }
                    }
                }

            }
            else if (e.Button == MouseButtons.Right)
            {
                if (EditMode != EditMode.Monitoring)
                    EditMode = EditMode.Default;
                if (Toolbox.Instance != null)
                {
                    Toolbox.Instance.EditAction = null;
                }

                // The copy and paste items follow the current selection; contact copy is off for
                // short commands.
                copyContactToolStripMenuItem.Enabled = SelectedContact != null && SelectedContact.IsShort == false;
                pasteContactToolStripMenuItem.Enabled = SelectedContact != null;
                copyRungToolStripMenuItem.Enabled = pasteRungToolStripMenuItem.Enabled = SelectedRung != null;

                Cursor = Cursors.Default;
            }

            OnScroll(new ScrollEventArgs(ScrollEventType.SmallIncrement, VerticalScroll.Value, ScrollOrientation.VerticalScroll));

            canvasPanel.Invalidate();
        }

        private void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            QuickEditStart(true, true);
        }

        /// <summary>
        /// With enableAll, enables every item recursively. Otherwise disables each item whose
        /// MergeIndex is at least 0 and below the numeric contextMenuType, and disables any parent
        /// left with no enabled child. Items at the default MergeIndex of -1 are never disabled. If
        /// contextMenuType were 2, the sub-items at 0 and 1 would be disabled and those at 2 kept.
        /// </summary>
        private void ToggleContextMenuItemsEnable(ToolStripItemCollection dropDownItems, bool enableAll)
        {
            foreach (ToolStripItem menuItem in dropDownItems)
            {
                if (enableAll)
                {
                    menuItem.Enabled = true;
                }
                else if (menuItem.MergeIndex < (int)contextMenuType && menuItem.MergeIndex >= 0)
                {
                    menuItem.Enabled = false;
                }
                // Children are processed first, so the parent check sees their final state.
                if (menuItem is ToolStripMenuItem parent && parent.DropDownItems.Count > 0)
                {
                    ToggleContextMenuItemsEnable(parent.DropDownItems, enableAll);
                    if (!enableAll)
                    {
                        bool enableParent = false;
                        foreach (ToolStripItem child in parent.DropDownItems)
                        {
                            enableParent = enableParent || child.Enabled; //Must have at least 1 true statement in the chain
                        }
                        if (!enableParent)
                        {
                            menuItem.Enabled = false;
                        }
                    }
                }
                
            }
        }

        private void OnMouseWheel(object sender, MouseEventArgs e)
        {
            OnVerticalScrollValueChanged(null, new ScrollEventArgs(ScrollEventType.EndScroll, 0));
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// A new session applies its instance status; losing the session closes every monitor view.
        /// </summary>
        private void OnConnectionChanged(Session session)
        {
            if (session != null)
            {
                OnInstanceStatusUpdate(session.Instances);
            }
            else
            {
                foreach (var editorDocument in DisplayedDocuments.Values.ToArray())
                {
                    foreach (var editor in editorDocument.Values.ToArray())
                    {
                        if (editor.XMLInstance != null)
                            editor.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Passes instance status to the status view, if there is one.
        /// </summary>
        private void OnInstanceStatusUpdate(InstanceStatus[] status)
        {
            StatusView?.OnStatusUpdate(status);
        }

        /// <summary>
        /// Maps a device snapshot onto each enabled command's monitored values, then refreshes if
        /// anything invalidated since the last paint. It needs a session with a project and a
        /// monitored instance.
        /// </summary>
        private void OnPLCUpdate(PLCUpdate update)
        {
            if (!Session.Get(out var session))
                return;

            if (session.Project == null) return;

            if (RuntimeID == 255) return;

            foreach (var rung in rungList)
            {
                if (rung.Enabled)
                {
                    foreach (var command in rung.ladderCommandList)
                    {
                        if (!command.Enabled)
                            continue;
                        // Each value starts as the command's current one, so an address missing
                        // from the snapshot keeps its last value.
                        MonitorValue s1 = command.MonitorData.Src1, s2 = command.MonitorData.Src2, d = command.MonitorData.Dest;

                        if (command.Source1 is ConstValue v1)
                        {
                            s1 = v1.Value;
                        }
                        else if(command.Source1 is FileAddress f1 && f1.Valid)
                        {
                            // For monitor views the address is resolved through the instance, so
                            // instance-relative addresses read the right scope.
                            if (XMLInstance != null) f1 = XMLInstance.Resolve(session.Project, f1);
                            var ma = new MonitorAddress { Scope = f1.Scope, Type = f1.Type, Index = f1.Index };
                            // Float addresses hold raw IEEE single bits, so the bytes are
                            // reinterpreted rather than converted: raw 0x3F800000 reads as 1.0,
                            // not 1065353216.
                            if (update.Files.TryGetValue(ma, out var val1))
                                s1 = f1.GetCompileType() == typeof(float)
                                    ? (double)BitConverter.ToSingle(BitConverter.GetBytes(val1), 0)
                                    : (double)val1;
                        }

                        if (command.Source2 is ConstValue v2)
                        {
                            s2 = v2.Value;
                        }
                        else if (command.Source2 is FileAddress f2 && f2.Valid)
                        {
                            if (XMLInstance != null) f2 = XMLInstance.Resolve(session.Project, f2);
                            var ma = new MonitorAddress { Scope = f2.Scope, Type = f2.Type, Index = f2.Index };
                            if (update.Files.TryGetValue(ma, out var val2))
                                s2 = f2.GetCompileType() == typeof(float) 
                                    ? (double)BitConverter.ToSingle(BitConverter.GetBytes(val2), 0)
                                    : (double)val2;
                        }

                        if (command.Dest is FileAddress f3 && f3.Valid)
                        {
                            if (XMLInstance != null) f3 = XMLInstance.Resolve(session.Project, f3);
                            var ma = new MonitorAddress { Scope = f3.Scope, Type = f3.Type, Index = f3.Index };
                            if (update.Files.TryGetValue(ma, out var val1))
                                d = f3.GetCompileType() == typeof(float)
                                    ? (double)BitConverter.ToSingle(BitConverter.GetBytes(val1), 0)
                                    : (double)val1;
                        }

                        var monitorData = new MonitorData
                        {
                            Src1 = s1,
                            Src2 = s2,
                            Dest = d
                        };

                        // Assigning only on change keeps unchanged commands from redrawing.
                        if (monitorData != command.MonitorData)
                            command.MonitorData = monitorData;
                    }
                }
            }

            StatusView?.OnPLCUpdate(update);

            // The refresh is posted to the UI thread and checked again there, since the view can
            // be disposed before the call runs.
            if (IsDisposed || Disposing) return;
            BeginInvoke(new Action(() =>
            {
                if (IsDisposed || Disposing) return;
                if (invalidateQueued)
                    Refresh();
            }));
        }

        /// <summary>
        /// Turns this instance's runtime monitoring on or off. On start it applies the current
        /// state at once and subscribes to updates; on stop it unsubscribes.
        /// </summary>
        private void OnMonitorStateChanged(bool monitoring)
        {

            Monitor.ToggleInstance(RuntimeID, monitoring);
            if (monitoring)
            {
                OnPLCUpdate(Monitor.CurrentState);
                Monitor.PLCUpdated += OnPLCUpdate;
            }
            else
                Monitor.PLCUpdated -= OnPLCUpdate;

            // When monitoring starts, commands at position 1 recompute their state and pass it
            // downstream along the rung; every rung is then redrawn either way.
            foreach (var rung in rungList)
            {
                if (monitoring)
                {
                    foreach (var command in rung.ladderCommandList)
                    {
                        if (command.contactData.Position == 1)
                        {
                            command.UpdateContact();
                            command.UpdateDownstream();
                        }
                    }
                }
                rung.Redraw = true;
            }

            // The banner turns lime while monitoring and yellow when stopped, updated on the UI
            // thread through the window handle.
            BeginInvoke(new Action(() =>
            {
                monitoringLabel.BackColor = monitoring ? Color.Lime : Color.Yellow;

                Refresh();
            }));
        }

        /// <summary>
        /// Set by each invalidation and cleared by OnPaintBackground, so OnPLCUpdate refreshes only
        /// when a repaint is pending.
        /// </summary>
        private bool invalidateQueued = false;
        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            invalidateQueued = true;
            base.OnInvalidated(e);
        }

        /// <summary>
        /// All painting goes into the canvas bitmap. A pending Redraw resizes the bitmap to the
        /// program height, rebuilds the visible rung list and draws every rung; otherwise only the
        /// visible rungs are drawn over the old image.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            try
            {
                canvasPanel.Invalidate();

                if (Redraw)
                {
                    canvasPanel.Canvas = new Bitmap(CANVAS_WIDTH, CalculateProgramHeight(e.Graphics), System.Drawing.Imaging.PixelFormat.Format16bppRgb555);
                    UpdateViewableRungs(true);
                }

                Draw(canvasPanel.Canvas, canvasPanel.CanvasGraphics, Redraw, !Redraw);
                // The backing field is cleared, not the property, because the setter would
                // invalidate again.
                redraw = false;
                invalidateQueued = false;
            }
            catch (Exception ex)
            {
                IDE.NotifyUser(NotifyType.ERROR_MISC, ex);
            }
        }

        private void UpdateViewableRungs(bool redraw = false)
        {
            // Walks rungs from the top, adding up heights: rungs that end above the scroll
            // position are skipped, and the loop stops at the first rung starting past the visible
            // bottom plus the header offset. With header bottom 70 (start 100), 300 pixels
            // scrolled and 120-pixel rungs, rung 0 ends at 220 and is skipped, and rung 1 ends at
            // 340 and is kept.
            var yPosition = (int)ladderHeader.CommentRect.Bottom + 30;
            var yEndPosition = yPosition;

            viewableRungs.Clear();

            foreach (LadderRung rung in rungList)
            {
                //  This checks if the bottommost point of the rung's bounding box is less than the height offset of the first bounding box we're attempting to draw.
                if (yEndPosition + rung.Bound.Height < -ScrollOffset.Y)
                {
                    yEndPosition += rung.Bound.Height;
                    continue;
                }
                //  This checks if vertically we have drawn off screen, Once we hit off screen, we exit the loop without modificatons to essentially break.
                else if (yEndPosition > (-ScrollOffset.Y + this.ClientSize.Height) + yPosition)
                {
                    return;
                }
                else
                {
                    rung.Redraw = true;
                    viewableRungs.Add(rung);
                    yEndPosition += rung.Bound.Height;
                }
            }
        }

        /// <summary>
        /// Draws the header box and description, the rungs from the header bottom plus 30, then the
        /// margin rails, any dragged connector and the branch insert points. A full draw clears the
        /// image first.
        /// </summary>
        public void Draw(Bitmap image, Graphics graphics, bool fullDraw, bool viewableOnly = true)
        {
            if (fullDraw)
                graphics.Clear(BackColor);

            graphics.DrawRectangle(new Pen(Color.White, 1), Rectangle.Round(ladderHeader.CommentRect));
            graphics.DrawString(ladderProgramFile.Description, LadderHeader.headerFont, Brushes.White, ladderHeader.CommentRect, commentFormat);

            int i = (int)ladderHeader.CommentRect.Bottom + 30;

            // A partial draw first adds up the heights of the rungs before the first visible one
            // to find its Y position, then draws only the visible rungs.
            if (viewableOnly && viewableRungs.Count > 0)
            {
                foreach (LadderRung ladderRung in rungList)
                {
                    if (ladderRung == viewableRungs[0]) break;
                    i += ladderRung.Bound.Height;
                }

                foreach (LadderRung ladderRung in viewableRungs)
                {
                    ladderRung.Draw(graphics, i, false, false);

                    // While a toolbox action is armed, outlines every visible command whose
                    // function matches it, as possible targets.
                    if (Toolbox.Instance?.ActionType != LadderCommand.FunctionType.NONE)
                    {
                        foreach (LadderCommand command in ladderRung.ladderCommandList)
                        {
                            if (command.Function == Toolbox.Instance?.ActionType)
                                command.DrawBound(graphics);
                        }
                    }

                    i += ladderRung.Bound.Height;
                }

            }
            else if (rungList.Count > 0)
            {
                // A full draw, or a partial draw with nothing visible, paints every rung in order.
                foreach (LadderRung ladderRung in rungList)
                {
                    ladderRung.Draw(graphics, i, false, false);
                    i += ladderRung.Bound.Height;
                }
            }
                
            DrawMargins(graphics, image.Height, bluePen);
            DrawDragConnector(graphics);

            if (EditMode == EditMode.BranchInsert)
            {
                foreach (BranchPoint point in branchPoints)
                {
                    point.Draw(graphics);
                }
            }

            // A pending contact-change flag with a selected contact triggers a double-click, and
            // the flag is cleared so this runs once.
            if (contactChanged && SelectedContact != null)
            {
                OnMouseDoubleClick(new MouseEventArgs(MouseButtons.Left, 0, 0, 0, 0));
                contactChanged = false;
            }

            // Editing views refresh the RAM label on every draw; monitor views hide it.
            if (XMLInstance == null)
                UpdateRAMDisplay();
        }

        private void DrawMargins(Graphics graphics, int height, Pen pen)
        {
            graphics.DrawLine(pen, new Point(LEFT_MARGIN, 0), new Point(LEFT_MARGIN, height));
            graphics.DrawLine(pen, new Point(RIGHT_MARGIN, 0), new Point(RIGHT_MARGIN, height));
        }

        /// <summary>
        /// Draws the dragged connector red where the drop would be rejected and white where
        /// accepted, and records that result for OnMouseUp.
        /// </summary>
        private void DrawDragConnector(Graphics graphics)
        {
            if (VerticalConnector.SelectedConnector == null)
                return;

            if (dragStart)
            {
                // Past the 90-pixel span after the second-to-last slot plus 30 pixels, the drop is
                // rejected.
                if (TranslatedMousePosition.X >= LadderRung.LocXpos[LadderRung.LocXpos.Length - 2] + 90 + 30)
                {
                    VerticalConnector.SelectedConnector.Draw(graphics, new Pen(Brushes.Red,2));
                    validBranchPlacement = false;
                }
                else
                {
                    // Any X inside a slot's 90-pixel span is also rejected; only gaps between
                    // spans are accepted.
                    for (int i = 0; i < LadderRung.LocXpos.Length; i++)
                    {
                        if (TranslatedMousePosition.X >= LadderRung.LocXpos[i] && TranslatedMousePosition.X <= LadderRung.LocXpos[i] + 90)
                        {
                            VerticalConnector.SelectedConnector.Draw(graphics, new Pen(Brushes.Red, 2));
                            validBranchPlacement = false;
                            return;
                        }
                    }
                    VerticalConnector.SelectedConnector.Draw(graphics, new Pen(Brushes.White,2));
                    validBranchPlacement = true;
                }
            }
        }

        /// <summary>
        /// Collects the insert points of every rung into one list for drawing and click tests.
        /// </summary>
        private void StartBranchInsert()
        {
            branchPoints.Clear();

            foreach (LadderRung rung in rungList)
            {
                foreach(var item in rung.GenerateBranchPoints())
                {
                    branchPoints.Add(item);
                }
                
            }
        }

        /// <summary>
        /// Clears insert points and any half-finished start point, and repaints without them.
        /// </summary>
        private void EndBranchInsert()
        {
            branchPoints.Clear();
            Redraw = true;
            startBranchPoint = null;
        }

        /// <summary>
        /// Keeps the monitoring banner at (5,5) and rebuilds the visible rung list; errors are
        /// reported to the user rather than thrown.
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

        private void OnEditTextBoxKeyPressPreview(object sender, PreviewKeyDownEventArgs e)
        {
            //Need to tell component we want these key inputs ourselfs
            switch (e.KeyCode)
            {
                case Keys.Enter:
                case Keys.Escape:
                    e.IsInputKey = true;
                    break;
            }
        }

        /// <summary>
        /// Escape discards the edit and Enter commits it; both reactivate the editor window.
        /// </summary>
        private void OnEditTextBoxKeyPressDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    QuickEditEnd(true, true);
                    break;
                case Keys.Enter:
                    QuickEditEnd(activateEditor: true);
                    break;
            }
        }

        /// <summary>
        /// When the typed text parses as a valid address, loads that address's stored comment into
        /// the comment box.
        /// </summary>
        private void headerEditTextBox_TextChanged(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(headerEditTextBox.Text))
                return;

            if (FileAddress.TryParse(headerEditTextBox.Text, ladderProgramFile.TagDB,out FileAddress address) && address.Type != FileType.Exception)
            {
                commentEditTextBox.Text = ladderProgramFile.AddressDB.GetComment(address);
            }
        }

        /// <summary>
        /// Grows the comment box to fit its text: lines = line of the last character + 1, and
        /// height = font height × lines + 3 + border. With a 13-pixel font, 3 lines and a 4-pixel
        /// border, that is 39 + 3 + 4 = 46.
        /// </summary>
        private void OnCommentEditTextBox_TextChanged(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(commentEditTextBox.Text))
                return;

            int i = commentEditTextBox.GetLineFromCharIndex(commentEditTextBox.TextLength) + 1;

            float yDelta = commentEditTextBox.Height - commentEditTextBox.ClientSize.Height;
            commentEditTextBox.Height = commentEditTextBox.Font.Height * i + 3 + (int)yDelta;
        }

        /// <summary>
        /// Shows a crosshair while a toolbox action is armed.
        /// </summary>
        private void LadderView_MouseEnter(object sender, EventArgs e)
        {
            Cursor = Toolbox.Instance?.EditAction != null ? Cursors.Cross : Cursors.Default;
        }

        /// <summary>
        /// Re-enables every item, picks the context type from the selection (Rung, then Branch,
        /// then Contact), lets the clipboard decide the paste items, and disables everything the
        /// type excludes.
        /// </summary>
        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            contextMenuType = ContextMenuType.PLC_Control;
            
            ToggleContextMenuItemsEnable(contextMenuStrip.Items, true);//Enable all

            if (SelectedRung != null)
            {
                contextMenuType = ContextMenuType.Rung;

                // Paste items are enabled only when the clipboard holds data under the full type
                // name of Contact or Rung.
                var _data = Clipboard.GetDataObject();

                if (_data != null)
                {
                    pasteContactToolStripMenuItem.Enabled = _data.GetDataPresent(typeof(Contact).FullName ?? "");
                    pasteRungToolStripMenuItem.Enabled = pasteRungAboveToolStrip.Enabled = pasteRungBelowToolStrip.Enabled = _data.GetDataPresent(typeof(Rung).FullName ?? "");
                }

                if (selectedBranch != null)
                {
                    contextMenuType = ContextMenuType.Branch;
                }
                if (SelectedContact != null)
                {
                    contextMenuType = ContextMenuType.Contact;

                    // Short commands cannot be copied or deleted.
                    if (SelectedContact.GetType() == typeof(ShortInputCmd) || SelectedContact.GetType() == typeof(ShortOutputCmd))
                    {
                        copyContactToolStripMenuItem.Enabled = false;
                        deleteContactToolStripMenuItem.Enabled = false;

                        
                    }
                }
                
            }

            // While monitoring, the menu is limited to the PLC_Control level whatever is selected.
            if(EditMode == EditMode.Monitoring)
            {
                contextMenuType = ContextMenuType.PLC_Control;
            }

            // This pass can only disable, so the paste and short-command choices above still hold.
            ToggleContextMenuItemsEnable(contextMenuStrip.Items, false);//Disable all not in ctxMenuObj

            // Branch delete and the header description follow only their own conditions, after the
            // pass.
            deleteBranchToolStripMenuItem.Enabled = selectedBranch != null;
            ladderCommentToolStripMenuItem.Enabled = XMLInstance == null;
        }

        /// <summary>
        /// Keeps a single find dialog, focusing the existing one or floating a new one, and points
        /// its search at this ladder.
        /// </summary>
        private void findToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (FindDialog.Instance != null)
                FindDialog.Instance.Focus();
            else if (MainForm.Instance?.dockPanel != null)
                new FindDialog(this).Show(MainForm.Instance.dockPanel, DockState.Float);
            if (FindDialog.Instance != null)
                FindDialog.Instance.SetSearchLocation(ladderProgramFile);
        }

        /// <summary>
        /// Removes the selected branch from the selected rung, then repaints.
        /// </summary>
        private void deleteBranchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (selectedBranch != null)
                SelectedRung?.RemoveBranch(selectedBranch);
            Redraw = true;
        }

        private void copyContactToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedContact != null && SelectedContact.IsShort == false)
                SelectedContact.CopyToClipboard();
        }

        private void pasteContactToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedContact != null)
                SelectedContact.PasteOverFromClipboard();
        }

        /// <summary>
        /// An output-position contact with a selected branch removes that whole branch; any other
        /// contact is deleted from its rung.
        /// </summary>
        private void deleteContactToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedContact != null)
            {
                if(SelectedContact.contactData.Position == 6 && selectedBranch != null)
                {
                    SelectedRung?.RemoveBranch(selectedBranch);
                }
                else
                {
                    SelectedContact.rung.DeleteContact(SelectedContact);
                }
            }
            Redraw = true;
        }

        private void copyRungToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedRung != null)
                SelectedRung.CopyToClipboard();
        }

        /// <summary>
        /// The menu handlers for pasting above and below the selected rung.
        /// </summary>
        private void pasteAboveSelectedToolStrip_Click(object sender, EventArgs e)
        {
            PasteLadderRung(true);
        }

        private void pasteBelowSelectedToolStrip_Click(object sender, EventArgs e)
        {
            PasteLadderRung();
        }

        /// <summary>
        /// Asks before deleting; on Yes removes the selected rung, clears the selection and
        /// repaints.
        /// </summary>
        private void deleteRungToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show("Delete Rung[" + SelectedRung?.RungNumber + "] permanently?", "Confirm Rung Delete", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (result != DialogResult.Yes)
                return;

            if(SelectedRung != null)
                rungList.Remove(SelectedRung);

            SelectedRung = null;
            Redraw = true;
        }

        /// <summary>
        /// Opens the comment box over the ladder header, 60 pixels tall; a later commit writes the
        /// text to the header's Comment.
        /// </summary>
        private void rungCommentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            commentEditTextBox.Tag = ladderHeader;
            commentEditTextBox.Text = ladderHeader.Comment ?? "";
            commentEditTextBox.Enabled = commentEditTextBox.Visible = true;
            commentEditTextBox.SetBounds((int)ladderHeader.CommentRect.X - LEFT_MARGIN, (int)ladderHeader.CommentRect.Y, (int)ladderHeader.CommentRect.Width + 30, 60);
            commentEditTextBox.Focus();
            Redraw = true;
        }

        /// <summary>
        /// Shows the ladder's property wrapper in the toolbox, read-only while monitoring.
        /// </summary>
        private void propertiesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Toolbox.Instance?.Show(DockPanel);
            Toolbox.Instance?.SetSelectedObject(properties, EditMode != EditMode.Monitoring);
        }

        /// <summary>
        /// Collects every non-null rung and prints them.
        /// </summary>
        private void OnPrintLadderClicked(object sender, EventArgs e)
        {
            var rungs = new List<LadderRung>();
            for (int i = 0, n = rungList.Count; i < n; i++)
            {
                var rung = rungList[i];
                if (rung != null)
                    rungs.Add(rung);
            }
            Print(rungs);
        }

        /// <summary>
        /// Prints rungs page by page through a print dialog and then a preview. Each page is drawn
        /// into a bitmap as tall as the margin area minus a 20-pixel footer and scaled to the
        /// margin width.
        /// </summary>
        private void Print(List<LadderRung> selectedRungs)
        {
            if (selectedRungs == null || selectedRungs.Count == 0)
                return;

            // Clearing the selection keeps highlights off the printed pages.
            SelectedContact = null;
            SelectedRung = null;

            var document = new PrintDocument();
            var settings = document.PrinterSettings;
            settings.Copies = 1;
            document.DefaultPageSettings = pageSettings;
            document.PrinterSettings = settings;
            // These counters live outside the page handler, so each page continues where the last
            // stopped.
            var rungNumber = 0;
            var pageNumber = 1;
            //The below constant controls how much vertical space is left on the bottom of our print document to add the page number
            var footerAllowance = 20;
            document.PrintPage += (sender, e) =>
            {
                int width = canvasPanel.Canvas.Width;
                using (var img = new Bitmap(width, e.MarginBounds.Height - footerAllowance))
                using (var graphics = Graphics.FromImage(img))
                {
                    int i = 0;
                    graphics.Clear(LadderControl.printerBackColor);

                    using (var brush = new SolidBrush(LadderControl.printerBrushColor))
                    {
                        // Only the first page carries the header, so its rungs start below the
                        // header box.
                        if (rungNumber == 0)
                        {
                            //Draw Header
                            graphics.DrawString(ladderProgramFile.Description, SystemFonts.DialogFont, brush, ladderHeader.CommentRect, commentFormat);
                            i = (int)(ladderHeader.CommentRect.Bottom + 30);
                        }

                        // At least one rung goes on each page; more follow while the next one
                        // fits. With a 980-pixel image and 300-pixel rungs starting at 0, rungs
                        // end at 300, 600 and 900, and a fourth would reach 1200, so three go on
                        // the page.
                        do
                        {
                            selectedRungs[rungNumber].Draw(graphics, i, true, true);
                            if (selectedRungs[rungNumber].Enabled == false)
                            {
                                // Disabled rungs get a vertical label: the text is drawn in a
                                // frame rotated by -90 degrees, then the rotation is undone.
                                graphics.RotateTransform(-90);
                                graphics.DrawString("[RUNG:" + selectedRungs[rungNumber].RungNumber + " DISABLED]"
                                    , SystemFonts.DialogFont, brush, new Point(-i - 120, -1));
                                graphics.RotateTransform(90);
                            }

                            i += selectedRungs[rungNumber].Bound.Height;

                            rungNumber++;
                            if (rungNumber >= selectedRungs.Count)
                                break;
                        } while (i + selectedRungs[rungNumber].Bound.Height <= img.Height);
                        DrawMargins(graphics, img.Height, blackPen);
                        // The image is drawn at the margin width and its own height, leaving the
                        // footer strip below.
                        e.Graphics?.DrawImage(img, new Rectangle(e.MarginBounds.Location, new Size(e.MarginBounds.Width, img.Height)), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);

                        using (var font = new Font(SystemFonts.DialogFont.FontFamily, 9))
                        {
                            //Add file name to the footer of the page
                            string fileName = Path.GetFileName(FileManager.ActiveProjectPath);
                            // The footer shows the project file name, or the ladder name when no
                            // project path is known.
                            if (string.IsNullOrEmpty(fileName))
                            {
                                fileName = ladderProgramFile.Name;
                            }
                            e.Graphics?.DrawString(fileName, font, Brushes.Black, new PointF(e.MarginBounds.X + LEFT_MARGIN + 10.0f, e.MarginBounds.Height + e.MarginBounds.Top - footerAllowance), leftAlignFormat);
                            e.Graphics?.DrawString("Page:" + pageNumber, font, Brushes.Black, new Point(e.MarginBounds.Width - 25, e.MarginBounds.Height + e.MarginBounds.Top - footerAllowance), commentFormat);
                            font.Dispose();
                        }

                        // More pages remain while rungs are left; after the last page both
                        // counters reset, so a new print run starts at the first rung.
                        e.HasMorePages = rungNumber < selectedRungs.Count;
                        pageNumber++;

                        if (!e.HasMorePages)
                        {
                            rungNumber = 0;
                            pageNumber = 1;
                        }

                        img.Dispose();
                        graphics.Dispose();
                    }
                }
            };
            document.EndPrint += (sender, e) => document.Dispose();

            // Only an OK in the print dialog leads on to the preview; the preview is sized to the
            // primary screen minus 50 by CANVAS_VERTICAL_ALLOWANCE pixels.
            using (PrintDialog printDialog = new PrintDialog())
            {
                printDialog.Document = document;
                printDialog.UseEXDialog = true;
                printDialog.AllowSomePages = true;
                printDialog.PrinterSettings = settings;
                if (printDialog.ShowDialog() == DialogResult.OK)
                {
                    using (PrintPreviewDialog preview = new PrintPreviewDialog())
                    {
                        preview.ClientSize = (System.Windows.Forms.Screen.PrimaryScreen?.Bounds.Size ?? Size.Empty) - new Size(50, CANVAS_VERTICAL_ALLOWANCE);
                        preview.Document = document;
                        preview.ShowDialog();
                        Redraw = true;
                    }
                }
                printDialog.Dispose();
            }
        }

        /// <summary>
        /// Centres the canvas horizontally in the view, never left of 0: a 1000-pixel client and a
        /// 686-pixel canvas give x = 157.
        /// </summary>
        private void panel1_Resize(object sender, EventArgs e)
        {
            canvasPanel.Location = new Point(Math.Max(ClientRectangle.Width / 2 - canvasPanel.Width / 2, 0), canvasPanel.Location.Y);
        }

        /// <summary>
        /// Opens the general help page for the editor.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            IDE.ShowHelp("8_LadderEditor.htm");
        }

        /// <summary>
        /// Opens the help page for the selected contact's type, or the general editor page when no
        /// contact is selected; types without a case pass an empty page name.
        /// </summary>
        private void helpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedContact != null)
            {
                var pageLink = "";
                var contact = SelectedContact;
                switch (contact.contactData.ContactType)
                {
                    case ContactType.Output: 
                        pageLink = "46_OutputCommand.htm"; break;
                    case ContactType.NormallyClosed: 
                        pageLink = "43_NormallyClosedCommand.htm"; break;
                    case ContactType.NormallyOpen: 
                        pageLink = "42_NormallyOpenCommand.htm"; break;
                    case ContactType.SendMessage:
                        pageLink = "51_SendMessageCommand.htm"; break;
                    case ContactType.Reset: 
                        pageLink = "50_ResetCommand.htm"; break;
                    case ContactType.Math: 
                        pageLink = "49_MathCommand.htm"; break;
                    case ContactType.Move: 
                        pageLink = "48_MoveCommand.htm"; break;
                    case ContactType.Compare: 
                        pageLink = "44_CompareCommand.htm"; break;
                    case ContactType.TimerCounter: 
                        pageLink = "47_TimerCounterCommand.htm"; break;
                }

                IDE.ShowHelp(pageLink);
            }
            else
            {
                IDE.ShowHelp("8_LadderEditor.htm");
            }
        }

        /// <summary>
        /// Property-grid view of the ladder, ordered by PropertyOrder. Being a struct, each copy
        /// shares the same view, rung list and program references, so edits through any copy reach
        /// them.
        /// </summary>
        [TypeConverter(typeof(PropertySorter))]
        public struct LadderViewProperties
        {
            private LadderView ladderView;
            private LdrRungList ladderRungs;
            public LadderProgram ladderProgram;

            [Browsable(true)]
            [Category("Ladder Program")]
            [PropertyOrder(0)]
            public string Name => ladderProgram.Name;

            [Browsable(true)]
            [Category("Ladder Program")]
            [PropertyOrder(10)]
            [Editor(typeof(RungCollectionEditor), typeof(UITypeEditor))]
            public LdrRungList LadderRungs
            {
                // Publishes this rung list to RungCollectionEditor each time it is read, so the
                // collection editor opened from the grid works on this ladder.
                get
                {
                    RungCollectionEditor.currentRungList = ladderRungs;
                    return ladderRungs;
                }
                set => ladderRungs = value;
            }

            [Browsable(true)]
            [Category("Ladder Program")]
            [PropertyOrder(100)]
            [Description("General description for this ladder program")]
            public string Description
            {
                // New text is trimmed, and an unchanged value is ignored; a real change marks the
                // file dirty and redraws the header.
                get => ladderProgram.Description;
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
            /// Created once per view in OnLoad.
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
