/*
 * Conveyor layout editor window: shows one movable box for each section (a ladder instance) and
 * each remote device in the project's instance library, and lets the user link their channels.
 * CreateLayout rebuilds all box controls from the library whenever instances change. Mouse
 * handlers select, drag, duplicate and pan. Keys U, D, L, R and 0-9 start a link on the selected
 * box and end it on a second one, which adds an Interlock or RemoteInterlock to the library.
 * Setting Redraw marks every box dirty and invalidates the window, and a timer drives activity
 * LEDs while a session is connected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelsaVio.Device;
using MelsaVio.Ladder;
using MelsaVio.Views;

namespace MelsaVio
{
    public partial class ConveyorLayoutEditor : EditorWindow
    {
        #region Fields & Properties

        /// <summary>
        /// The library that holds sections, remote devices and links. The editor changes it
        /// directly and reads it back through CreateLayout.
        /// </summary>
        public InstanceLibrary instanceLibrary;
        /// <summary>
        /// The handler is kept in a field so that OnDispose can unsubscribe the same delegate it
        /// subscribed.
        /// </summary>
        private Action<IEnumerable<LadderInstance>> instanceUpdatedEvent;

        /// <summary>
        /// Section controls keyed by instance name. DrawInterlocks finds link ends through this
        /// key, so names must match what Interlock stores.
        /// </summary>
        public Dictionary<string, InstanceControl> instanceControls = new Dictionary<string, InstanceControl>();
        /// <summary>
        /// Remote device controls keyed by the device object itself, as RemoteInterlock refers to
        /// it.
        /// </summary>
        public Dictionary<RemoteDevice, RemoteDeviceControl> remoteDeviceControls = new Dictionary<RemoteDevice, RemoteDeviceControl>();

        /// <summary>
        /// Graphics for the canvas bitmap. Draw fetches it again whenever the bitmap is replaced.
        /// </summary>
        private Graphics canvasGraphics;
        private bool redraw;

        /// <summary>
        /// The one live editor. Only the first editor built with a project sets it, OnClosing
        /// clears it, and OnLoad closes any other editor.
        /// </summary>
        public static ConveyorLayoutEditor Instance { get; private set; }

        /// <summary>
        /// Returns the existing editor if there is one, so the project argument is used only when a
        /// new editor has to be made.
        /// </summary>
        public static ConveyorLayoutEditor Get(Project project)
        {
            if (Instance == null)
                Instance = new ConveyorLayoutEditor(project);
            return Instance;
        }

        public Project Project { get; private set; }

        /// <summary>
        /// Section controls come first and remote devices after them; hit tests that do not stop at
        /// the first match end with the last box in this order.
        /// </summary>
        private IEnumerable<ConveyorLayoutControl> AllControls => instanceControls.Select(x => x.Value).Concat<ConveyorLayoutControl>(remoteDeviceControls.Values);

        #region Graphics Vars

        /// <summary>
        /// Panel coordinates of the last press, double-click or snapped drop. New sections and
        /// devices are placed here.
        /// </summary>
        private Point mouseDownPosition = Point.Empty;
        /// <summary>
        /// Screen coordinates of the last pointer position, used for panning and for the drag
        /// preview in Draw.
        /// </summary>
        private Point lastMousePosition = Point.Empty;
        /// <summary>
        /// Distance from the dragged control's top-left to where it was grabbed, so the control
        /// does not jump to put its corner under the pointer.
        /// </summary>
        private Point mouseDragOffset = Point.Empty;

        public enum LayoutMode
        {
            Default,
            Drag,
            Pan,
            Duplicate,
        }
        private LayoutMode editMode = LayoutMode.Default;
        private LayoutMode prevEditMode = LayoutMode.Default;

        /// <summary>
        /// Set whenever the selection moves to another control, or a link is started.
        /// </summary>
        public ConveyorLayoutControl lastSelectedControl;
        /// <summary>
        /// Extra controls picked with Ctrl+click. They move with SelectedControl during a drag and
        /// are emptied after most clicks.
        /// </summary>
        public List<ConveyorLayoutControl> multiSelection = new List<ConveyorLayoutControl>();

        /// <summary>
        /// Channel picked on the start control of a link that is still being made.
        /// </summary>
        InterlockChannel interlockChannel1;

        /// <summary>
        /// Last section under the pointer, so the tooltip is shown again only when the pointer
        /// moves to another section.
        /// </summary>
        private InstanceControl lastHoveredInstance;
        #endregion

        #region Zoom Props
        private const float MAX_SCALE = 2.0f;
        private const float MIN_SCALE = 0.25f;
        private float scale = 1f;
        #endregion

        public float Scale { get => scale; set { } }

        /// <summary>
        /// Changing the spacing triggers a full repaint of the live editor; setting the same value
        /// does nothing.
        /// </summary>
        public static int GridResolution
        {
            get => gridResolution;
            set
            {
                if (gridResolution != value)
                {
                    gridResolution = value;
                    if (Instance != null)
                        Instance.Redraw = true;
                }
            }
        }

        /// <summary>
        /// Setting true marks every control dirty and invalidates the window, even if the flag was
        /// already true. Setting false only clears the flag.
        /// </summary>
        public bool Redraw
        {
            get => redraw;
            set
            {
                // Skips the no-op case where an already clear flag is cleared again.
                if (redraw == value && !value) return;
                if (value)
                {
                    foreach (ConveyorLayoutControl component in AllControls)
                    {
                        component.Redraw = true;
                    }
                    Invalidate();
                }
                redraw = value;
            }
        }

        /// <summary>
        /// Each set, including setting the same mode again, records the old mode in prevEditMode.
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

        protected override void OnDockStateChanged(EventArgs e)
        {
            base.OnDockStateChanged(e);
        }

        private ConveyorLayoutControl _interlockSelection;
        public ConveyorLayoutControl InterlockSelection
        {
            get => _interlockSelection;
        }

        /// <summary>
        /// Changing the selection marks both the old and the new control for redraw and hands the
        /// new one to the toolbox. The toolbox may edit it only while not monitoring.
        /// </summary>
        private ConveyorLayoutControl _selectedComponent = null;
        public ConveyorLayoutControl SelectedControl
        {
            get { return _selectedComponent; }
            set
            {
                if (_selectedComponent != null)
                {
                    _selectedComponent.Redraw = true;
                    // Clicking the already selected control does not overwrite lastSelectedControl
                    // with itself.
                    if (_selectedComponent != value)
                        lastSelectedControl = _selectedComponent;
                }
                _selectedComponent = value;
                bool enable = !Monitor.Monitoring;
                Toolbox.Instance?.SetSelectedObject(_selectedComponent, enable);
                if (value != null && _selectedComponent != null)
                {
                    _selectedComponent.Redraw = true;
                }
            }
        }

        bool loaded = false;

        /// <summary>
        /// Keeps the base window parameters and adds one extra extended style bit.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                var p = base.CreateParams;
                p.ExStyle |= 0x02000000;
                return p;
            }
        }

        /// <summary>
        /// Only for the forms designer; at run time it throws, and the editor must be built with a
        /// project.
        /// </summary>
        public ConveyorLayoutEditor()
        {
            InitializeComponent();
            if (!DesignMode)
            {
                throw new Exception("This constructor for InterlockLayoutEditor is only valid in the Designer!");
            }
            Project = Project.Create();
            instanceLibrary = Project.InstanceLibrary;
            canvasGraphics = drawPanel1.CanvasGraphics;
        }

        /// <summary>
        /// Events are subscribed before InitializeComponent. The layout itself is first built in
        /// OnLoad, after the controls exist.
        /// </summary>
        public ConveyorLayoutEditor(Project project)
        {
            if (Instance == null)
                Instance = this;

            Project = project;
            instanceLibrary = project.InstanceLibrary;

            // Any change to the library's instances rebuilds the whole layout, whatever instances
            // are passed.
            instanceUpdatedEvent = (IEnumerable<LadderInstance> instances) => CreateLayout();

            instanceLibrary.InstancesUpdated += instanceUpdatedEvent;

            // The editor closes itself when the project is disposed.
            FileManager.OnProjectDisposeEnd += OnProjectDisposeEnd;
            Disposed += OnDispose;

            InitializeComponent();

            canvasGraphics = drawPanel1.CanvasGraphics;

            // The form paints everything itself in WM_PAINT, double buffered, which goes with the
            // empty OnPaint in the draw code.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer, true);
        }

        protected override void OnLoad(EventArgs e)
        {
            // A second editor that did not become Instance closes as soon as it loads.
            if (Instance != this)
            {
                Close();
                return;
            }
            // Load work runs only once, even if OnLoad is raised again.
            if (loaded)
                return;

            loaded = true;
            this.SafeBeginInvoke(() => Text = "Conveyor Layout");
            // Syncs the timer and LEDs with the current session before listening for later
            // changes.
            OnConnectionChanged(Session.Instance);
            Session.ConnectionChanged += OnConnectionChanged;
            CreateLayout();
            PerformLayout();
        }

        private void OnProjectDisposeEnd(bool result)
        {
            Close();
        }

        private void OnDispose(object sender, EventArgs e)
        {
            FileManager.OnProjectDisposeEnd -= OnProjectDisposeEnd;
            instanceLibrary.InstancesUpdated -= instanceUpdatedEvent;
            Session.ConnectionChanged -= this.OnConnectionChanged;
        }
        /// <summary>
        /// Throws away all box controls and makes new ones from the library's instances and remote
        /// devices. Boxes that share a location are spread out, and a full repaint is requested.
        /// </summary>
        public void CreateLayout()
        {
            // The project is updated before the library is read, so the rebuild sees its current
            // instances.
            Project.Update();
            foreach (ConveyorLayoutControl item in AllControls)
            {
                item.Dispose();
            }
            // The old controls are disposed before the dictionaries are cleared, since the
            // dictionaries are their only references here.
            instanceControls.Clear();
            remoteDeviceControls.Clear();

            foreach (LadderInstance instance in instanceLibrary.AllInstances)
            {
                InstanceControl control = new InstanceControl(this, instance);
                instanceControls[instance.Name] = control;
            }

            foreach (RemoteDevice remoteDevice in instanceLibrary.RemoteDevices)
            {
                RemoteDeviceControl control = new RemoteDeviceControl(this, remoteDevice);
                remoteDeviceControls[remoteDevice] = control;
            }

            // Check location conflicts and reposition
            foreach (ConveyorLayoutControl i in AllControls)
            {
                foreach (ConveyorLayoutControl j in AllControls)
                {
                    if (i != j && i.Location == j.Location)
                    {
                        // For each control i, only the first other control found on the same spot
                        // is moved; the inner loop then stops and i moves on.
                        j.Location = FindUnusedGridCoordinate();
                        break;
                    }
                }
            }

            Redraw = true;
        }

        // Search for unused grid space
        private Point FindUnusedGridCoordinate()
        {
            // Scans the points (0,0), (1,0), (2,0)... and returns the first one that no control
            // occupies. With controls at (0,0) and (1,0) it returns (2,0). X starting at -1 keeps
            // the loop running until a free spot is found.
            Point point = new(-1, 0);
            int deviceIndex = 0;
            while (point.X < 0)
            {
                bool conflict = false;
                foreach (var device in AllControls)
                {
                    if (device.Location == new Point(deviceIndex, 0))
                    {
                        conflict = true;
                        break;
                    }
                }
                if (!conflict)
                {
                    point.X = deviceIndex;
                }
                deviceIndex++;
            }
            return point;
        }
        #endregion

        #region Events

        /// <summary>
        /// Frees the singleton slot so the next Get builds a fresh editor.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (Instance == this)
                Instance = null;
        }

        protected override void OnResize(EventArgs e)
        {
            // Resize can happen during InitializeComponent, before the library is set; repainting
            // is skipped then.
            if (instanceLibrary == null) return;
            Redraw = true;
            base.OnResize(e);
        }

        #region Key Events
        /// <summary>
        /// Keyboard editing works only while a control is selected. Escape leaves any drag or pan
        /// mode. When not monitoring, Delete removes the selected box, channel keys build links,
        /// and Escape cancels a pending link.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Returning false without calling the base skips normal key handling while nothing is
            // selected.
            if (SelectedControl == null) return false;
            if (keyData == Keys.Escape)
                this.LayoutEditMode = LayoutMode.Default;
            // No layout change is allowed while monitoring.
            if (!Monitor.Monitoring)
            {
                if (keyData == Keys.Delete)
                {
                    if (SelectedControl is InstanceControl)
                        DeleteInterlockComponent((SelectedControl as InstanceControl).LadderInstance);
                    else if (SelectedControl is RemoteDeviceControl)
                    {
                        RemoteDeviceControl remoteDev = SelectedControl as RemoteDeviceControl;
                        // The device's links are removed together with the device, so no link is
                        // left pointing at a missing device.
                        instanceLibrary.RemoteDevices.Remove(remoteDev.RemoteDevice);
                        instanceLibrary.RemoteInterlocks.RemoveWhere(x => x.RemoteDevice == remoteDev.RemoteDevice);
                        CreateLayout();
                    }
                    SelectedControl = null;

                    Redraw = true;
                }
                else
                // Interlocks
                if
                    (
                        keyData == Keys.U || // UP
                        keyData == Keys.D || // DN
                        keyData == Keys.L || // LF
                        keyData == Keys.R || // RT
                        keyData >= Keys.D0 && keyData <= Keys.D9 ||
                        keyData >= Keys.NumPad0 && keyData <= Keys.NumPad9
                    )
                {
                    // keyData includes modifier keys, so a key pressed with Shift or Ctrl matches
                    // none of these cases.
                    InterlockChannel keyChannel = InterlockChannel.UP;
                    switch (keyData)
                    {
                        case Keys.U:    // UP
                            keyChannel = InterlockChannel.UP; break;
                        case Keys.D:    // DN
                            keyChannel = InterlockChannel.DN; break;
                        case Keys.L:    // LF
                            keyChannel = InterlockChannel.LF; break;
                        case Keys.R:    // RT
                            keyChannel = InterlockChannel.RT; break;

                        case Keys.D0:
                        case Keys.NumPad0:
                            keyChannel = InterlockChannel.A0; break;
                        case Keys.D1:
                        case Keys.NumPad1:
                            keyChannel = InterlockChannel.A1; break;
                        case Keys.D2:
                        case Keys.NumPad2:
                            keyChannel = InterlockChannel.A2; break;
                        case Keys.D3:
                        case Keys.NumPad3:
                            keyChannel = InterlockChannel.A3; break;
                        case Keys.D4:
                        case Keys.NumPad4:
                            keyChannel = InterlockChannel.A4; break;
                        case Keys.D5:
                        case Keys.NumPad5:
                            keyChannel = InterlockChannel.A5; break;
                        case Keys.D6:
                        case Keys.NumPad6:
                            keyChannel = InterlockChannel.A6; break;
                        case Keys.D7:
                        case Keys.NumPad7:
                            keyChannel = InterlockChannel.A7; break;
                        case Keys.D8:
                        case Keys.NumPad8:
                            keyChannel = InterlockChannel.A8; break;
                        case Keys.D9:
                        case Keys.NumPad9:
                            keyChannel = InterlockChannel.A9; break;
                    }
                    // The first channel key starts a link on the selected control; the next one,
                    // pressed after selecting another control, ends it.
                    if (_interlockSelection == null)
                    {
                        InterlockStart(keyChannel);
                    }
                    else
                    {
                        InterlockEnd(keyChannel);
                    }
                    // The key is consumed, so the base handler does not also act on it.
                    return true;
                }
                else if (keyData == Keys.Escape && _interlockSelection != null)
                {
                    // Calling with no channel cancels the pending link without adding anything.
                    InterlockEnd();
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        /// <summary>
        /// Any link already using this channel on the selected control is removed first, so a
        /// channel holds at most one link.
        /// </summary>
        private void InterlockStart(InterlockChannel channelStart)
        {
            // The channel is freed at once, before the link is finished, so a later cancel leaves
            // that channel empty.
            if (SelectedControl == null) return;
            ClearChannel(SelectedControl, channelStart);
            interlockChannel1 = channelStart;
            _interlockSelection = SelectedControl;
            SelectedControl.Redraw = true;
            // The start control is kept as the last selection while the user picks the target.
            lastSelectedControl = SelectedControl;
            Redraw = true;
        }
        /// <summary>
        /// Removes the link that uses this channel of a section or a device, if there is one.
        /// Remove is handed a default link when there is none.
        /// </summary>
        private void ClearChannel(ConveyorLayoutControl control, InterlockChannel channel)
        {
            if (control is InstanceControl instanceControl)
            {
                Interlock interlock = instanceLibrary.Interlocks.FirstOrDefault(xlk => (xlk.Instance1 == instanceControl.LadderInstance && xlk.Channel1 == (byte)channel) || (xlk.Instance2 == instanceControl.LadderInstance && xlk.Channel2 == (byte)channel));
                instanceLibrary.Interlocks.Remove(interlock);
                RemoteInterlock remoteInterlock = instanceLibrary.RemoteInterlocks.FirstOrDefault(xlk => xlk.LadderInstance == instanceControl.LadderInstance && xlk.ChannelLocal == (byte)channel);
                instanceLibrary.RemoteInterlocks.Remove(remoteInterlock);
            }
            else if (control is RemoteDeviceControl remoteDeviceControl)
            {
                RemoteInterlock remoteInterlock = instanceLibrary.RemoteInterlocks.FirstOrDefault(xlk => xlk.RemoteDevice == remoteDeviceControl.RemoteDevice && xlk.ChannelRemote == (byte)channel);
                instanceLibrary.RemoteInterlocks.Remove(remoteInterlock);
            }
        }
        /// <summary>
        /// Finishes a link from the stored start control and channel to the selected control on
        /// channel2. Two sections give an Interlock, and a section with a device gives a
        /// RemoteInterlock. Two devices give no link, although the target channel is still cleared.
        /// </summary>
        private void InterlockEnd(InterlockChannel channel2 = InterlockChannel.None)
        {
            // Cancel path: no channel given, no target, no pending start, or the start control
            // picked again. Any of these just drops the pending state.
            if (channel2 == InterlockChannel.None || _selectedComponent == null || _interlockSelection == null || SelectedControl == _interlockSelection)
            {
                _interlockSelection = null;
                Redraw = true;
                return;
            }
            // Any link already using the target channel is removed too, as for the source channel.
            ClearChannel(_selectedComponent, channel2);
            // Start and target are both sections, so a section-to-section Interlock is stored in
            // start-then-target order.
            if (_interlockSelection is InstanceControl instanceSelection)
            {
                if (_selectedComponent is InstanceControl instanceSelectedControl)
                {
                    instanceLibrary.Interlocks.Add(new Interlock(instanceSelection.LadderInstance, instanceSelectedControl.LadderInstance, (byte)interlockChannel1, (byte)channel2));
                }
                else
                {
                    (RemoteDeviceControl, byte)? remoteSelectedControl;
                    // Finds which of the two controls is the remote device and takes the channel
                    // from that same side. The next switch does the same for the section.
                    remoteSelectedControl = (_selectedComponent, _interlockSelection) switch
                    {
                        (RemoteDeviceControl x, _) => (x, (byte)channel2),
                        (_, RemoteDeviceControl y) => (y, (byte)interlockChannel1),
                        _ => null,
                    };
                    (InstanceControl, byte)? objectSelectedControl;
                    objectSelectedControl = (_selectedComponent, _interlockSelection) switch
                    {
                        (InstanceControl x, _) => (x, (byte)channel2),
                        (_, InstanceControl y) => (y, (byte)interlockChannel1),
                        _ => null,
                    };
                    // Both a section and a device must be found, and the RemoteInterlock always
                    // stores the section and its channel first.
                    if (remoteSelectedControl != null && objectSelectedControl != null)
                        instanceLibrary.RemoteInterlocks.Add(new RemoteInterlock(objectSelectedControl.Value.Item1.LadderInstance, remoteSelectedControl.Value.Item1.RemoteDevice, objectSelectedControl.Value.Item2, remoteSelectedControl.Value.Item2));
                }
            }
            else
            {
                (RemoteDeviceControl, byte)? remoteSelectedControl;
                // The start is a device, so the target must be a section for both lookups to
                // succeed.
                remoteSelectedControl = (_selectedComponent, _interlockSelection) switch
                {
                    (RemoteDeviceControl x, _) => (x, (byte)channel2),
                    (_, RemoteDeviceControl y) => (y, (byte)interlockChannel1),
                    _ => null,
                };
                (InstanceControl, byte)? objectSelectedControl;
                objectSelectedControl = (_selectedComponent, _interlockSelection) switch
                {
                    (InstanceControl x, _) => (x, (byte)channel2),
                    (_, InstanceControl y) => (y, (byte)interlockChannel1),
                    _ => null,
                };
                // A device-to-device pair leaves objectSelectedControl null, so nothing is added
                // here.
                if (remoteSelectedControl != null && objectSelectedControl != null)
                    instanceLibrary.RemoteInterlocks.Add(new RemoteInterlock(objectSelectedControl.Value.Item1.LadderInstance, remoteSelectedControl.Value.Item1.RemoteDevice, objectSelectedControl.Value.Item2, remoteSelectedControl.Value.Item2));
            }

            // After a link is made, both the selection and the pending start are cleared and a
            // save is flagged.
            SelectedControl = null;
            _interlockSelection = null;
            Redraw = true;
            SaveRequired = true;
        }
        #endregion
        #endregion

        #region Methods

        /// <summary>
        /// Adds a new remote device to the library at the last click point and selects its control,
        /// then rebuilds the layout from the library.
        /// </summary>
        private RemoteDeviceControl CreateRemoteDeviceControl()
        {
            RemoteDevice remoteDevice = new();
            instanceLibrary.RemoteDevices.Add(remoteDevice);
            RemoteDeviceControl control = new(this, remoteDevice);
            // mouseDownPosition is the point of the right-click that opened the create menu.
            control.Location = mouseDownPosition;
            SelectedControl = control;
            CreateLayout();
            SaveRequired = true;
            Redraw = true;
            return control;
        }
        /// <summary>
        /// Makes a section with the given name from a ladder program, at the last click or snapped
        /// drop point, then rebuilds the layout.
        /// </summary>
        private InstanceControl CreateInstanceControl(LadderProgram ladderProgram, string name)
        {
            LadderInstance instance = new(name, ladderProgram, instanceLibrary);
            InstanceControl control = new(this, instance);
            control.Location = mouseDownPosition;
            SelectedControl = control;
            CreateLayout();
            SaveRequired = true;
            Redraw = true;
            return control;
        }

        /// <summary>
        /// Makes a new section from the same ladder program at the drop location, with a name made
        /// from the source's name. "Sec1" becomes "Sec1 Copy", then "Sec1 Copy1", then "Sec1
        /// Copy2".
        /// </summary>
        private InstanceControl DuplicateInterlockComponent(InstanceControl interlockComponent, Point location)
        {
            String name = interlockComponent.LadderInstance.Name;
            // Splits off trailing digits: for "Sec1 Copy3" the prefix is "Sec1 Copy" and the
            // number text is "3".
            String prefix = name.TrimEnd("0123456789".ToArray());
            String numberString = name.Remove(0, prefix.Length);
            // A name not already ending in " Copy" plus digits just gets " Copy" added, keeping
            // any trailing digits.
            if (!prefix.EndsWith(" Copy"))
            {
                name += " Copy";
            }
            else
            {
                if (int.TryParse(numberString, out int number))
                {
                    name = prefix + (number + 1);
                }
                else
                {
                    // A name ending in " Copy" with no digits becomes the first numbered copy.
                    name = prefix + 1;
                }
            }
            LadderInstance newInstance = new(name, interlockComponent.LadderInstance.Ladder, instanceLibrary);
            InstanceControl newControl = new(this, newInstance);
            newControl.Location = location;
            CreateLayout();
            SaveRequired = true;
            return newControl;
        }
        private void DeleteInterlockComponent(LadderInstance instance)
        {
            // The main instance is never removed, but the layout is still rebuilt and marked for
            // saving.
            if (!instance.Main)
            {
                instanceLibrary.RemoveInstance(instance);
            }
            CreateLayout();
            Redraw = true;
            SaveRequired = true;
        }
        #endregion


        #region Events
        /// <summary>
        /// Finds a section control by name, ignoring case, by a linear scan. Null or empty names
        /// give null, and the first match in dictionary order is returned.
        /// </summary>
        public InstanceControl GetInstanceComponent(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            foreach (var instance in instanceControls.Values)
            {
                if (string.Compare(name, instance.LadderInstance.Name, true) == 0)
                    return instance;
            }
            return null;
        }



        #region Interlock Communication

        /// <summary>
        /// Counts timer ticks. It starts at 2, restarts at 0 when a session connects, and wraps
        /// back to 0 on reaching 1024.
        /// </summary>
        private int blinkCounter = 2;

        /// <summary>
        /// Runs on each timer tick, every 50 ms. While monitoring, a section's activity LED stays
        /// on for as many ticks as its ActivityTimeout, counting down; a timeout of 3 gives three
        /// lit ticks, and the LED goes off on the fourth. When not monitoring, every LED is turned
        /// off.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            blinkCounter++;

            bool refreshDraw = false;

            foreach (var component in instanceControls)
            {
                if (component.Value.ActivityTimeout > 0 && Monitor.Monitoring)
                {
                    if (!component.Value.ActivityLED.State)
                    {
                        component.Value.ActivityLED.State = true;
                        refreshDraw = true;
                    }
                    component.Value.ActivityTimeout--;
                }
                else
                {
                    if (component.Value.ActivityLED.State)
                    {
                        component.Value.ActivityLED.State = false;
                        refreshDraw = true;
                    }
                }
            }
            // The window repaints only when at least one LED changed state.
            if (refreshDraw)
            {
                Invalidate();
            }

            if (blinkCounter == 1024)
            {
                blinkCounter = 0;
            }
        }

        /// <summary>
        /// The timer runs only while a session exists. On any change every section's status LED is
        /// reset to off.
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

            foreach (var component in instanceControls.Values)
            {
                component.StatusLED.State = false;
            }
        }

        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            IDE.ShowHelp("13_ConveyorLayoutWindow.htm");
        }


        #endregion

        #region Mouse Events

        #region Layout Panel Mouse Events

        #region Pan & Editing Events
        /// <summary>
        /// Moves the drag preview or pans the view, then updates hover flags and the section
        /// tooltip. Finally it stores the screen pointer position for the next move.
        /// </summary>
        private void drawPanel1_MouseMove(object sender, MouseEventArgs e)
        {
            if (LayoutEditMode == LayoutMode.Drag && SelectedControl != null && !Monitor.Monitoring)
            {
                SelectedControl.Redraw = true;
                Redraw = true;
            }

            else if (LayoutEditMode == LayoutMode.Pan)
            {
                // AutoScrollPosition reads back negative offsets but is set with positive ones. If
                // it is scrolled to 100 (reads -100) and the pointer moves 20 left, diff is 20 and
                // the new position is 20 - (-100) = 120.
                Size diff = (Size)lastMousePosition - (Size)MousePosition;
                panelScroller.AutoScrollPosition = new Point(diff) - (Size)panelScroller.AutoScrollPosition;
            }
            InstanceControl control = null;
            // Every control's hover flag is updated; if sections overlap, the last one hit is used
            // for the tooltip.
            foreach (var item in AllControls)
            {
                item.Hovered = item.Bound.Contains(e.Location);
                if (item is InstanceControl icontrol && icontrol.Hovered)
                {
                    control = icontrol;
                }
            }

            if (control != null)
            {
                // The tooltip is shown again only when the pointer reaches a different section, so
                // it does not flicker on every move.
                if (control != lastHoveredInstance)
                {
                    string slaveData = control.LadderInstance.GetSlavemapString(Project.SlaveLibrary);
                    // The tooltip is placed to the right of the section at its top edge, using its
                    // layout location as window coordinates.
                    sectionToolTip.Show(slaveData, this, control.Location.X + control.ScaledControlSize.Width, control.Location.Y);
                }
            }
            else
            {
                sectionToolTip.Hide(this);
            }
            lastHoveredInstance = control;
            lastMousePosition = MousePosition;
        }

        /// <summary>
        /// Hit-tests every control to update the selection and the Ctrl group. A right button opens
        /// a context menu and cancels any pending link. A middle button starts a drag of the
        /// selection, or a pan when nothing is selected.
        /// </summary>
        private void drawPanel1_MouseDown(object sender, MouseEventArgs e)
        {
            Activate();
            Focus();
            mouseDownPosition = e.Location;
            lastMousePosition = MousePosition;

            // The loop does not stop at a hit, so with overlapping controls the last one in
            // AllControls order ends up selected.
            ConveyorLayoutControl mouseDownControl = null;
            foreach (var item in AllControls)
            {
                if (item.Bound.Contains(mouseDownPosition))
                {
                    mouseDownControl = item;
                    // Ctrl+click adds to the group when something is already selected; otherwise
                    // it just selects.
                    if (IDE.keyMessageFilter.IsKeyPressed(Keys.Control))
                    {
                        if (SelectedControl != null)
                        {
                            if (!multiSelection.Contains(item) && item != SelectedControl)
                                multiSelection.Add(item);
                        }
                        else
                        {
                            SelectedControl = item;
                        }
                    }
                    else
                    {
                        // Clicking the control that is already selected keeps the group, so the
                        // group can then be dragged together.
                        if (SelectedControl != item)
                        {
                            SelectedControl = item;
                            multiSelection.Clear();
                        }
                    }
                }
            }
            // A click on empty space drops both the selection and the group.
            if (mouseDownControl == null)
            {
                SelectedControl = null;
                multiSelection.Clear();
            }

            if (e.Button == MouseButtons.Right)
            {
                LayoutEditMode = LayoutMode.Default;
                multiSelection.Clear();
                if (mouseDownControl != null)
                {
                    mouseDownControl.ContextMenu.Show(MousePosition);
                }
                else
                {
                    contextMenuCreateInstance.Show(MousePosition);
                }
                // Any half-made link is cancelled, because no channel is given.
                InterlockEnd();
            }
            else if (e.Button == MouseButtons.Middle)
            {
                // Only the middle button starts a drag or pan; the left button just selects.
                if (SelectedControl != null)
                {
                    if (!Monitor.Monitoring)
                    {
                        Cursor = Cursors.Hand;
                        LayoutEditMode = LayoutMode.Drag;
                        // The grab offset is the click point minus the control's top-left; Draw
                        // and MouseUp subtract it again.
                        mouseDragOffset = mouseDownPosition - new Size(SelectedControl.Location);
                    }
                }
                else
                {
                    LayoutEditMode = LayoutMode.Pan;
                    Cursor = Cursors.NoMove2D;
                }
            }
            // Raises the form's own MouseDown for the panel press.
            base.OnMouseDown(e);
        }
        /// <summary>
        /// Ends a pan, or drops a dragged control on the snapped grid cell under the pointer. With
        /// Ctrl held the dragged section is duplicated there instead. The group moves by the same
        /// amount as the selection.
        /// </summary>
        private void drawPanel1_MouseUp(object sender, MouseEventArgs e)
        {
            // Monitoring only resets the mode; the cursor is left as it is.
            if (Monitor.Monitoring)
            {
                this.LayoutEditMode = LayoutMode.Default;
                return;
            }
            else if (LayoutEditMode == LayoutMode.Pan)
            {
                this.LayoutEditMode = LayoutMode.Default;
            }
            else if (LayoutEditMode == LayoutMode.Drag)
            {
                if (SelectedControl != null)
                {
                    // Same snapping as the preview in Draw, so the drop matches what was shown.
                    Point newLocation = e.Location - new Size(mouseDragOffset);
                    if (GridResolution > 0)
                    {
                        newLocation.X -= newLocation.X % GridResolution;
                        newLocation.Y -= newLocation.Y % GridResolution;
                    }

                    if (SelectedControl.Location != newLocation)
                    {
                        // Ctrl at drop time makes a copy at the new place, and the original stays
                        // put.
                        if (IDE.keyMessageFilter.IsKeyPressed(Keys.Control) && SelectedControl is InstanceControl selectedControl)
                        {
                            SelectedControl = DuplicateInterlockComponent(selectedControl, newLocation);
                        }
                        else
                        {
                            SelectedControl.Location = newLocation;
                            if (multiSelection.Count > 0)
                            {
                                // Group members keep their offset from the selected control's
                                // drag start, so the whole group moves together.
                                Point prevLoc = mouseDownPosition - new Size(mouseDragOffset);
                                foreach (ConveyorLayoutControl item in multiSelection)
                                {
                                    // Each member's offset from the selection's original place is
                                    // kept. Selected at (100,100), member at (200,100), dropped at
                                    // (150,120): the member goes to (250,120). Members are not
                                    // snapped on their own.
                                    var sizeDiff = new Size(
                                        item.Location.X - prevLoc.X,
                                        item.Location.Y - prevLoc.Y);

                                    item.Location = SelectedControl.Location + sizeDiff;
                                }
                            }



                            SaveRequired = true;
                        }
                        if (SelectedControl != null)
                        {
                            SelectedControl.Redraw = true;
                        }

                        foreach (ConveyorLayoutControl control in multiSelection)
                        {
                            control.Redraw = true;
                        }
                        // The group is emptied after every completed move or duplicate.
                        multiSelection.Clear();
                        Redraw = true;
                    }
                    // The mode goes back to Default only when there was a selection; a drag with
                    // no selection stays in Drag mode.
                    LayoutEditMode = LayoutMode.Default;
                }
            }
            Cursor = Cursors.Default;

        }
        #endregion

        /// <summary>
        /// Double-clicking a section opens its ladder monitor view, and double-clicking a device
        /// opens its settings dialog. Sections are checked first.
        /// </summary>
        private void drawPanel1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Bounds are in canvas space, and the panel's own offset is already included in
            // e.Location.
            mouseDownPosition = e.Location;
            foreach (var item in instanceControls.Values)
            {
                if (item.Bound.Contains(mouseDownPosition))
                {
                    LadderView ladderView = LadderView.GetMonitorView(Project, item.LadderInstance, true);
                    return; // Break Loop
                }
            }
            foreach (var item in remoteDeviceControls.Values)
            {
                if (item.Bound.Contains(mouseDownPosition))
                {
                    new RemoteDeviceView(item.RemoteDevice).ShowDialog();
                    return; // Break Loop
                }
            }
        }

        /// <summary>
        /// Accepts an explorer node naming a ladder program and asks for a section name. The new
        /// section goes on the snapped drop point.
        /// </summary>
        private void drawPanel1_DragDrop(object sender, DragEventArgs e)
        {
            if (Monitor.Monitoring)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            LayoutEditMode = LayoutMode.Default;
            // Anything that is not an explorer node, or a node that names no program in the ladder
            // library, is ignored.
            var node = e.Data?.GetData(typeof(ExplorerNode)) as ExplorerNode;
            if (node == null) return;
            var program = Project.LadderLibrary[node.Text];
            if (program == null) return;
            // The drop point arrives in screen coordinates, so it is turned into panel coordinates
            // and snapped before CreateInstanceControl uses it.
            mouseDownPosition = drawPanel1.PointToClient(MousePosition);
            if (GridResolution > 0)
            {
                mouseDownPosition.X -= mouseDownPosition.X % GridResolution;
                mouseDownPosition.Y -= mouseDownPosition.Y % GridResolution;
            }
            ShowInstanceDialog(program);
        }

        private void drawPanel1_DragEnter(object sender, DragEventArgs e)
        {
            if (Monitor.Monitoring)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            if (e.Data?.GetData(typeof(ExplorerNode)) is not ExplorerNode)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            e.Effect = DragDropEffects.Copy;
            // Drag mode is set with no selection, so Draw draws no preview while an explorer node
            // is dragged over.
            this.LayoutEditMode = LayoutMode.Drag;
            SelectedControl = null;
            Invalidate();
        }

        /// <summary>
        /// Keeps refusing drops while monitoring or for data that is not an explorer node.
        /// Otherwise it just repaints.
        /// </summary>
        private void drawPanel1_DragOver(object sender, DragEventArgs e)
        {
            if (Monitor.Monitoring)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            if (e.Data?.GetData(typeof(ExplorerNode)) is not ExplorerNode)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            Invalidate();
        }
        #endregion

        #region Context Menu Events

        /// <summary>
        /// The create menu is rebuilt on every opening, so the device count and the section list
        /// are always current.
        /// </summary>
        private void contextMenuCreateInstance_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (sender is ContextMenuStrip menu)
            {
                menu.Items.Clear();
                menu.Items.Clear();

                // Create Remote Device Option
                menu.Items.Add($"Add Remote Device ({instanceLibrary.RemoteDevices.Count}/{Project.Platform.LadderSpecs.MaxRemoteDevices})", null, (s, e) =>
                {
                    CreateRemoteDeviceControl();
                });
                // A bold underlined label heads the list of section programs.
                menu.Items.Add(createText);

                // Create Section Option
                foreach (var ladder in Project.LadderLibrary.SectionLadders)
                {
                    // Each section program gets its own item that asks for a name and creates a
                    // section of that program.
                    menu.Items.Add(ladder.Name, null, (s, e) =>
                    {
                        ShowInstanceDialog(ladder);
                    });
                }
            }
        }
        /// <summary>
        /// Prompts for a section name filled in with a free name from the library. A null result,
        /// meaning the dialog was cancelled, creates nothing.
        /// </summary>
        public void ShowInstanceDialog(LadderProgram ladder)
        {
            string name = TextDialog.Show("", "Enter Section Name:", instanceLibrary.GetFreeName(ladder.Name));
            if (name != null)
            {
                CreateInstanceControl(ladder, name);
            }
        }


        #endregion


        #endregion
        #endregion
    }
}
