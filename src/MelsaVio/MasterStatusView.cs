/*
 * A dockable status window that shows the connection state, device and project info, per-instance
 * run status, EtherCAT and JALDANIX slave views, and live CW, CB, GREG and GBIN register grids.
 * OnLoad subscribes once to static Monitor, Session and DeviceStatus events and to the grids' edit
 * events, then replays the current session and device so the view starts in step. Incoming updates
 * are applied on the UI thread through BeginInvoke or SafeInvoke, while edits typed or clicked in
 * the grids go back to the device through session.SetFile. OnProjectStatusUpdated rebuilds the
 * JALDANIX controls and the instance list, then hands off to OnInstanceStatusUpdated, which
 * compares against a cached status array. The Receive LED is lit on each PLC update, and a 10 ms
 * timer switches it off after a short countdown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using MelsaVio.Device;
using MelsaVio.Ladder;
using MelsaVio.Properties;
using WeifenLuo.WinFormsUI.Docking;

namespace MelsaVio
{
    /// <summary>
    /// A single shared window, reached through Instance. OnClosing and Dispose undo everything
    /// OnLoad hooks up.
    /// </summary>
    public class MasterStatusView : DockContent
    {
        /// <summary>
        /// Backing field for Instance. OnClosing sets it to null, so the next read of Instance
        /// builds a fresh view instead of returning a closed one.
        /// </summary>
        private static MasterStatusView instance;
        public static MasterStatusView Instance
        {
            // Creates the view on first read and returns the same object on every later read until
            // it is cleared.
            get => instance ?? (instance = new MasterStatusView());
            private set => instance = value;
        }

        /// <summary>
        /// Makes OnLoad run its subscriptions only once, so a repeated load never attaches each
        /// handler twice.
        /// </summary>
        bool loaded = false;
        /// <summary>
        /// Countdown in timer ticks for the Receive LED. OnPLCUpdate sets it to 2 and timer1_Tick
        /// checks before decrementing. Trace: 2 becomes 1, then 0, and on the third tick the check
        /// sees 0 and turns the LED off. At a 10 ms interval that is about 30 ms after the last
        /// update.
        /// </summary>
        int receiveLEDFlickerLife;

        private IContainer components;
        private Label scrollMarker;
        private Panel globalStatusPanel;
        protected TabControl regTabControl;
        private ImageList imageList;
        private ToolTip toolTip1;
        private SplitContainer splitContainer1;
        private Label label11;
        private Label onlineStatusLabel;
        private Label label7;
        private Label label6;
        private Label label5;
        private Label label4;
        private Label label3;
        private Label label1;
        private LEDControl LEDRun;
        private LEDControl LEDReceive;
        private LEDControl LEDOffline;
        private TabPage tabPageCBCW;
        private RegisterGrid registerGridCW;
        private Label deviceChecksumLabel;
        private Label deviceTimestampLabel;
        private Label deviceFirmwareLabel;
        private Label projectLabel;
        private Label deviceIPLabel;
        private System.Windows.Forms.Timer timer1;
        private Label label14;
        private TabPage tabPageECAT;
        private TabPage tabPageProcesses;
        private ListView listviewInstances;
        private ColumnHeader columnInstanceName;
        private ColumnHeader columnInstanceStatus;
        private ColumnHeader columnInstanceDevices;
        private ECATNetworkControl ecatNetworkControl;
        private Label label13;
        private Label deviceBootloaderLabel;
        private Label label2;
        private Label label18;
        private Label label19;
        private LEDControl ledGateway;
        private Label label9;
        private LEDGrid registerGridCB;
        private TabPage tabPageGREG;
        private Label label8;
        private LEDGrid registerGridGBIN;
        private Label label17;
        private RegisterGrid registerGridGREG;
        private Label label10;
        private TabPage tabPageJALDANIX;
        private FlowLayoutPanel flowLayoutJALDANIX;
        private Button button1;
        private ColumnHeader columnLadderName;
        private Panel panel1;
        private Panel panel2;
        private Label labelLadderFreq;
        private Label label15;
        private TableLayoutPanel tableLayoutPanel1;
        private ColumnHeader columnPeriod;
        private Label labelRungsExecuted;
        private Label label12;

        /// <summary>
        /// The last status shown for each instance, indexed by the instance scope ID (slots 0 to
        /// 63). OnInstanceStatusUpdated compares against it so it only rewrites cells that changed.
        /// OnProjectStatusUpdated resets it whenever the rows are rebuilt.
        /// </summary>
        InstanceStatus[] InstanceStatuses = new InstanceStatus[64];
        
        public MasterStatusView()
        {
            InitializeComponent();
            // Keeps the window font tied to the shared UIViewModel.DefaultFont, so a change there
            // reaches this view.
            DataBindings.Add(new Binding(nameof(Font), UIViewModel.Instance, nameof(UIViewModel.DefaultFont)));

            // Index 0 is the ladder icon and index 1 the running-ladder icon. They are added only
            // if the image list is still empty.
            if (imageList.Images.Count == 0)
            {
                imageList.Images.Add(Resources.LadderFile);
                imageList.Images.Add(Resources.LadderFile__Running_);
            }
            Name = "";

            // Suspend repaint of background. Drastically kills flicker, but doesn't eliminate it
            BackColor = Color.White;
            DoubleBuffered = true;
        }

        // Performance hack to avoid optimization flickering when resizing
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // WS_EX_COMPOSITED makes Windows paint the window and all its child controls
                // together in one double-buffered pass.
                cp.ExStyle |= 0x02000000;  // Turn on WS_EX_COMPOSITED
                return cp;
            }
        }

        /// <summary>
        /// Opens on the EtherCAT tab, wires the handlers, then calls two of them directly with the
        /// current session and device. This shows any state that existed before subscribing. With
        /// no session, the view shows offline and its project data is cleared.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (loaded)
                return;
            loaded = true;

            regTabControl.SelectedTab = tabPageECAT;

            registerGridCW.ViewValueChanged += OnValueChangedCW;
            registerGridCB.ViewValueChanged += OnValueChangedCB;
            registerGridGREG.ViewValueChanged += OnValueChangedGREG;
            registerGridGBIN.ViewValueChanged += OnValueChangedGBIN;

            Monitor.PLCUpdated += OnPLCUpdate;
            Session.ConnectionChanged += OnConnectionChanged;
            DeviceStatus.ProjectUpdated += OnProjectStatusUpdated;
            Session.MasterUpdated += OnMasterStatusUpdated;
            Session.InstancesUpdated += OnInstanceStatusUpdated;

            OnConnectionChanged(Session.Instance);
            OnProjectStatusUpdated(Session.Instance?.Device);
        }

        /// <summary>
        /// Removes exactly the handlers OnLoad added. Dispose also calls this method with a null
        /// argument, so it can run twice. Removing a handler that is not attached does nothing.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            registerGridCW.ViewValueChanged -= OnValueChangedCW;
            registerGridCB.ViewValueChanged -= OnValueChangedCB;
            registerGridGREG.ViewValueChanged -= OnValueChangedGREG;
            registerGridGBIN.ViewValueChanged -= OnValueChangedGBIN;

            Monitor.PLCUpdated -= OnPLCUpdate;
            Session.ConnectionChanged -= OnConnectionChanged;
            DeviceStatus.ProjectUpdated -= OnProjectStatusUpdated;
            Session.MasterUpdated -= OnMasterStatusUpdated;
            Session.InstancesUpdated -= OnInstanceStatusUpdated;
            instance = null;

            // It takes a moment for the UI to cancel its operations after closing
            // Needed to sleep momentarily after a PLC Registers Window is closed for the last time
            // Early Application Release Introduced a bug
            System.Threading.Thread.Sleep(25);
        }

        /// <summary>
        /// Reads the edited cell as hex when it starts with 0x or 0X and has at least one more
        /// character, and as a decimal number otherwise. For example, "0x1F" writes 31 and "42"
        /// writes 42. Text that fails to parse, or having no session, means nothing is written.
        /// </summary>
        private void OnValueChangedCW(int index, RegisterView view)
        {
            if (Session.Get(out var session))
            {
                int value = 0;
                if (view.Text.Length > 2 && view.Text[0] == '0' && char.ToLower(view.Text[1]) == 'x')
                {
                    if (!Int32.TryParse(view.Text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                        return;
                }
                else if (!Int32.TryParse(view.Text, out value))
                    return;

                // The grid cell index becomes the word index within the CW file, in implicit
                // scope.
                var addr = new IntAddress { Scope = FileScope.Implicit, Type = FileType.CW, Index = (byte)index };
                session.SetFile(in addr, value);
            }
        }

        /// <summary>
        /// Same parsing rules as OnValueChangedCW, but the value is written to the GREG file at the
        /// cell's index.
        /// </summary>
        private void OnValueChangedGREG(int index, RegisterView view)
        {
            if (Session.Get(out var session))
            {
                int value = 0;
                if (view.Text.Length > 2 && view.Text[0] == '0' && char.ToLower(view.Text[1]) == 'x')
                {
                    if (!Int32.TryParse(view.Text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                        return;
                }
                else if (!Int32.TryParse(view.Text, out value))
                    return;

                var addr = new IntAddress { Scope = FileScope.Implicit, Type = FileType.GREG, Index = (byte)index };
                session.SetFile(in addr, value);
            }
        }

        /// <summary>
        /// Writes the opposite of the LED's current State: a lit LED writes 0 and an unlit one
        /// writes 1.
        /// </summary>
        private void OnValueChangedCB(int index, LED value)
        {
            if (Session.Get(out var session))
            {
                int intValue = value.State ? 0 : 1;

                // The flat cell index is split into a 32-bit word and a bit position. Example:
                // cell 37 gives word 1 (37 / 32) and bit 5 (37 % 32).
                var addr = new BoolAddress
                {
                    Scope = FileScope.Implicit,
                    Type = FileType.CB,
                    Index = (byte)(index / 32),
                    BitIndex = (byte)(index % 32)
                };
                session.SetFile(in addr, intValue);
            }
        }

        /// <summary>
        /// Same as OnValueChangedCB: the inverted LED state goes to the GBIN file, with the cell
        /// index split into word and bit.
        /// </summary>
        private void OnValueChangedGBIN(int index, LED value)
        {
            if (Session.Get(out var session))
            {
                int intValue = value.State ? 0 : 1;

                var addr = new BoolAddress
                {
                    Scope = FileScope.Implicit,
                    Type = FileType.GBIN,
                    Index = (byte)(index / 32),
                    BitIndex = (byte)(index % 32)
                };
                session.SetFile(in addr, intValue);
            }
        }

        /// <summary>
        /// A null session means the connection is gone. The label and LED changes are queued onto
        /// the UI thread with BeginInvoke.
        /// </summary>
        private void OnConnectionChanged(Session session)
        {
            if (session is null)
            {
                // BeginInvoke throws InvalidOperationException when the window handle is missing,
                // and that case is skipped here.
                try //Used due to issues with RDP login exiting
                {
                    BeginInvoke((Action)(() =>
                    {
                        onlineStatusLabel.Text = "Offline";
                        LEDOffline.State = false;
                        deviceIPLabel.Text = "--";
                        deviceFirmwareLabel.Text = "--";
                        deviceBootloaderLabel.Text = "--";

                        // This happens at the beginning of a download being disconnected or a 
                        //  connection failure, while our other lights are active. Dont clear in case
                        //  we dropped from a valid window, otherwise it makes us think we are disconnected.
                    }));
                }
                catch (InvalidOperationException) { }
            }
            else
            {

                BeginInvoke((Action)(() =>
                {
                    // Tooltips for the control-word and control-bit cells come from the connected
                    // device's platform ladder specs.
                    registerGridCW.Tips = session.Device.Platform.LadderSpecs.ControlWords;
                    registerGridCB.Tips = session.Device.Platform.LadderSpecs.ControlBits;

                    onlineStatusLabel.Text = "Online";
                    LEDOffline.State = true;

                    deviceIPLabel.Text = session.DeviceIP.ToString();
                    deviceFirmwareLabel.Text = session.Device.FirmwareVersion;
                    deviceBootloaderLabel.Text = session.Device.BootloaderVersion;
                }));

                // Pushes the device's current master and instance status through the same handlers
                // the events use. This way the LEDs and list match the new session without waiting
                // for the next event.
                if (session.Device.Status is MasterStatus masterStatus)
                    OnMasterStatusUpdated(masterStatus);
                OnInstanceStatusUpdated(session.Device.Instances);
            }
        }

        /// <summary>
        /// First refreshes the register grids from Monitor.CurrentState. Then it passes the status
        /// to the EtherCAT control and to each JALDANIX control, and last sets the Run and Gateway
        /// LEDs on the UI thread.
        /// </summary>
        public void OnMasterStatusUpdated(MasterStatus status)
        {
            OnPLCUpdate(Monitor.CurrentState);
            ecatNetworkControl.OnStatusUpdate(status);
            // Every child of flowLayoutJALDANIX is cast to Smart3GIOControl, so only that type may be
            // added there. Any other control would throw InvalidCastException here and in
            // OnPLCUpdate.
            foreach (var control in flowLayoutJALDANIX.Controls)
            {
                ((Smart3GIOControl)control).OnStatusUpdate(status);
            }

            // InvalidOperationException from SafeInvoke is ignored. Any other exception is written
            // to the console, so a bad status update does not escape the handler.
            try
            {
                this.SafeInvoke(() =>
                {
                    LEDRun.State = status.Running;
                    ledGateway.State = status.GatewayMode;
                });
            }
            catch (InvalidOperationException) { }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Runs in three phases. First it replaces the JALDANIX controls and the EtherCAT slave
        /// view, then it rebuilds the instance list and the project labels. Last it applies the
        /// device's current instance statuses to the new rows.
        /// </summary>
        public void OnProjectStatusUpdated(DeviceStatus deviceStatus)
        {
            this.SafeInvoke(() =>
            {
                // Disposing a child control also removes it from Controls, so the loop runs from
                // the end to keep the remaining indices valid.
                for (int i = flowLayoutJALDANIX.Controls.Count - 1; i >= 0; i--)
                {
                    flowLayoutJALDANIX.Controls[i].Dispose();
                }
            });

            // Both a project and an EtherCAT spec are needed to fill the slave views. Otherwise
            // the slaves and all register grids are cleared.
            if (deviceStatus?.Project is Project project && deviceStatus?.PlatformConfig.ECAT is ECATSlaveProtocolSpecs ecatSpecs)
            {
                ecatNetworkControl.PopulateSlaves(ecatSpecs, project.SlaveLibrary);
                // Refreshes values right after the slaves are populated, so the new slave rows
                // show current data at once.
                OnPLCUpdate(Monitor.CurrentState);

                var jaldanixSlaves = project.SlaveLibrary.MappedJALDANIX;
                this.SafeInvoke(() =>
                {
                    // THIS OPERATION REVEALED A BUG IN WINFORMS THAT WILL THROW NULL ERRORS INSIDE
                    // LayoutEngine.cs: when a control is attached to a form that hasnt been layed out yet.
                    // SuspendLayout prevents that.

                    try
                    {
                        SuspendLayout();

                        // Each mapped JALDANIX entry with a nonzero address and a JALDANIX profile
                        // gets one control, built with its position i in the mapped array.
                        for (byte i = 0; i < jaldanixSlaves.Length; i++)
                        {
                            // Only mapped entries with a nonzero address and a JALDANIX profile in the
                            // slave library get a control. The loop index i is passed along with
                            // the address.
                            if (jaldanixSlaves[i].Mapped && jaldanixSlaves[i].address != 0)
                            {
                                if (project.SlaveLibrary.GetProfile(jaldanixSlaves[i].Profile)?.JALDANIXProfile is JALDANIXProfile profile)
                                {
                                    flowLayoutJALDANIX.Controls.Add(new Smart3GIOControl(project, profile, jaldanixSlaves[i].address, i));
                                }
                            }
                        }
                    }
                    finally
                    {
                        ResumeLayout();
                    }

                });
            }
            else
            {
                ecatNetworkControl.ClearSlaves();
                ClearPLCData();
            }

            // Resetting the cache makes the closing OnInstanceStatusUpdated call compare the fresh
            // rows against defaults rather than against rows that no longer exist.
            InstanceStatuses.AsSpan().Clear();
            try
            {
                this.SafeInvoke(() =>
                {
                    // THIS OPERATION REVEALED A BUG IN WINFORMS THAT WILL THROW NULL ERRORS INSIDE
                    // LayoutEngine.cs: when a control is attached to a form that hasnt been layed out yet.
                    // SuspendLayout prevents that.
                    try
                    {
                        SuspendLayout();

                        // Old rows are always removed. If the project, name or timestamp is
                        // missing, the list stays empty and the three labels show "--".
                        listviewInstances.Items.Clear();
                        List<ListViewItem> items = new List<ListViewItem>();

                        if (deviceStatus?.Project is Project activeProject &&
                            deviceStatus?.ProjectName is string projectName &&
                            deviceStatus?.ProjectTimestamp is DateTime projectTimestamp)
                        {
                            // The checksum is shown as uppercase hexadecimal.
                            deviceChecksumLabel.Text = activeProject.Checksum.ToString("X");
                            deviceTimestampLabel.Text = projectTimestamp.ToString();
                            projectLabel.Text = projectName;

                            // Finds the longest ladder name so every name can be padded to the
                            // same width in the list's fixed-width font. Example: with ladders
                            // "Main" and "Conveyor", longest is 8 and "Main" becomes "Main"
                            // followed by four spaces.
                            var longest = 0;
                            foreach (var ladder in activeProject.LadderLibrary.Ladders)
                            {
                                longest = Math.Max(longest, ladder.Name.Length);
                            }

                            // One regular-weight font is shared by every row, overriding the
                            // list's bold default.
                            var regularFont = new Font(listviewInstances.Font, FontStyle.Regular);
                            foreach (var instance in activeProject.InstanceLibrary.AllInstances)
                            {
                                // The five cells match the columns Instance, Status, Mapped
                                // Devices, Ladder and Time. Any cell left unset keeps "--".
                                var listItem = new ListViewItem(new string[] { "--", "--", "--", "--", "--" })
                                {
                                    Font = regularFont
                                };
                                listItem.SubItems[0].Text = instance.Name;
                                listItem.SubItems[1].Text = "Stopped";
                                // The ladder checksum uses at least five hex digits, so 0x1A2B is
                                // shown as "01A2B".
                                listItem.SubItems[3].Text = $"{instance.Ladder.Name.PadRight(longest)} / {instance.Ladder.Checksum:X5}";

                                var mappedDevices = "";
                                // Builds a text of mapped slave addresses: JALDANIX slaves as V
                                // plus the address, EtherCAT slaves as E plus the address. Invalid
                                // or out-of-range slave indices are skipped, and ASI protocols add
                                // nothing. Example result: "V3, E1, ".
                                foreach (var (slaveProtocol, mappings) in instance.PlaceholderMappings)
                                {
                                    foreach (var (placeholderIndex, slaveIndex) in mappings)
                                    {
                                        switch (slaveProtocol)
                                        {
                                            case SlaveProtocol.JALDANIX:
                                                var configs = activeProject.SlaveLibrary.JALDANIXExplicitConfigs;
                                                if (slaveIndex.IsValid && slaveIndex < configs.Length)
                                                {
                                                    byte address = configs[slaveIndex].address;
                                                    mappedDevices += ($"V{address}, ");
                                                }
                                                break;
                                            case SlaveProtocol.ECAT:
                                                if (slaveIndex.IsValid &&
                                                    slaveIndex < activeProject.SlaveLibrary.ECATConfigs.Length)
                                                {
                                                    byte address = activeProject.SlaveLibrary.ECATConfigs[slaveIndex].address;
                                                    mappedDevices += ($"E{address}, ");
                                                }
                                                break;
                                            case SlaveProtocol.ASIStandard:
                                                break;
                                            case SlaveProtocol.JALDANIX | SlaveProtocol.ASIStandard:
                                                break;
                                            case SlaveProtocol.ASIExtended:
                                                break;
                                        }
                                    }
                                }

                                listItem.SubItems[2].Text = string.IsNullOrEmpty(mappedDevices) ? "--" : mappedDevices;
                                // The instance scope in Tag is what OnInstanceStatusUpdated reads
                                // to match the row with its status by ID.
                                listItem.Tag = instance.Scope;
                                items.Add(listItem);
                            }

                            listviewInstances.Items.AddRange(items.ToArray());
                            // Sizes columns to their content first, then to their headers. The
                            // later call sets the final widths.
                            listviewInstances.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                            listviewInstances.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
                        }
                        else
                        {
                            projectLabel.Text = "--";
                            deviceChecksumLabel.Text = "--";
                            deviceTimestampLabel.Text = "--";
                        }


                    }
                    finally
                    {
                        ResumeLayout();
                    }
                });
            }
            catch (InvalidOperationException) { }

            // The rebuilt rows show the state the device reports now; the update event only fires
            // on later changes.
            OnInstanceStatusUpdated(deviceStatus?.Instances);
        }

        /// <summary>
        /// A null array is ignored. The rung total pairs each status with the instance at the same
        /// position in AllInstances. Example: statuses running, stopped, running with ladders of
        /// 12, 8 and 30 rungs gives 42.
        /// </summary>
        public void OnInstanceStatusUpdated(InstanceStatus[] statuses)
        {
            if (statuses is null)
                return;

            this.SafeInvoke(() =>
            {
                int totalRungs = 0;
                foreach (var (status, i) in statuses.Select((x, i) => (x, i)))
                {
                    // Counts only instances that are both initialized and running, and only while
                    // a session exists.
                    if (status.Initialized && status.Running && Session.Get(out var session))
                    {
                        var instances = session.Device.Project?.InstanceLibrary.AllInstances;
                        if (instances is not null && i < instances.Length)
                        {
                            totalRungs += instances[i].Ladder?.Rungs.Length ?? 0;
                        }
                    }
                }
                labelRungsExecuted.Text = $"{totalRungs}";

                foreach (ListViewItem item in listviewInstances.Items)
                {
                    // Rows are matched to statuses by the scope ID in Tag, not by row position.
                    // Rows whose ID lies beyond the array are left as they are.
                    if (item.Tag is FileScope fileScope)
                    {
                        if (fileScope.ID < statuses.Length)
                        {
                            // Rewrites the Status cell and refits its column only when the running
                            // state changed, so frequent updates don't trigger a resize every
                            // time.
                            if (InstanceStatuses[fileScope.ID].Running != statuses[fileScope.ID].Running)
                            {
                                item.SubItems[1].Text = statuses[fileScope.ID].Running ? "Running" : "Stopped";
                                columnInstanceStatus.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                            }

                            if (InstanceStatuses[fileScope.ID].CycleTime != statuses[fileScope.ID].CycleTime)
                            {
                                // Cycle time is shown with a "us" suffix.
                                item.SubItems[4].Text = $"{statuses[fileScope.ID].CycleTime} us";
                            }
                            InstanceStatuses[fileScope.ID] = statuses[fileScope.ID];
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Passes the update to the slave views, lights the Receive LED, and copies implicit-scope
        /// file values into the grids, all on the UI thread.
        /// </summary>
        public void OnPLCUpdate(PLCUpdate update)
        {
            try
            {
                this.SafeInvoke(() =>
                {
                    ecatNetworkControl.OnPLCUpdate(update);
                    foreach (var control in flowLayoutJALDANIX.Controls)
                    {
                        ((Smart3GIOControl)control).OnPLCUpdate(update);
                    }

                    LEDReceive.State = true;

                    // Only the implicit-scope entry is read. If it is not a dictionary of
                    // addresses to values, the grids stay as they were.
                    if (update.Files[FileScope.Implicit] is Dictionary<MonitorAddress, int> plcFiles)
                    {
                        foreach (var file in plcFiles)
                        {
                            var type = file.Key.Type;
                            var addr = file.Key.Index;

                            switch (type)
                            {
                                case FileType.CW:
                                    registerGridCW.SetValue(addr, file.Value.ToString());
                                    // Control word 80 is also shown in the top panel as the ladder
                                    // frequency.
                                    if (addr == 80)
                                    {
                                        labelLadderFreq.Text = $"{file.Value}";
                                    }
                                    break;
                                case FileType.GREG:
                                    registerGridGREG.SetValue(addr, file.Value.ToString());
                                    break;
                                case FileType.CB:
                                    // Spreads one 32-bit word over 32 LEDs, with bit i going to
                                    // cell i. Example: a value of 5 lights cells 0 and 2. For i =
                                    // 31, the mask 1 << 31 is negative but still selects the top
                                    // bit.
                                    for (int i = 0; i < 32; i++)
                                    {
                                        registerGridCB.SetValue(i, (file.Value & (1 << i)) != 0);
                                    }
                                    break;
                                case FileType.GBIN:
                                    for (int i = 0; i < 32; i++)
                                    {
                                        registerGridGBIN.SetValue(i, (file.Value & (1 << i)) != 0);
                                    }
                                    break;
                            }
                        }
                    }

                    //For the Receive LED, we need to eat packets to make it visually noticeable.
                    // With instances, we can have hundreds of packets a second, we cannot pump all of them.
                    if (LEDReceive.State)
                        receiveLEDFlickerLife = 2;
                });
            }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Empties the EtherCAT data and all four register grids on the UI thread. It is used when
        /// no project with an EtherCAT spec is available.
        /// </summary>
        public void ClearPLCData()
        {
            try
            {
                this.SafeInvoke(() =>
                {
                    ecatNetworkControl.ClearPLCData();
                    registerGridCW.ClearRegisterValues();
                    registerGridCB.ClearRegisterValues();
                    registerGridGBIN.ClearRegisterValues();
                    registerGridGREG.ClearRegisterValues();
                });
            }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// On a right click, sets the list's context menu before it opens. A row maps to the
        /// instance at the same position in the project's instance library, which is the order the
        /// rows were built in. An empty spot or no session gives an empty menu.
        /// </summary>
        private void listviewInstances_MouseDown(object sender, MouseEventArgs e)
        {
            ListViewHitTestInfo info = listviewInstances.HitTest(e.X, e.Y);
            if (e.Button == MouseButtons.Right)
            {
                if (info.Item != null && Session.Get(out var session))
                {
                    var project = session.Device.Project ;
                    if (project is not null && info.Item.Index < project.InstanceLibrary.AllInstances.Length)
                    {
                        var instance = project.InstanceLibrary[info.Item.Index];
                        listviewInstances.ContextMenuStrip = new InstanceContextMenu(project, instance, true);
                    }
                    else
                    {
                        // Without a usable project, or when the row lies beyond the library, the
                        // user is told and the previous menu is left unchanged.
                        IDE.NotifyUser(NotifyType.ERROR_MISC, "Connected Device does not contain a valid project. Please download a project to the device.");
                    }
                }
                else
                {
                    listviewInstances.ContextMenuStrip = new ContextMenuStrip();
                }
            }
        }

        /// <summary>
        /// A left double-click on the focused row finds the instance's component in the interlock
        /// editor by name. It then opens that component's context menu at the click point in screen
        /// coordinates.
        /// </summary>
        private void listviewInstances_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ListViewItem item = listviewInstances.FocusedItem;
                if (item != null && item.Bounds.Contains(e.Location))
                {
                    int index = listviewInstances.FocusedItem.Index;
                    // NUL characters are removed from the cell texts before they are compared or
                    // used as a name.
                    if (listviewInstances.Items[index].SubItems[1].Text.Replace("\0", string.Empty) != "--")
                    {
                        // Display the interlock for the view device
                        string instanceName = listviewInstances.Items[index].SubItems[0].Text.Replace("\0", string.Empty);
                        // Returns null when the editor window or the component is not found, and
                        // then nothing is shown.
                        var control = IDE.GetInterlockEditorWindow()?.GetInstanceComponent(instanceName);
                        if (control != null)
                        {
                            control.ContextMenu.Show(listviewInstances.PointToScreen(new Point(e.X, e.Y)));
                        }
                    }
                }
            }
        }

        private void regTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Moves keyboard focus to the newly selected tab page.
            regTabControl.SelectedTab?.Focus();
            ActiveControl = regTabControl.SelectedTab;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (LEDReceive.State)
            {
                // Uses a post-decrement check, so the LED turns off on the tick that finds the
                // counter already at 0.
                if (receiveLEDFlickerLife-- == 0)
                    LEDReceive.State = false;
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Opens the help topic for this window.
            IDE.ShowHelp("19_DeviceStatusWindow.htm");
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribes here too, so a view that is disposed without being closed stops
            // receiving static events.
            OnClosing(null);
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a fixed top info panel with a 7-row by 4-column table over a tab control with
        /// Processes, EtherCAT, 3G/OCTO, CB/CW and GBIN/GREG pages. It sets the grid cell counts
        /// (CW 100, CB 32, GREG 20, GBIN 25), starts the 10 ms timer and connects the UI event
        /// handlers.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MasterStatusView));
            scrollMarker = new Label();
            imageList = new ImageList(components);
            toolTip1 = new ToolTip(components);
            timer1 = new System.Windows.Forms.Timer(components);
            splitContainer1 = new SplitContainer();
            globalStatusPanel = new Panel();
            label13 = new Label();
            button1 = new Button();
            tableLayoutPanel1 = new TableLayoutPanel();
            labelRungsExecuted = new Label();
            label12 = new Label();
            label1 = new Label();
            label4 = new Label();
            label2 = new Label();
            label3 = new Label();
            label6 = new Label();
            deviceIPLabel = new Label();
            deviceTimestampLabel = new Label();
            deviceChecksumLabel = new Label();
            label5 = new Label();
            deviceFirmwareLabel = new Label();
            deviceBootloaderLabel = new Label();
            projectLabel = new Label();
            label15 = new Label();
            labelLadderFreq = new Label();
            label11 = new Label();
            LEDReceive = new LEDControl();
            label19 = new Label();
            ledGateway = new LEDControl();
            label7 = new Label();
            LEDRun = new LEDControl();
            onlineStatusLabel = new Label();
            LEDOffline = new LEDControl();
            regTabControl = new TabControl();
            tabPageProcesses = new TabPage();
            listviewInstances = new ListView();
            columnInstanceName = new ColumnHeader();
            columnInstanceStatus = new ColumnHeader();
            columnInstanceDevices = new ColumnHeader();
            columnLadderName = new ColumnHeader();
            columnPeriod = new ColumnHeader();
            tabPageECAT = new TabPage();
            ecatNetworkControl = new ECATNetworkControl();
            tabPageJALDANIX = new TabPage();
            flowLayoutJALDANIX = new FlowLayoutPanel();
            tabPageCBCW = new TabPage();
            panel1 = new Panel();
            label14 = new Label();
            registerGridCW = new RegisterGrid();
            label9 = new Label();
            label18 = new Label();
            registerGridCB = new LEDGrid();
            tabPageGREG = new TabPage();
            panel2 = new Panel();
            registerGridGREG = new RegisterGrid();
            label10 = new Label();
            label17 = new Label();
            label8 = new Label();
            registerGridGBIN = new LEDGrid();
            ((ISupportInitialize)splitContainer1).BeginInit();
            splitContainer1.Panel1.SuspendLayout();
            splitContainer1.Panel2.SuspendLayout();
            splitContainer1.SuspendLayout();
            globalStatusPanel.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            regTabControl.SuspendLayout();
            tabPageProcesses.SuspendLayout();
            tabPageECAT.SuspendLayout();
            tabPageJALDANIX.SuspendLayout();
            tabPageCBCW.SuspendLayout();
            panel1.SuspendLayout();
            tabPageGREG.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();
            // 
            // scrollMarker
            // 
            scrollMarker.AutoSize = true;
            scrollMarker.Location = new Point(431, 850);
            scrollMarker.Margin = new Padding(4, 0, 4, 0);
            scrollMarker.Name = "scrollMarker";
            scrollMarker.Size = new Size(0, 13);
            scrollMarker.TabIndex = 2;
            // 
            // imageList
            // 
            imageList.ColorDepth = ColorDepth.Depth8Bit;
            imageList.ImageSize = new Size(32, 32);
            imageList.TransparentColor = Color.Transparent;
            // 
            // timer1
            // 
            timer1.Enabled = true;
            timer1.Interval = 10;
            timer1.Tick += timer1_Tick;
            // 
            // splitContainer1
            // 
            splitContainer1.BackColor = SystemColors.Control;
            splitContainer1.BorderStyle = BorderStyle.Fixed3D;
            splitContainer1.Dock = DockStyle.Fill;
            splitContainer1.FixedPanel = FixedPanel.Panel1;
            splitContainer1.IsSplitterFixed = true;
            splitContainer1.Location = new Point(0, 0);
            splitContainer1.Margin = new Padding(0);
            splitContainer1.Name = "splitContainer1";
            splitContainer1.Orientation = Orientation.Horizontal;
            splitContainer1.Panel1.Controls.Add(globalStatusPanel);
            splitContainer1.Panel1MinSize = 35;
            splitContainer1.Panel2.Controls.Add(regTabControl);
            splitContainer1.Size = new Size(398, 746);
            splitContainer1.SplitterDistance = 145;
            splitContainer1.SplitterWidth = 7;
            splitContainer1.TabIndex = 19;
            // 
            // globalStatusPanel
            // 
            globalStatusPanel.BackColor = Color.FromArgb(10, 64, 84);
            globalStatusPanel.BorderStyle = BorderStyle.Fixed3D;
            globalStatusPanel.Controls.Add(label13);
            globalStatusPanel.Controls.Add(button1);
            globalStatusPanel.Controls.Add(tableLayoutPanel1);
            globalStatusPanel.Dock = DockStyle.Fill;
            globalStatusPanel.Font = new Font("OCR A Extended", 10f, FontStyle.Regular, GraphicsUnit.Point, 0);
            globalStatusPanel.ForeColor = Color.Lime;
            globalStatusPanel.Location = new Point(0, 0);
            globalStatusPanel.Margin = new Padding(4);
            globalStatusPanel.Name = "globalStatusPanel";
            globalStatusPanel.Size = new Size(394, 141);
            globalStatusPanel.TabIndex = 8;
            // 
            // label13
            // 
            label13.AutoSize = true;
            label13.Font = new Font("OCR A Extended", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
            label13.Location = new Point(4, 0);
            label13.Margin = new Padding(4, 0, 4, 0);
            label13.Name = "label13";
            label13.Size = new Size(129, 17);
            label13.TabIndex = 28;
            label13.Text = "Device Info";
            // 
            // button1
            // 
            button1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            button1.BackgroundImage = (Image)resources.GetObject("button1.BackgroundImage");
            button1.BackgroundImageLayout = ImageLayout.Zoom;
            button1.FlatAppearance.MouseOverBackColor = SystemColors.Highlight;
            button1.FlatStyle = FlatStyle.Flat;
            button1.ForeColor = Color.FromArgb(10, 64, 84);
            button1.Location = new Point(364, 1);
            button1.Name = "button1";
            button1.Size = new Size(24, 23);
            button1.TabIndex = 31;
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 4;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20f));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 31f));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 31f));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 18f));
            tableLayoutPanel1.Controls.Add(labelRungsExecuted, 3, 6);
            tableLayoutPanel1.Controls.Add(label12, 0, 6);
            tableLayoutPanel1.Controls.Add(label1, 0, 1);
            tableLayoutPanel1.Controls.Add(label4, 0, 2);
            tableLayoutPanel1.Controls.Add(label2, 0, 3);
            tableLayoutPanel1.Controls.Add(label3, 0, 4);
            tableLayoutPanel1.Controls.Add(label6, 0, 5);
            tableLayoutPanel1.Controls.Add(deviceIPLabel, 1, 1);
            tableLayoutPanel1.Controls.Add(deviceTimestampLabel, 1, 6);
            tableLayoutPanel1.Controls.Add(deviceChecksumLabel, 1, 5);
            tableLayoutPanel1.Controls.Add(label5, 2, 6);
            tableLayoutPanel1.Controls.Add(deviceFirmwareLabel, 1, 2);
            tableLayoutPanel1.Controls.Add(deviceBootloaderLabel, 1, 3);
            tableLayoutPanel1.Controls.Add(projectLabel, 1, 4);
            tableLayoutPanel1.Controls.Add(label15, 2, 5);
            tableLayoutPanel1.Controls.Add(labelLadderFreq, 3, 5);
            tableLayoutPanel1.Controls.Add(label11, 2, 4);
            tableLayoutPanel1.Controls.Add(LEDReceive, 3, 4);
            tableLayoutPanel1.Controls.Add(label19, 2, 3);
            tableLayoutPanel1.Controls.Add(ledGateway, 3, 3);
            tableLayoutPanel1.Controls.Add(label7, 2, 2);
            tableLayoutPanel1.Controls.Add(LEDRun, 3, 2);
            tableLayoutPanel1.Controls.Add(onlineStatusLabel, 2, 1);
            tableLayoutPanel1.Controls.Add(LEDOffline, 3, 1);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 7;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
            tableLayoutPanel1.Size = new Size(390, 137);
            tableLayoutPanel1.TabIndex = 34;
            // 
            // labelRungsExecuted
            // 
            labelRungsExecuted.AutoSize = true;
            labelRungsExecuted.Dock = DockStyle.Fill;
            labelRungsExecuted.Font = new Font("OCR A Extended", 10f, FontStyle.Regular, GraphicsUnit.Point, 0);
            labelRungsExecuted.Location = new Point(322, 120);
            labelRungsExecuted.Margin = new Padding(4, 0, 4, 0);
            labelRungsExecuted.Name = "labelRungsExecuted";
            labelRungsExecuted.Size = new Size(64, 20);
            labelRungsExecuted.TabIndex = 35;
            labelRungsExecuted.Text = "--";
            // 
            // label12
            // 
            label12.AutoSize = true;
            label12.Dock = DockStyle.Fill;
            label12.Font = new Font("OCR A Extended", 10f, FontStyle.Underline);
            label12.Location = new Point(4, 120);
            label12.Margin = new Padding(4, 0, 4, 0);
            label12.Name = "label12";
            label12.Size = new Size(70, 20);
            label12.TabIndex = 34;
            label12.Text = "DL Time";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Dock = DockStyle.Fill;
            label1.Font = new Font("OCR A Extended", 10f, FontStyle.Underline);
            label1.Location = new Point(4, 20);
            label1.Margin = new Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new Size(70, 20);
            label1.TabIndex = 0;
            label1.Text = "IP Addr";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Dock = DockStyle.Fill;
            label4.Font = new Font("OCR A Extended", 10f, FontStyle.Underline);
            label4.Location = new Point(4, 40);
            label4.Margin = new Padding(4, 0, 4, 0);
            label4.Name = "label4";
            label4.Size = new Size(70, 20);
            label4.TabIndex = 3;
            label4.Text = "FW Ver";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Dock = DockStyle.Fill;
            label2.Font = new Font("OCR A Extended", 10f, FontStyle.Underline);
            label2.Location = new Point(4, 60);
            label2.Margin = new Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new Size(70, 20);
            label2.TabIndex = 3;
            label2.Text = "BL Ver";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Dock = DockStyle.Fill;
            label3.Font = new Font("OCR A Extended", 10f, FontStyle.Underline);
            label3.Location = new Point(4, 80);
            label3.Margin = new Padding(4, 0, 4, 0);
            label3.Name = "label3";
            label3.Size = new Size(70, 20);
            label3.TabIndex = 2;
            label3.Text = "Project";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Dock = DockStyle.Fill;
            label6.Font = new Font("OCR A Extended", 10f, FontStyle.Underline);
            label6.Location = new Point(4, 100);
            label6.Margin = new Padding(4, 0, 4, 0);
            label6.Name = "label6";
            label6.Size = new Size(70, 20);
            label6.TabIndex = 5;
            label6.Text = "Checksum";
            // 
            // deviceIPLabel
            // 
            deviceIPLabel.AutoSize = true;
            deviceIPLabel.Dock = DockStyle.Fill;
            deviceIPLabel.Font = new Font("OCR A Extended", 10f, FontStyle.Regular, GraphicsUnit.Point, 0);
            deviceIPLabel.Location = new Point(82, 20);
            deviceIPLabel.Margin = new Padding(4, 0, 4, 0);
            deviceIPLabel.Name = "deviceIPLabel";
            deviceIPLabel.Size = new Size(112, 20);
            deviceIPLabel.TabIndex = 17;
            deviceIPLabel.Text = "--";
            // 
            // deviceTimestampLabel
            // 
            deviceTimestampLabel.AutoSize = true;
            deviceTimestampLabel.Dock = DockStyle.Fill;
            deviceTimestampLabel.Font = new Font("OCR A Extended", 10f, FontStyle.Regular, GraphicsUnit.Point, 0);
            deviceTimestampLabel.Location = new Point(82, 120);
            deviceTimestampLabel.Margin = new Padding(4, 0, 4, 0);
            deviceTimestampLabel.Name = "deviceTimestampLabel";
            deviceTimestampLabel.Size = new Size(112, 20);
            deviceTimestampLabel.TabIndex = 20;
            deviceTimestampLabel.Text = "--";
            // 
            // deviceChecksumLabel
            // 
            deviceChecksumLabel.AutoSize = true;
            deviceChecksumLabel.Dock = DockStyle.Fill;
            deviceChecksumLabel.Font = new Font("OCR A Extended", 10f, FontStyle.Regular, GraphicsUnit.Point, 0);
            deviceChecksumLabel.Location = new Point(82, 100);
            deviceChecksumLabel.Margin = new Padding(4, 0, 4, 0);
            deviceChecksumLabel.Name = "deviceChecksumLabel";
            deviceChecksumLabel.Size = new Size(112, 20);
            deviceChecksumLabel.TabIndex = 21;
            deviceChecksumLabel.Text = "--";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Dock = DockStyle.Fill;
            label5.Font = new Font("OCR A Extended", 10f, FontStyle.Underline);
            label5.Location = new Point(202, 120);
            label5.Margin = new Padding(4, 0, 4, 0);
            label5.Name = "label5";
            label5.Size = new Size(112, 20);
            label5.TabIndex = 4;
            label5.Text = "Rungs/Scan";
            // 
            // deviceFirmwareLabel
            // 
            deviceFirmwareLabel.AutoSize = true;
            deviceFirmwareLabel.Dock = DockStyle.Fill;
            deviceFirmwareLabel.Font = new Font("OCR A Extended", 10f, FontStyle.Regular, GraphicsUnit.Point, 0);
            deviceFirmwareLabel.Location = new Point(82, 40);
            deviceFirmwareLabel.Margin = new Padding(4, 0, 4, 0);
            deviceFirmwareLabel.Name = "deviceFirmwareLabel";
            deviceFirmwareLabel.Size = new Size(112, 20);
            deviceFirmwareLabel.TabIndex = 19;
            deviceFirmwareLabel.Text = "--";
            // 
            // deviceBootloaderLabel
            // 
            deviceBootloaderLabel.AutoSize = true;
            deviceBootloaderLabel.Dock = DockStyle.Fill;
            deviceBootloaderLabel.Font = new Font("OCR A Extended", 10f, FontStyle.Regular, GraphicsUnit.Point, 0);
            deviceBootloaderLabel.Location = new Point(82, 60);
            deviceBootloaderLabel.Margin = new Padding(4, 0, 4, 0);
            deviceBootloaderLabel.Name = "deviceBootloaderLabel";
            deviceBootloaderLabel.Size = new Size(112, 20);
            deviceBootloaderLabel.TabIndex = 19;
            deviceBootloaderLabel.Text = "--";
            // 
            // projectLabel
            // 
            projectLabel.AutoSize = true;
            projectLabel.Dock = DockStyle.Fill;
            projectLabel.Font = new Font("OCR A Extended", 10f, FontStyle.Regular, GraphicsUnit.Point, 0);
            projectLabel.Location = new Point(82, 80);
            projectLabel.Margin = new Padding(4, 0, 4, 0);
            projectLabel.Name = "projectLabel";
            projectLabel.Size = new Size(112, 20);
            projectLabel.TabIndex = 18;
            projectLabel.Text = "--";
            // 
            // label15
            // 
            label15.AutoSize = true;
            label15.Dock = DockStyle.Fill;
            label15.Font = new Font("OCR A Extended", 10f, FontStyle.Underline);
            label15.Location = new Point(202, 100);
            label15.Margin = new Padding(4, 0, 4, 0);
            label15.Name = "label15";
            label15.Size = new Size(112, 20);
            label15.TabIndex = 33;
            label15.Text = "Ladder Freq";
            // 
            // labelLadderFreq
            // 
            labelLadderFreq.AutoSize = true;
            labelLadderFreq.Dock = DockStyle.Fill;
            labelLadderFreq.Font = new Font("OCR A Extended", 10f, FontStyle.Regular, GraphicsUnit.Point, 0);
            labelLadderFreq.Location = new Point(322, 100);
            labelLadderFreq.Margin = new Padding(4, 0, 4, 0);
            labelLadderFreq.Name = "labelLadderFreq";
            labelLadderFreq.Size = new Size(64, 20);
            labelLadderFreq.TabIndex = 32;
            labelLadderFreq.Text = "--";
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Dock = DockStyle.Fill;
            label11.Font = new Font("OCR A Extended", 10f, FontStyle.Underline);
            label11.Location = new Point(202, 80);
            label11.Margin = new Padding(4, 0, 4, 0);
            label11.Name = "label11";
            label11.Size = new Size(112, 20);
            label11.TabIndex = 10;
            label11.Text = "Rx";
            // 
            // LEDReceive
            // 
            LEDReceive.ActiveColor = Color.Lime;
            LEDReceive.BackColor = Color.FromArgb(10, 64, 84);
            LEDReceive.ForeColor = Color.Lime;
            LEDReceive.InactiveColor = Color.DarkSlateGray;
            LEDReceive.Location = new Point(322, 84);
            LEDReceive.Margin = new Padding(4);
            LEDReceive.Name = "LEDReceive";
            LEDReceive.Shape = LED.DrawShape.Square;
            LEDReceive.Size = new Size(17, 12);
            LEDReceive.State = false;
            LEDReceive.TabIndex = 15;
            // 
            // label19
            // 
            label19.AutoSize = true;
            label19.Dock = DockStyle.Fill;
            label19.Font = new Font("OCR A Extended", 10f, FontStyle.Underline);
            label19.Location = new Point(202, 60);
            label19.Margin = new Padding(4, 0, 4, 0);
            label19.Name = "label19";
            label19.Size = new Size(112, 20);
            label19.TabIndex = 29;
            label19.Text = "Gateway";
            // 
            // ledGateway
            // 
            ledGateway.ActiveColor = Color.Lime;
            ledGateway.BackColor = Color.FromArgb(10, 64, 84);
            ledGateway.ForeColor = Color.Lime;
            ledGateway.InactiveColor = Color.DarkSlateGray;
            ledGateway.Location = new Point(322, 64);
            ledGateway.Margin = new Padding(4);
            ledGateway.Name = "ledGateway";
            ledGateway.Shape = LED.DrawShape.Square;
            ledGateway.Size = new Size(17, 12);
            ledGateway.State = false;
            ledGateway.TabIndex = 30;
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Dock = DockStyle.Fill;
            label7.Font = new Font("OCR A Extended", 10f, FontStyle.Underline);
            label7.Location = new Point(202, 40);
            label7.Margin = new Padding(4, 0, 4, 0);
            label7.Name = "label7";
            label7.Size = new Size(112, 20);
            label7.TabIndex = 6;
            label7.Text = "Run";
            // 
            // LEDRun
            // 
            LEDRun.ActiveColor = Color.Lime;
            LEDRun.BackColor = Color.FromArgb(10, 64, 84);
            LEDRun.ForeColor = Color.Lime;
            LEDRun.InactiveColor = Color.DarkSlateGray;
            LEDRun.Location = new Point(322, 44);
            LEDRun.Margin = new Padding(4);
            LEDRun.Name = "LEDRun";
            LEDRun.Shape = LED.DrawShape.Square;
            LEDRun.Size = new Size(17, 12);
            LEDRun.State = false;
            LEDRun.TabIndex = 11;
            // 
            // onlineStatusLabel
            // 
            onlineStatusLabel.AutoSize = true;
            onlineStatusLabel.Dock = DockStyle.Fill;
            onlineStatusLabel.Font = new Font("OCR A Extended", 10f, FontStyle.Underline);
            onlineStatusLabel.Location = new Point(202, 20);
            onlineStatusLabel.Margin = new Padding(4, 0, 4, 0);
            onlineStatusLabel.Name = "onlineStatusLabel";
            onlineStatusLabel.Size = new Size(112, 20);
            onlineStatusLabel.TabIndex = 8;
            onlineStatusLabel.Text = "Offline";
            // 
            // LEDOffline
            // 
            LEDOffline.ActiveColor = Color.Lime;
            LEDOffline.BackColor = Color.FromArgb(10, 64, 84);
            LEDOffline.ForeColor = Color.Cyan;
            LEDOffline.InactiveColor = Color.DarkSlateGray;
            LEDOffline.Location = new Point(322, 24);
            LEDOffline.Margin = new Padding(4);
            LEDOffline.Name = "LEDOffline";
            LEDOffline.Shape = LED.DrawShape.Square;
            LEDOffline.Size = new Size(17, 12);
            LEDOffline.State = false;
            LEDOffline.TabIndex = 13;
            // 
            // regTabControl
            // 
            regTabControl.Controls.Add(tabPageProcesses);
            regTabControl.Controls.Add(tabPageECAT);
            regTabControl.Controls.Add(tabPageJALDANIX);
            regTabControl.Controls.Add(tabPageCBCW);
            regTabControl.Controls.Add(tabPageGREG);
            regTabControl.Dock = DockStyle.Fill;
            regTabControl.Font = new Font("OCR A Extended", 10f);
            regTabControl.Location = new Point(0, 0);
            regTabControl.Margin = new Padding(4);
            regTabControl.Name = "regTabControl";
            regTabControl.Padding = new Point(0, 0);
            regTabControl.SelectedIndex = 0;
            regTabControl.Size = new Size(394, 590);
            regTabControl.TabIndex = 5;
            regTabControl.SelectedIndexChanged += regTabControl_SelectedIndexChanged;
            // 
            // tabPageProcesses
            // 
            tabPageProcesses.AutoScroll = true;
            tabPageProcesses.BackColor = SystemColors.Control;
            tabPageProcesses.Controls.Add(listviewInstances);
            tabPageProcesses.Location = new Point(4, 23);
            tabPageProcesses.Margin = new Padding(4);
            tabPageProcesses.Name = "tabPageProcesses";
            tabPageProcesses.Size = new Size(386, 563);
            tabPageProcesses.TabIndex = 7;
            tabPageProcesses.Text = "Processes";
            // 
            // listviewInstances
            // 
            listviewInstances.BackColor = Color.White;
            listviewInstances.BorderStyle = BorderStyle.FixedSingle;
            listviewInstances.Columns.AddRange(new ColumnHeader[] { columnInstanceName, columnInstanceStatus, columnInstanceDevices, columnLadderName, columnPeriod });
            listviewInstances.Dock = DockStyle.Fill;
            listviewInstances.Font = new Font("Courier New", 9f, FontStyle.Bold);
            listviewInstances.FullRowSelect = true;
            listviewInstances.GridLines = true;
            listviewInstances.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            listviewInstances.Location = new Point(0, 0);
            listviewInstances.Margin = new Padding(4);
            listviewInstances.Name = "listviewInstances";
            listviewInstances.Size = new Size(386, 563);
            listviewInstances.TabIndex = 0;
            listviewInstances.UseCompatibleStateImageBehavior = false;
            listviewInstances.View = View.Details;
            listviewInstances.MouseDoubleClick += listviewInstances_MouseDoubleClick;
            listviewInstances.MouseDown += listviewInstances_MouseDown;
            // 
            // columnInstanceName
            // 
            columnInstanceName.Text = "Instance";
            columnInstanceName.Width = 100;
            // 
            // columnInstanceStatus
            // 
            columnInstanceStatus.Text = "Status";
            columnInstanceStatus.Width = 80;
            // 
            // columnInstanceDevices
            // 
            columnInstanceDevices.Text = "Mapped Devices";
            columnInstanceDevices.Width = 120;
            // 
            // columnLadderName
            // 
            columnLadderName.Text = "Ladder";
            // 
            // columnPeriod
            // 
            columnPeriod.Text = "Time";
            // 
            // tabPageECAT
            // 
            tabPageECAT.BackColor = Color.FromArgb(10, 64, 84);
            tabPageECAT.Controls.Add(ecatNetworkControl);
            tabPageECAT.Location = new Point(4, 23);
            tabPageECAT.Margin = new Padding(4);
            tabPageECAT.Name = "tabPageECAT";
            tabPageECAT.Padding = new Padding(4);
            tabPageECAT.Size = new Size(192, 73);
            tabPageECAT.TabIndex = 6;
            tabPageECAT.Text = "EtherCAT";
            // 
            // ecatNetworkControl
            // 
            ecatNetworkControl.BackColor = SystemColors.Control;
            ecatNetworkControl.Dock = DockStyle.Fill;
            ecatNetworkControl.Location = new Point(4, 4);
            ecatNetworkControl.Margin = new Padding(0);
            ecatNetworkControl.Name = "ecatNetworkControl";
            ecatNetworkControl.Size = new Size(184, 65);
            ecatNetworkControl.TabIndex = 0;
            // 
            // tabPageJALDANIX
            // 
            tabPageJALDANIX.Controls.Add(flowLayoutJALDANIX);
            tabPageJALDANIX.Location = new Point(4, 23);
            tabPageJALDANIX.Name = "tabPageJALDANIX";
            tabPageJALDANIX.Padding = new Padding(3);
            tabPageJALDANIX.Size = new Size(192, 73);
            tabPageJALDANIX.TabIndex = 9;
            tabPageJALDANIX.Text = "3G/OCTO";
            tabPageJALDANIX.UseVisualStyleBackColor = true;
            // 
            // flowLayoutJALDANIX
            // 
            flowLayoutJALDANIX.AutoScroll = true;
            flowLayoutJALDANIX.BackColor = Color.Black;
            flowLayoutJALDANIX.BorderStyle = BorderStyle.FixedSingle;
            flowLayoutJALDANIX.Dock = DockStyle.Fill;
            flowLayoutJALDANIX.Location = new Point(3, 3);
            flowLayoutJALDANIX.Name = "flowLayoutJALDANIX";
            flowLayoutJALDANIX.Size = new Size(186, 67);
            flowLayoutJALDANIX.TabIndex = 0;
            // 
            // tabPageCBCW
            // 
            tabPageCBCW.BackColor = Color.FromArgb(10, 64, 84);
            tabPageCBCW.BorderStyle = BorderStyle.Fixed3D;
            tabPageCBCW.Controls.Add(panel1);
            tabPageCBCW.Location = new Point(4, 23);
            tabPageCBCW.Margin = new Padding(4);
            tabPageCBCW.Name = "tabPageCBCW";
            tabPageCBCW.Size = new Size(386, 563);
            tabPageCBCW.TabIndex = 4;
            tabPageCBCW.Text = "CB/CW";
            // 
            // panel1
            // 
            panel1.AutoScroll = true;
            panel1.Controls.Add(label14);
            panel1.Controls.Add(registerGridCW);
            panel1.Controls.Add(label9);
            panel1.Controls.Add(label18);
            panel1.Controls.Add(registerGridCB);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(382, 559);
            panel1.TabIndex = 8;
            // 
            // label14
            // 
            label14.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            label14.ForeColor = Color.Yellow;
            label14.Location = new Point(5, 0);
            label14.Margin = new Padding(4, 0, 4, 0);
            label14.Name = "label14";
            label14.Size = new Size(322, 43);
            label14.TabIndex = 3;
            label14.Text = "* Click an LED or enter new value in Register Grid during monitoring";
            // 
            // registerGridCW
            // 
            registerGridCW.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            registerGridCW.BackColor = Color.FromArgb(10, 64, 84);
            registerGridCW.CellCount = 100;
            registerGridCW.ColumnCount = 5;
            registerGridCW.ColumnHeader = HeaderType.None;
            registerGridCW.ForeColor = Color.Lime;
            registerGridCW.GridPadding = new Size(30, 5);
            registerGridCW.Location = new Point(10, 193);
            registerGridCW.Margin = new Padding(5);
            registerGridCW.Name = "registerGridCW";
            registerGridCW.ReverseOrder = false;
            registerGridCW.RowHeader = HeaderType.Index;
            registerGridCW.Size = new Size(316, 416);
            registerGridCW.TabIndex = 2;
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Font = new Font("OCR A Extended", 10f, FontStyle.Bold);
            label9.ForeColor = Color.Yellow;
            label9.Location = new Point(5, 40);
            label9.Margin = new Padding(4, 0, 4, 0);
            label9.Name = "label9";
            label9.Size = new Size(115, 15);
            label9.TabIndex = 7;
            label9.Text = "Control Bits";
            // 
            // label18
            // 
            label18.AutoSize = true;
            label18.Font = new Font("OCR A Extended", 10f, FontStyle.Bold);
            label18.ForeColor = Color.Yellow;
            label18.Location = new Point(5, 173);
            label18.Margin = new Padding(4, 0, 4, 0);
            label18.Name = "label18";
            label18.Size = new Size(124, 15);
            label18.TabIndex = 5;
            label18.Text = "Control Words";
            // 
            // registerGridCB
            // 
            registerGridCB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            registerGridCB.BackColor = Color.FromArgb(10, 64, 84);
            registerGridCB.CellCount = 32;
            registerGridCB.ColumnCount = 10;
            registerGridCB.ColumnHeader = HeaderType.Index;
            registerGridCB.ForeColor = Color.Lime;
            registerGridCB.GridPadding = new Size(40, 20);
            registerGridCB.LEDActiveColor = Color.Lime;
            registerGridCB.LEDInactiveColor = Color.DarkSlateGray;
            registerGridCB.LEDSize = new Size(14, 14);
            registerGridCB.Location = new Point(8, 58);
            registerGridCB.Margin = new Padding(0);
            registerGridCB.Name = "registerGridCB";
            registerGridCB.ReverseOrder = false;
            registerGridCB.RowHeader = HeaderType.Index;
            registerGridCB.Size = new Size(319, 100);
            registerGridCB.TabIndex = 6;
            // 
            // tabPageGREG
            // 
            tabPageGREG.AutoScroll = true;
            tabPageGREG.BackColor = Color.FromArgb(10, 64, 84);
            tabPageGREG.BorderStyle = BorderStyle.Fixed3D;
            tabPageGREG.Controls.Add(panel2);
            tabPageGREG.Location = new Point(4, 23);
            tabPageGREG.Margin = new Padding(4);
            tabPageGREG.Name = "tabPageGREG";
            tabPageGREG.Size = new Size(192, 73);
            tabPageGREG.TabIndex = 8;
            tabPageGREG.Text = "GBIN/GREG";
            // 
            // panel2
            // 
            panel2.Controls.Add(registerGridGREG);
            panel2.Controls.Add(label10);
            panel2.Controls.Add(label17);
            panel2.Controls.Add(label8);
            panel2.Controls.Add(registerGridGBIN);
            panel2.Dock = DockStyle.Fill;
            panel2.Location = new Point(0, 0);
            panel2.Name = "panel2";
            panel2.Size = new Size(188, 69);
            panel2.TabIndex = 8;
            // 
            // registerGridGREG
            // 
            registerGridGREG.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            registerGridGREG.BackColor = Color.FromArgb(10, 64, 84);
            registerGridGREG.CellCount = 20;
            registerGridGREG.ColumnCount = 5;
            registerGridGREG.ColumnHeader = HeaderType.None;
            registerGridGREG.ForeColor = Color.Lime;
            registerGridGREG.GridPadding = new Size(30, 5);
            registerGridGREG.Location = new Point(10, 178);
            registerGridGREG.Margin = new Padding(5);
            registerGridGREG.Name = "registerGridGREG";
            registerGridGREG.ReverseOrder = false;
            registerGridGREG.RowHeader = HeaderType.Index;
            registerGridGREG.Size = new Size(172, 85);
            registerGridGREG.TabIndex = 3;
            // 
            // label10
            // 
            label10.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            label10.ForeColor = Color.Yellow;
            label10.Location = new Point(5, 0);
            label10.Margin = new Padding(4, 0, 4, 0);
            label10.Name = "label10";
            label10.Size = new Size(139, 40);
            label10.TabIndex = 4;
            label10.Text = "* Click an LED or enter new value in Register Grid during monitoring";
            // 
            // label17
            // 
            label17.AutoSize = true;
            label17.Font = new Font("OCR A Extended", 10f, FontStyle.Bold);
            label17.ForeColor = Color.Yellow;
            label17.Location = new Point(5, 158);
            label17.Margin = new Padding(4, 0, 4, 0);
            label17.Name = "label17";
            label17.Size = new Size(151, 15);
            label17.TabIndex = 5;
            label17.Text = "Global Registers";
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Font = new Font("OCR A Extended", 10f, FontStyle.Bold);
            label8.ForeColor = Color.Yellow;
            label8.Location = new Point(5, 40);
            label8.Margin = new Padding(4, 0, 4, 0);
            label8.Name = "label8";
            label8.Size = new Size(106, 15);
            label8.TabIndex = 7;
            label8.Text = "Global Bins";
            // 
            // registerGridGBIN
            // 
            registerGridGBIN.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            registerGridGBIN.BackColor = Color.FromArgb(10, 64, 84);
            registerGridGBIN.CellCount = 25;
            registerGridGBIN.ColumnCount = 10;
            registerGridGBIN.ColumnHeader = HeaderType.Index;
            registerGridGBIN.ForeColor = Color.Lime;
            registerGridGBIN.GridPadding = new Size(40, 20);
            registerGridGBIN.LEDActiveColor = Color.Lime;
            registerGridGBIN.LEDInactiveColor = Color.DarkSlateGray;
            registerGridGBIN.LEDSize = new Size(14, 14);
            registerGridGBIN.Location = new Point(8, 58);
            registerGridGBIN.Margin = new Padding(0);
            registerGridGBIN.Name = "registerGridGBIN";
            registerGridGBIN.ReverseOrder = false;
            registerGridGBIN.RowHeader = HeaderType.Index;
            registerGridGBIN.Size = new Size(180, 80);
            registerGridGBIN.TabIndex = 6;
            // 
            // MasterStatusView
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.Control;
            CausesValidation = false;
            ClientSize = new Size(398, 746);
            Controls.Add(splitContainer1);
            Controls.Add(scrollMarker);
            Font = new Font("Microsoft Sans Serif", 7.8f, FontStyle.Regular, GraphicsUnit.Point, 0);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(4);
            Name = "MasterStatusView";
            Text = "PLCStatusView";
            splitContainer1.Panel1.ResumeLayout(false);
            splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer1).EndInit();
            splitContainer1.ResumeLayout(false);
            globalStatusPanel.ResumeLayout(false);
            globalStatusPanel.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            regTabControl.ResumeLayout(false);
            tabPageProcesses.ResumeLayout(false);
            tabPageECAT.ResumeLayout(false);
            tabPageJALDANIX.ResumeLayout(false);
            tabPageCBCW.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            tabPageGREG.ResumeLayout(false);
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
