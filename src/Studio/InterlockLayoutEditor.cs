/*
 * Shows each ladder instance of the project's instance library as a component on a scrollable,
 * gridded canvas, where the user can place, move, duplicate, delete and link the instances with
 * interlocks. One shared window is kept in the static Instance, and CreateLayout rebuilds the
 * name-keyed component dictionary whenever the library reports updated instances. The Redraw flag
 * ties edits to painting: setting it true marks every component and invalidates the window, and
 * Draw paints into the panel's bitmap and then clears the flag. Mouse handlers switch
 * LayoutEditMode between Default, Drag and Pan, and keys start or finish an interlock. While
 * Monitor.Monitoring is set, editing is blocked and a 50 ms timer drives the activity LEDs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Device;
using WeifenLuo.WinFormsUI.Docking;
using Compiler;
using Ladder;

namespace Studio
{
    /// <summary>
    /// Dockable editor window that owns the component dictionary, the selection state and the
    /// drawing of the layout canvas.
    /// </summary>
    public class InterlockLayoutEditor : EditorWindow
    {
        public static readonly Size DEFAULT_CELL_SIZE = new Size(140, 110);

        public static InterlockLayoutEditor Instance { get; private set; }
        /// <summary>
        /// Returns the shared window, creating it for the given project only when none exists.
        /// Later calls ignore the project argument and return the existing window.
        /// </summary>
        public static InterlockLayoutEditor Get(Project project)
        {
            if (Instance == null)
            {
                Instance = new InterlockLayoutEditor(project);
            }
            return Instance;
        }

        public InstanceLibrary instanceLibrary;
        /// <summary>
        /// The handler is kept in a field so that OnDispose can unsubscribe the same delegate from
        /// InstancesUpdated.
        /// </summary>
        private Action<IEnumerable<LadderInstance>> instanceUpdatedEvent;
        
        /// <summary>
        /// Keyed by LadderInstance.Name and rebuilt from scratch by CreateLayout, so any component
        /// reference held across a CreateLayout call points at a disposed component.
        /// </summary>
        public Dictionary<string, InterlockComponent> interlockComponents = new Dictionary<string, InterlockComponent>();
        public Project Project { get; private set; }

        private Graphics canvasGraphics;
        public float Scale
        {
            get => scale;
            set
            {
            }
        }
        /// <summary>
        /// Static because the grid spacing is shared. A change marks the live window for a full
        /// redraw, and setting the same value does nothing.
        /// </summary>
        public static int GridResolution
        {
            get => gridResolution;
            set
            {
                if (gridResolution == value) return;
                gridResolution = value;
                if (Instance == null) return;
                Instance.Redraw = true;
            }
        }

        private bool redraw = false;
        /// <summary>
        /// Acts only on a real change. Setting it true marks every component for redraw and
        /// invalidates the window. Draw sets it false at the end of each paint, so DrawInterlocks
        /// and the grid pass run only on paints that follow a true assignment.
        /// </summary>
        public bool Redraw
        {
            get => redraw;
            set
            {
                if (redraw == value)
                {
                    return;
                }
                if (value == true)
                {
                    foreach (InterlockComponent interlockComponent in interlockComponents.Values)
                    {
                        interlockComponent.Redraw = true;
                    }
                    Invalidate();
                }
                redraw = value;
            }
        }
        public enum LayoutMode { Default, Drag, Pan, Duplicate }
        /// <summary>
        /// Canvas coordinates of the last press or drop point, relative to drawPanel1.
        /// CreateInterlockComponent places new components here.
        /// </summary>
        Point mouseDownPosition = Point.Empty;
        /// <summary>
        /// Screen coordinates from Control.MousePosition, used by panning and by the drag preview.
        /// </summary>
        Point lastMousePosition = Point.Empty;
        /// <summary>
        /// Distance from the grabbed component's top-left corner to the press point, so a dragged
        /// component keeps the grab point under the cursor.
        /// </summary>
        Point mouseDragOffset = Point.Empty;
        private LayoutMode editMode = LayoutMode.Default;
        private LayoutMode prevEditMode = LayoutMode.Default;
        /// <summary>
        /// Each assignment also records the mode it replaces in prevEditMode.
        /// </summary>
        public LayoutMode LayoutEditMode
        {
            get => editMode;
            set
            {
                prevEditMode = editMode;
                editMode = value;
            }
        }
        public InterlockComponent lastSelectedComponent;
        public List<InterlockComponent> multiSelection = new List<InterlockComponent>();

        /// <summary>
        /// These pens, brushes and fonts are static and shared by every draw. DrawInterlocks
        /// changes the pen's line caps for each interlock it draws.
        /// </summary>
        static Pen interlockLinePen = new Pen(Color.Red, 2.0f);
        static AdjustableArrowCap interlockArrow = new AdjustableArrowCap(5, 5);
        static Brush interlockIndexBrush = new SolidBrush(Color.Magenta);
        static Brush interlockIndexOutlineBrush = new SolidBrush(Color.Black);
        static Font originalFont = SystemFonts.DialogFont;
        
        /// <summary>
        /// Channel picked when an interlock is started, held until InterlockEnd pairs it with the
        /// second component's channel.
        /// </summary>
        byte interlockChannel1 = 0;

        /// <summary>
        /// Set by the first OnLoad so that the connection subscription and the layout build happen
        /// once.
        /// </summary>
        public bool loaded = false;
        /// <summary>
        /// Incremented every timer tick and wrapped back to 0 when it reaches 1024. It is reset to
        /// 0 whenever a session connects.
        /// </summary>
        private int blinkCounter = 2;
        public static Brush GridSpaceBrush = new SolidBrush(Color.White);
        public static Pen GridLinePen = new Pen(Color.LightGray);
        public static Brush SelectionBrush = Brushes.Yellow;
        private const float MAX_SCALE = 2.0f;
        private const float MIN_SCALE = 0.25f;
        private float scale = 1f;
        private static int gridResolution = 10;

        protected override void OnDockStateChanged(EventArgs e)
        {
            base.OnDockStateChanged(e);
        }
        /// <summary>
        /// Component where an interlock was started with a channel key. It is non-null only while
        /// the user is waiting to choose the second component.
        /// </summary>
        private InterlockComponent _interlockSelection = null;
        public InterlockComponent InterlockSelection => _interlockSelection;

        private InterlockComponent _selectedComponent = null;
        /// <summary>
        /// When the selection changes, the old component is marked for redraw and remembered in
        /// lastSelectedComponent. The new value is pushed to the toolbox, together with a flag that
        /// is true only when monitoring is off.
        /// </summary>
        public InterlockComponent SelectedComponent
        {
            get => _selectedComponent;
            set
            {
                if (_selectedComponent != null)
                {
                    _selectedComponent.Redraw = true;
                    if (_selectedComponent != value)
                    {
                        lastSelectedComponent = _selectedComponent;
                    }
                }
                _selectedComponent = value;
                
                // Show/Update properity Values.
                var show = !Device.Monitor.Monitoring;
                Toolbox.Instance?.SetSelectedObject(_selectedComponent, show);
                if (value != null && _selectedComponent != null)
                {
                    _selectedComponent.Redraw = true;
                }
            }
        }

        /// <summary>
        /// Adds WS_EX_COMPOSITED so that Windows paints the window and its children together
        /// off-screen, which reduces flicker when the canvas is repainted often.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= (int)(Native.WindowStyles.WS_EX_COMPOSITED);
                return cp;
            }
        }

        /// <summary>
        /// Parameterless constructor for the forms designer. It throws unless DesignMode is set and
        /// gives the window a fresh empty Project.
        /// </summary>
        public InterlockLayoutEditor()
        {
            InitializeComponent();

            if (!DesignMode) throw new Exception($"This constructor for {nameof(InterlockLayoutEditor)} is only valid in the Designer!");

            Project = new Project();
            instanceLibrary = Project.InstanceLibrary;

            canvasGraphics = drawPanel1.CanvasGraphics;
        }

        /// <summary>
        /// Runtime constructor. It claims the static Instance only when it is empty, and OnLoad
        /// closes any window that did not claim it. The subscriptions made here are removed in
        /// OnDispose.
        /// </summary>
        public InterlockLayoutEditor(Project project)
        {
            if (Instance == null)
            {
                Instance = this;
            }

            Project = project;
            instanceLibrary = project.InstanceLibrary;

            // Any change reported by the instance library rebuilds the whole layout.
            instanceUpdatedEvent = instances => { CreateLayout(); };
            instanceLibrary.InstancesUpdated += instanceUpdatedEvent;

            FileManager.OnProjectDisposeEnd += OnProjectDisposeEnd;

            Disposed += OnDispose;


            InitializeComponent();
            canvasGraphics = drawPanel1.CanvasGraphics;
            SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        /// <summary>
        /// A second window created alongside the shared one closes itself on load. The shared
        /// window reads the current session state before it subscribes to changes, so the timer
        /// starts correctly when a session is already connected.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (Instance != this)
            {
                Close();
                return;
            }
            if (loaded) return;
            loaded = true;
            this.SafeBeginInvoke(() => { Text = "Conveyor Layout"; });
            
            OnConnectionChanged(Device.Session.Instance);
            Device.Session.ConnectionChanged += OnConnectionChanged;
            CreateLayout();
            PerformLayout();
        }

        /// <summary>
        /// The window closes when the project is disposed, whatever result is reported.
        /// </summary>
        private void OnProjectDisposeEnd(bool result)
        {
            Close();
        }
        private void OnDispose(object sender, EventArgs e)
        {
            FileManager.OnProjectDisposeEnd -= OnProjectDisposeEnd;
            instanceLibrary.InstancesUpdated -= instanceUpdatedEvent;
            Device.Session.ConnectionChanged -= OnConnectionChanged;
        }


        /// <summary>
        /// Disposes and replaces every component, so the dictionary always matches
        /// instanceLibrary.Instances. If two instances share a name, the later one wins its key.
        /// </summary>
        public void CreateLayout()
        {
            
            foreach (InterlockComponent interlockComponent in interlockComponents.Values)
            {
                interlockComponent.Dispose();
            }
            interlockComponents.Clear();

            foreach (LadderInstance instance in instanceLibrary.Instances)
            {
                InterlockComponent ladderControl = new InterlockComponent(this, instance);
                interlockComponents[instance.Name] = ladderControl;
            }

            // For each component, the first other component found at the same location is moved to
            // a free spot in row 0. Example: two components both at (40,20) leave one at (40,20)
            // and move the other to the first unused (x,0).
            foreach (InterlockComponent c in interlockComponents.Values)
            {
                foreach (InterlockComponent x in interlockComponents.Values)
                {
                    if (c != x && c.Location == x.Location)
                    {
                        x.Location = FindUnusedGridCoordinate();
                        break;
                    }
                }
            }

            Redraw = true;
            
        }

        /// <summary>
        /// Scans x = 0, 1, 2, … along row 0 and returns the first Point(x,0) that no component
        /// occupies. The step is one pixel, not one grid cell. Example: with components at (0,0)
        /// and (1,0), it returns (2,0). The loop ends because there are only finitely many
        /// components.
        /// </summary>
        private Point FindUnusedGridCoordinate()
        {
            Point retVal = new Point(-1, 0);
            int x = 0;

            while (retVal.X < 0)
            {
                bool free = true;

                foreach (InterlockComponent i in interlockComponents.Values)
                {
                    if (i.Location == new Point(x, 0))
                    {
                        free = false;
                        break;
                    }
                }

                if (free == true)
                {
                    retVal.X = x;
                }
                x++;
            }
            return retVal;
        }

        /// <summary>
        /// Releasing the static reference lets Get create a fresh window after this one closes.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (Instance == this) Instance = null;
        }

        /// <summary>
        /// The canvas size depends on ClientSize, so a resize forces a full redraw. The guard skips
        /// this while the window is still being built and the library is not yet assigned.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (instanceLibrary == null) return;
            Redraw = true;
            base.OnResize(e);
        }
       
        /// <summary>
        /// Returns false without base processing when nothing is selected, so every key command
        /// needs a selected component. Delete and the channel keys are also ignored while
        /// monitoring.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (SelectedComponent == null)
            {
                return false;
            }

            if (keyData == Keys.Escape)
            {
                LayoutEditMode = LayoutMode.Default;
            }

            if (!Monitor.Monitoring)
            {
                // Removes the selected instance from the library. CreateLayout then rebuilds the
                // components, which is why the selection is cleared afterwards.
                if (keyData == Keys.Delete)
                {
                    if (SelectedComponent != null)
                    {
                        DeleteInterlockComponent(SelectedComponent.LadderInstance);
                    }

                    SelectedComponent = null;
                    Redraw = true;
                }

                else if ((keyData == Keys.U || keyData == Keys.D || keyData == Keys.L || keyData == Keys.R) || (keyData >= Keys.D1 && keyData <= Keys.D4))
                {
                    // Maps U, D, L and R to channels 0–3 and the digit keys 1–4 to channels 4–7,
                    // the same numbering used for the UP/DN/LF/RT/A1–A4 labels in Draw. The first
                    // key starts an interlock, and a key pressed with another component selected
                    // finishes it.
                    byte channel1 = 0;
                    switch (keyData)
                    {
                        case Keys.U:
                            channel1 = 0;
                            break;

                        case Keys.D:
                            channel1 = 1;
                            break;

                        case Keys.L:
                            channel1 = 2;
                            break;

                        case Keys.R:
                            channel1 = 3;
                            break;

                        case Keys.D1:
                            channel1 = 4;
                            break;

                        case Keys.D2:
                            channel1 = 5;
                            break;

                        case Keys.D3:
                            channel1 = 6;
                            break;

                        case Keys.D4:
                            channel1 = 7;
                            break;
                    }
                    if (_interlockSelection == null)
                    {
                        InterlockStart(channel1);
                    }

                    else
                    {
                        InterlockEnd(channel1);
                    }
                }

                else if (keyData == Keys.Escape && _interlockSelection != null)
                {
                    // Called with no channel, InterlockEnd receives the 255 sentinel and cancels
                    // the pending interlock.
                    InterlockEnd();
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Before a new interlock starts, the first existing interlock that already uses this
        /// channel on the selected instance is removed, whichever end it is on. Starting on an
        /// occupied channel therefore replaces that link.
        /// </summary>
        private void InterlockStart(byte channel1)
        {
            if (SelectedComponent == null) return;

            Interlock interlockToDelete = instanceLibrary.Interlocks.FirstOrDefault(xlk => (xlk.Instance1 == SelectedComponent.LadderInstance && xlk.Channel1 == channel1) || (xlk.Instance2 == SelectedComponent.LadderInstance && xlk.Channel2 == channel1));
            if (interlockToDelete != null)
            {
                instanceLibrary.RemoveInterlock(interlockToDelete);
            }
            
            interlockChannel1 = channel1;

            _interlockSelection = SelectedComponent;
            SelectedComponent.Redraw = true;
            lastSelectedComponent = SelectedComponent;
            Redraw = true;
        }

        /// <summary>
        /// A channel of 255, a missing selection or ending on the start component only cancels.
        /// Otherwise the interlock runs from the start component and its channel to the selected
        /// component and channel2, and both selections are cleared.
        /// </summary>
        private void InterlockEnd(byte channel2 = 255)
        {
            if (channel2 == 255 || _selectedComponent == null || _interlockSelection == null || SelectedComponent == _interlockSelection )
            {
                _interlockSelection = null;
                Redraw = true;
                return;
            }

            instanceLibrary.AddInterlock(new Interlock(_interlockSelection.LadderInstance, _selectedComponent.LadderInstance, interlockChannel1, channel2));
            SelectedComponent = null;
            _interlockSelection = null;
            Redraw = true;
            SaveRequired = true;
        }

        /// <summary>
        /// Intentionally empty. All painting happens in OnPaintBackground through Draw.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Draw();
        }

        /// <summary>
        /// Full redraws resize the canvas and repaint the grid before the lines and components are
        /// drawn. The interlock lines come before the components, so the components cover the line
        /// ends.
        /// </summary>
        public void Draw()
        {
            if (Redraw)
            {
                // The canvas spans the furthest component location plus the client size. Example:
                // components at (300,50) and (120,400) with a 456×349 client give a 756×749
                // bitmap.
                Size maxSize = Size.Empty;
                foreach (InterlockComponent c in interlockComponents.Values)
                {
                    if (c.Location.X > maxSize.Width)
                    {
                        maxSize.Width = c.Location.X;
                    }

                    if (c.Location.Y > maxSize.Height)
                    {
                        maxSize.Height = c.Location.Y;
                    }

                }
                maxSize += ClientSize;
                if (maxSize != drawPanel1.Canvas.Size)
                {
                    // The bitmap is replaced, so the cached Graphics is fetched again from the new
                    // canvas.
                    drawPanel1.Canvas = new Bitmap(maxSize.Width, maxSize.Height);
                    canvasGraphics = drawPanel1.CanvasGraphics;
                }
                canvasGraphics.FillRectangle(GridSpaceBrush, new Rectangle(0, 0, drawPanel1.Canvas.Width, drawPanel1.Canvas.Height));
                // A resolution of 0 or less turns off both the grid lines and the snapping used by
                // dragging and dropping.
                if (GridResolution > 0)
                {
                    for (int x = 0; x <= drawPanel1.Canvas.Width; x += GridResolution)
                    {
                        canvasGraphics.DrawLine(GridLinePen, new Point(x, 0), new Point(x, drawPanel1.Canvas.Height));
                    }
                    for (int y = 0; y <= drawPanel1.Canvas.Height; y += GridResolution)
                    {
                        canvasGraphics.DrawLine(GridLinePen, new Point(0, y), new Point(drawPanel1.Canvas.Width, y));
                    }
                }
            }

            // Find dragging control.
            var drawDrag = false;
            // The drag preview is drawn only after MouseMove has marked the selected component for
            // redraw.
            if (LayoutEditMode == LayoutMode.Drag && SelectedComponent != null)
            {
                if (SelectedComponent.Redraw) drawDrag = true;
            }

            DrawInterlocks(canvasGraphics);
            foreach (InterlockComponent interlockComponent in interlockComponents.Values)
            {
                interlockComponent.InterlockLayoutDrawControl(canvasGraphics);
            }

            // Draw dragging control last to prevent the grid being draw
            // over.
            if (drawDrag && SelectedComponent != null)
            {

                // lastMousePosition is in screen coordinates, so it is converted to canvas
                // coordinates before the grab offset is subtracted. Snapping uses the remainder:
                // with a resolution of 10, x = 127 becomes 120, and x = -7 becomes 0 because C#
                // keeps the sign of the remainder.
                Point mouseLoc = drawPanel1.PointToClient(lastMousePosition) - new Size(mouseDragOffset);
                if (GridResolution > 0)
                {
                    mouseLoc.X -= mouseLoc.X % GridResolution;
                    mouseLoc.Y -= mouseLoc.Y % GridResolution;
                }
                // No preview is drawn while the snapped position still equals the component's
                // current location.
                if (SelectedComponent.Location != mouseLoc)
                {
                    SelectedComponent.InterlockLayoutDrawControl(canvasGraphics, mouseLoc, 0.5f);
                }
            }

            if (_interlockSelection != null)
            {
                // Shows the pending start channel over the start component. The text is drawn
                // twice, larger in black and then smaller in the selection brush, to give the
                // label an outline.
                StringFormat alignCenter = new StringFormat();
                alignCenter.Alignment = StringAlignment.Center;

                string directionText = "";
                switch (interlockChannel1)
                {
                    case 0:
                        directionText = "UP";
                        break;
                    case 1:
                        directionText = "DN";
                        break;
                    case 2:
                        directionText = "LF";
                        break;
                    case 3:
                        directionText = "RT";
                        break;
                    case 4:
                        directionText = "A1";
                        break;
                    case 5:
                        directionText = "A2";
                        break;
                    case 6:
                        directionText = "A3";
                        break;
                    case 7:
                        directionText = "A4";
                        break;
                }

                canvasGraphics.DrawString(directionText,
                    new Font(SystemFonts.DialogFont.FontFamily, 38 * Scale, FontStyle.Bold),
                    Brushes.Black,
                    _interlockSelection.Bound,
                alignCenter);
                canvasGraphics.DrawString(directionText,
                    new Font(SystemFonts.DialogFont.FontFamily, 35 * Scale, FontStyle.Bold),
                    SelectionBrush,
                    _interlockSelection.Bound,
                    alignCenter);
            }

            Redraw = false;


        }

        /// <summary>
        /// Does nothing unless a full redraw is pending. Interlocks whose end names have no
        /// component are skipped. Each line runs between two label spots placed just outside the
        /// facing edges of the two component bounds.
        /// </summary>
        public void DrawInterlocks(Graphics g)
        {
            if (!Redraw)
            {
                return;
            }
            foreach (Interlock interlock in instanceLibrary.Interlocks)
            {
                if (interlockComponents.TryGetValue(interlock.Name1, out InterlockComponent component1) && interlockComponents.TryGetValue(interlock.Name2, out InterlockComponent component2))
                {
                    // Labels are offset one font height sideways and half a font height vertically
                    // from the edge point.
                    SizeF textOffset = new SizeF(FontHeight, FontHeight / 2);

                    SizeF halfSize = new SizeF(component1.Bound.Size.Width / 2, component1.Bound.Size.Height / 2);

                    Vector2 direction = new Vector2(component2.Center.X - component1.Center.X, component2.Center.Y - component1.Center.Y);
                    Vector2 offset;
                    // Comparing |Slope| with the bound's height/width ratio chooses between the
                    // top/bottom edge and the side edge of the bound. Example: a 140×110 bound has
                    // a ratio of about 0.79, so a direction with slope 2 takes the first branch
                    // with a vertical offset of 55 + FontHeight/2.
                    if (Math.Abs(direction.Slope) > Math.Abs((float)component1.Bound.Height / component1.Bound.Width))
                    {
                        offset = new Vector2((halfSize.Height + textOffset.Height) / direction.Slope, halfSize.Height + textOffset.Height);
                    }
                    else
                    {
                        offset = new Vector2(halfSize.Width + textOffset.Width, (halfSize.Height + textOffset.Height) * direction.Slope);
                    }

                    // The offset's Distance is applied along the direction's Norm, which keeps the
                    // label point on the line between the two centers. Negating it gives the
                    // matching point beside component2.
                    offset = offset.Distance * direction.Norm;

                    PointF textLocation1 = new PointF(component1.Center.X + offset.X, component1.Center.Y + offset.Y);
                    offset *= -1;

                    PointF textLocation2 = new PointF(component2.Center.X + offset.X, component2.Center.Y + offset.Y);

                    string text1 = ((FileIndex)interlock.Channel1).ToString();
                    string text2 = ((FileIndex)interlock.Channel2).ToString();

                    // The pen is shared, so both caps are set for every interlock, and an arrow
                    // from one line does not carry over to the next. Channel1 == 0 or Channel2 ==
                    // 1 puts the arrow at component1's end.
                    if (interlock.Channel1 == 0 || interlock.Channel2 == 1)
                    {
                        interlockLinePen.CustomStartCap = interlockArrow;
                    }
                    else
                    {
                        interlockLinePen.StartCap = LineCap.NoAnchor;
                    }

                    if (interlock.Channel2 == 0 || interlock.Channel1 == 1)
                    {
                        interlockLinePen.CustomEndCap = interlockArrow;
                    }
                    else
                    {
                        interlockLinePen.EndCap = LineCap.NoAnchor;
                    }

                    Vector2 arrowAdjust = new Vector2(textLocation2.X - textLocation1.X, textLocation2.Y - textLocation1.Y).Norm * 11;

                    PointF offsetLocation1 = new PointF(textLocation1.X + arrowAdjust.X, textLocation1.Y + arrowAdjust.Y);
                    PointF offsetLocation2 = new PointF(textLocation2.X - arrowAdjust.X, textLocation2.Y - arrowAdjust.Y);

                    textLocation1 = new PointF(textLocation1.X - textOffset.Width, textLocation1.Y - textOffset.Height);
                    textLocation2 = new PointF(textLocation2.X - textOffset.Width, textLocation2.Y - textOffset.Height);

                    // Paints the grid-space color behind each label so that grid lines do not show
                    // through the text.
                    g.FillRectangle(GridSpaceBrush, new RectangleF(textLocation1, new SizeF(FontHeight * 2, FontHeight)));
                    g.FillRectangle(GridSpaceBrush, new RectangleF(textLocation2, new SizeF(FontHeight * 2, FontHeight)));

                    g.DrawLine(interlockLinePen, offsetLocation1, offsetLocation2);

                    // Each label is drawn in the outline brush shifted by one pixel, then in the
                    // index brush, so the text gets a dark edge.
                    g.DrawString(text1, new Font(originalFont.FontFamily, originalFont.Size * Scale + 4), interlockIndexOutlineBrush, textLocation1 - new Size(-1, 3));
                    g.DrawString(text1, new Font(originalFont.FontFamily, originalFont.Size * Scale + 4), interlockIndexBrush, textLocation1 - new Size(0, 4));

                    g.DrawString(text2, new Font(originalFont.FontFamily, originalFont.Size * Scale + 4), interlockIndexOutlineBrush, textLocation2 - new Size(-1, 3));
                    g.DrawString(text2, new Font(originalFont.FontFamily, originalFont.Size * Scale + 4), interlockIndexBrush, textLocation2 - new Size(0, 4));
                }
            }
        }
        /// <summary>
        /// Places the new instance at mouseDownPosition, so callers must set that point first.
        /// DragDrop snaps the drop point, and the context menu uses the raw right-click point.
        /// </summary>
        private InterlockComponent CreateInterlockComponent(LadderProgram ladderProgram, string name)
        {
            var instance = new LadderInstance(name, ladderProgram, instanceLibrary);
            var component = new InterlockComponent(this, instance);
            component.Location = mouseDownPosition;
            SelectedComponent = component;
            CreateLayout();
            SaveRequired = true;
            Redraw = true;
            return component;
        }
        /// <summary>
        /// Derives the copy's name from the trailing digits: "Pump" becomes "Pump Copy", "Pump
        /// Copy" becomes "Pump Copy1", and "Pump Copy1" becomes "Pump Copy2". "Pump 3" becomes
        /// "Pump 3 Copy" because the trimmed part does not end with " Copy". It returns null when
        /// the ladder program is not found in the library.
        /// </summary>
        private InterlockComponent DuplicateInterlockComponent(InterlockComponent interlockComponent, Point location)
        {
            var program = Project.LadderLibrary[interlockComponent.LadderInstance.LadderName];
            if (program == null) return null;

            // test name increment.
            var name = interlockComponent.LadderInstance.Name;
            var newName = name.TrimEnd("0123456789".ToArray());
            var nameSuffix = name.Remove(0, newName.Length);

            if (newName.EndsWith(" Copy"))
            {
                if (Int32.TryParse(nameSuffix, out var num)) name = $"{newName}{num + 1}";
                else name = $"{newName}{1}";
            }
            else
            {
                name = $"{name} Copy";
            }

            var instance = new LadderInstance(name, program, instanceLibrary);
            var component = new InterlockComponent(this, instance);
            component.Location = location;
            CreateLayout();
            SaveRequired = true;
            return component;
        }

        private void DeleteInterlockComponent(LadderInstance instance)
        {
            instanceLibrary.RemoveInstance(instance);
            CreateLayout();
            Redraw = true;
            SaveRequired = true;
        }

        /// <summary>
        /// Case-insensitive linear search by instance name, unlike the case-sensitive dictionary
        /// keys. It returns null for a null or empty name or when nothing matches.
        /// </summary>
        public InterlockComponent GetInterlockComponent(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;

            foreach (InterlockComponent component in interlockComponents.Values)
            {
                if (string.Compare(name, component.LadderInstance.Name, true) == 0)
                {
                    return component;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs every 50 ms while a session is connected. A component's activity LED stays on while
        /// its ActivityTimeout is above zero during monitoring, and each tick uses up one unit. The
        /// window is invalidated only when an LED actually changes state.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            blinkCounter++;
            var redraw = false;
            foreach (KeyValuePair<string, InterlockComponent> pair in interlockComponents)
            {
                if (pair.Value.ActivityTimeout > 0 && Monitor.Monitoring)
                {
                    if (pair.Value.ActivityLED.State == false)
                    {
                        pair.Value.ActivityLED.State = true;
                        redraw = true;
                    }
                    pair.Value.ActivityTimeout--;
                }
                else if (pair.Value.ActivityLED.State == true)
                {
                    pair.Value.ActivityLED.State = false;
                    redraw = true;
                }
            }
            if (redraw) Invalidate();
            if (blinkCounter == 1024)
            {
                blinkCounter = 0;
            }
        }

        /// <summary>
        /// A connected session starts the timer and a null session stops it. In both cases every
        /// component's status LED is reset to off.
        /// </summary>
        private void OnConnectionChanged(Session session)
        {
            if (session != null)
            {
                blinkCounter = 0;
                timer.Enabled = true;
            }
            else
            {
                timer.Enabled = false;
            }
            foreach (InterlockComponent component in interlockComponents.Values)
            {
                component.StatusLED.State = false;
            }
        }

        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            IDE.ShowHelp("14_ConveyorLayoutWindow.htm");
        }

        /// <summary>
        /// While dragging, each move only requests a repaint, and Draw computes the preview
        /// position from lastMousePosition. While panning, the scroll moves by the screen-space
        /// mouse delta.
        /// </summary>
        private void drawPanel1_MouseMove(object sender, MouseEventArgs e)
        {
            if (LayoutEditMode == LayoutMode.Drag && SelectedComponent != null && !Monitor.Monitoring)
            {
                SelectedComponent.Redraw = true;
                Redraw = true;
            }


            else if (LayoutEditMode == LayoutMode.Pan)
            {
                var dif = (Size)lastMousePosition - (Size)MousePosition;
                // The AutoScrollPosition getter returns negative offsets while the setter takes
                // positive ones, so subtracting the current value adds the existing scroll to the
                // delta.
                panelScroller.AutoScrollPosition = (Point)dif - (Size) panelScroller.AutoScrollPosition;
            }
            lastMousePosition = MousePosition;
        }

        /// <summary>
        /// Hit-tests every component without stopping at the first match, so with overlapping
        /// bounds the last match wins. Ctrl-click adds components to multiSelection only when an
        /// anchor is already selected, and the anchor itself is never added to that list.
        /// </summary>
        private void drawPanel1_MouseDown(object sender, MouseEventArgs e)
        {
            Activate();
            mouseDownPosition = e.Location;
            lastMousePosition = MousePosition;
            InterlockComponent found = null;
            foreach (InterlockComponent component in interlockComponents.Values)
            {
                if (component.Bound.Contains(mouseDownPosition))
                {
                    found = component;
                    if (IDE.keyMessageFilter.IsKeyPressed(Keys.ControlKey))
                    {
                        if (SelectedComponent != null)
                        {
                            if (!multiSelection.Contains(component) && component != SelectedComponent)
                            {
                                multiSelection.Add(component);
                            }
                        }
                        else
                        {
                            SelectedComponent = component;
                        }

                    }
                    else
                    {
                        if (SelectedComponent != component)
                        {
                            SelectedComponent = component;
                            multiSelection.Clear();

                        }
                    }
                }
            }

            if (found == null)
            {
                SelectedComponent = null;
                multiSelection.Clear();
            }

            // A right-click resets the mode, opens either the component's menu or the
            // create-instance menu, and cancels any pending interlock.
            if (e.Button == MouseButtons.Right)
            {
                LayoutEditMode = LayoutMode.Default;
                multiSelection.Clear();

                if (found != null)
                {
                    found.ContextMenu.Show(MousePosition);
                }

                else
                {
                    contextMenuCreateInstance.Show(MousePosition);
                }

                InterlockEnd();
            }
            else if (e.Button == MouseButtons.Left)
            {
                if (SelectedComponent != null)
                {
                    if (!Monitor.Monitoring)
                    {
                        Cursor = Cursors.Hand;
                        LayoutEditMode = LayoutMode.Drag;
                        // Example: a component at (100,60) pressed at (130,75) gets the offset
                        // (30,15).
                        mouseDragOffset = mouseDownPosition - new Size(SelectedComponent.Location);
                    }
                }
                else
                {
                    LayoutEditMode = LayoutMode.Pan;
                    Cursor = Cursors.NoMove2D;
                }
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Ends a pan or commits a drag. Holding Ctrl at release duplicates the component at the
        /// drop point instead of moving it. The final position is snapped the same way as the
        /// preview in Draw.
        /// </summary>
        private void drawPanel1_MouseUp(object sender, MouseEventArgs e)
        {
            if (Device.Monitor.Monitoring)
            {
                LayoutEditMode = LayoutMode.Default;
                return;
            }
            if (LayoutEditMode == LayoutMode.Pan)
            {
                LayoutEditMode = LayoutMode.Default;
            }
            else if (LayoutEditMode == LayoutMode.Drag && SelectedComponent != null)
            {
                // Continuing the example from MouseDown: a release at (257,143) minus the offset
                // (30,15) gives (227,128), which snaps to (220,120) at a resolution of 10.
                Point mouseLoc = e.Location - new Size(mouseDragOffset);
                if (GridResolution > 0)
                {
                    mouseLoc.X -= mouseLoc.X % GridResolution;
                    mouseLoc.Y -= mouseLoc.Y % GridResolution;
                }
                if (SelectedComponent.Location != mouseLoc)
                {
                    if (IDE.keyMessageFilter.IsKeyPressed(Keys.ControlKey))
                    {
                        SelectedComponent = DuplicateInterlockComponent(SelectedComponent, mouseLoc);
                    }
                    else
                    {
                        SelectedComponent.Location = mouseLoc;

                        // if more than one component is selected.
                        if (multiSelection.Count > 0)
                        {
                            // With a multi-selection, the anchor's pre-drag location is recorded.
                            // Each other component keeps its offset from the recorded location and
                            // is placed relative to the anchor's new location.
                            var anchorSelectionLoc = mouseDownPosition - new Size(mouseDragOffset);

                            SelectedComponent.Location = mouseLoc;

                            foreach (var component in multiSelection)
                            {
                                // Example: anchor recorded at (100,60) and now at (220,120),
                                // another component at (200,60) has offset (100,0) and moves to
                                // (320,120). These components keep their offsets and are not
                                // snapped on their own.
                                var offset = new Size(component.Location.X - anchorSelectionLoc.X,
                                    component.Location.Y - anchorSelectionLoc.Y);
                                component.Location = SelectedComponent.Location + offset;
                            }
                        }


                        SaveRequired = true;
                    }

                    if (SelectedComponent != null)
                    {
                        SelectedComponent.Redraw = true;
                    }
                    foreach (var interlockComponent in multiSelection)
                    {
                        interlockComponent.Redraw = true;
                    }
                    multiSelection.Clear();

                    Redraw = true;
                }
                LayoutEditMode = LayoutMode.Default;
            }
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Opens a ladder editor for every component whose bound contains the point.
        /// </summary>
        private void drawPanel1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-click hit testing uses the event location directly, like mouse down.
            mouseDownPosition = e.Location;
            foreach (InterlockComponent component in interlockComponents.Values)
            {
                if (component.Bound.Contains(mouseDownPosition))
                {
                    _ = LadderView.GetLadderEditor(component.LadderInstance, true);
                }
            }
        }

        /// <summary>
        /// Accepts only explorer nodes that name a ladder in the project library. The snapped drop
        /// point is stored in mouseDownPosition before the naming dialog, because
        /// CreateInterlockComponent places the new component there.
        /// </summary>
        private void drawPanel1_DragDrop(object sender, DragEventArgs e)
        {
            if (Monitor.Monitoring)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            else
            {
                LayoutEditMode = LayoutMode.Default;
            }

            if (!(e.Data?.GetData(typeof(ExplorerNode)) is ExplorerNode node))
            {
                return;
            }

            LadderProgram program = Project.LadderLibrary[node.Text];
            if (program == null)
            {
                return;
            }

            mouseDownPosition = drawPanel1.PointToClient(MousePosition);
            if (GridResolution > 0)
            {
                mouseDownPosition.X -= mouseDownPosition.X % GridResolution;
                mouseDownPosition.Y -= mouseDownPosition.Y % GridResolution;
            }

            ShowInstanceDialog(program);
        }

        /// <summary>
        /// Accepts explorer-node drags as a copy when monitoring is off. It switches to Drag mode
        /// and clears the selection for the duration of the drag.
        /// </summary>
        private void drawPanel1_DragEnter(object sender, DragEventArgs e)
        {
            if (Monitor.Monitoring)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            if (!(e.Data?.GetData(typeof(ExplorerNode)) is ExplorerNode))
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            e.Effect = DragDropEffects.Copy;
            LayoutEditMode = LayoutMode.Drag;
            SelectedComponent = null;
            Invalidate();
        }

        private void drawPanel1_DragOver(object sender, DragEventArgs e)
        {
            if (Monitor.Monitoring)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            if (!(e.Data?.GetData(typeof(ExplorerNode)) is ExplorerNode))
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            Invalidate();
        }


        /// <summary>
        /// Rebuilds the menu on every opening, so it lists the library's current ladders under the
        /// bold label. Each item's handler captures its own ladder from the loop.
        /// </summary>
        private void contextMenuCreateInstance_Opening(object sender, CancelEventArgs e)
        {
            if (sender is ContextMenuStrip menu)
            {
                menu.Items.Clear();
                menu.Items.Add(createText);

                foreach (LadderProgram ladder in Project.LadderLibrary.Ladders)
                {
                    menu.Items.Add(
                        ladder.Name,
                        null,
                        (g, i) => { ShowInstanceDialog(ladder); });
                }
            }
        }

        /// <summary>
        /// Kept as a field so the same bold label is added again after the menu items are cleared
        /// on each opening.
        /// </summary>
        private ToolStripLabel createText = new ToolStripLabel("Create Instance")
        {
            Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold | FontStyle.Underline)
        };

        /// <summary>
        /// Offers a free name derived from the ladder's name and creates the instance at the
        /// current mouseDownPosition.
        /// </summary>
        public void ShowInstanceDialog(LadderProgram ladder)
        {
            string name = TextDialog.Show(
                "",
                "Enter Section Name:",
                instanceLibrary.GetFreeName(ladder.Name)
            );
            
            _ = CreateInterlockComponent(ladder, name);
        }

        private IContainer components;
        private Timer timer;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButton1;
        private DrawPanel drawPanel1;
        private Panel panelScroller;
        private ContextMenuStrip contextMenuCreateInstance;

        /// <summary>
        /// The container holds the timer and the context menu, so disposing it stops the timer and
        /// releases the menu.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// drawPanel1 sits inside panelScroller, which scrolls automatically, so a canvas larger
        /// than the view can be scrolled and panned. The timer is created with a 50 ms interval and
        /// stays disabled until OnConnectionChanged enables it.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InterlockLayoutEditor));
            timer = new Timer(components);
            toolStrip1 = new ToolStrip();
            toolStripButton1 = new ToolStripButton();
            drawPanel1 = new DrawPanel();
            contextMenuCreateInstance = new ContextMenuStrip(components);
            panelScroller = new Panel();
            toolStrip1.SuspendLayout();
            panelScroller.SuspendLayout();
            SuspendLayout();
            // 
            // timer
            // 
            timer.Interval = 50;
            timer.Tick += OnTimerTick;
            // 
            // toolStrip1
            // 
            toolStrip1.Items.AddRange(new ToolStripItem[] { toolStripButton1 });
            toolStrip1.Location = new Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.RightToLeft = RightToLeft.Yes;
            toolStrip1.Size = new Size(456, 25);
            toolStrip1.TabIndex = 1;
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
            toolStripButton1.Click += toolStripButton1_Click;
            // 
            // drawPanel1
            // 
            drawPanel1.AllowDrop = true;
            drawPanel1.Canvas = (Bitmap)resources.GetObject("drawPanel1.Canvas");
            drawPanel1.Location = new Point(0, 0);
            drawPanel1.Name = "drawPanel1";
            drawPanel1.Size = new Size(456, 349);
            drawPanel1.TabIndex = 2;
            drawPanel1.DragDrop += drawPanel1_DragDrop;
            drawPanel1.DragEnter += drawPanel1_DragEnter;
            drawPanel1.DragOver += drawPanel1_DragOver;
            drawPanel1.MouseDoubleClick += drawPanel1_MouseDoubleClick;
            drawPanel1.MouseDown += drawPanel1_MouseDown;
            drawPanel1.MouseMove += drawPanel1_MouseMove;
            drawPanel1.MouseUp += drawPanel1_MouseUp;
            // 
            // contextMenuCreateInstance
            // 
            contextMenuCreateInstance.Name = "contextMenuCreateInstance";
            contextMenuCreateInstance.Size = new Size(181, 26);
            contextMenuCreateInstance.Text = "Create Instance";
            contextMenuCreateInstance.Opening += contextMenuCreateInstance_Opening;
            // 
            // panelScroller
            // 
            panelScroller.AutoScroll = true;
            panelScroller.Controls.Add(drawPanel1);
            panelScroller.Dock = DockStyle.Fill;
            panelScroller.Location = new Point(0, 25);
            panelScroller.Name = "panelScroller";
            panelScroller.Size = new Size(456, 349);
            panelScroller.TabIndex = 0;
            // 
            // InterlockLayoutEditor
            // 
            AutoScaleMode = AutoScaleMode.None;
            AutoScroll = false;
            BackColor = SystemColors.Control;
            ClientSize = new Size(456, 374);
            Controls.Add(panelScroller);
            Controls.Add(toolStrip1);
            Font = new Font("Segoe UI", 9f);
            Name = "InterlockLayoutEditor";
            TabText = "InterlockLayoutEditor";
            Text = "InterlockLayoutEditor";
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            panelScroller.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

    }
}
