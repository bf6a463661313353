/*
 * Builds a dockable status view for the connected device: device info labels, Run/Gateway/Rx LEDs,
 * a list of ladder instances, EtherCAT and 3G/OCTO slave panels, and editable grids for control
 * words, control bits, global registers and global bins. Data comes in through static Session and
 * Monitor events that OnLoad subscribes and OnClosing removes, and every change to a control goes
 * through BeginInvoke or SafeInvoke. Edits the user makes in the grids go back out as
 * Session.SetFile writes. One shared view is handed out by Instance, and closing clears it so the
 * next access builds a fresh one. On connect, the project is shown before instance status, because
 * status is written into the list rows that the project update creates.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;

using Device;
using Ladder;

namespace Studio
{
    using Device;
    using Ladder;

    /// <summary>
    /// Represents the dockable view for MasterStatus.
    /// </summary>
    public class MasterStatusView : DockContent
    {
        #region Fields

        /// <summary>
        /// Backing field for Instance; OnClosing sets it to null so a closed view is not handed out
        /// again.
        /// </summary>
        private static MasterStatusView instance;

        private IContainer components;

        private Label scrollMarker;
        private Panel globalStatusPanel;
        protected TabControl regTabControl;
        private ImageList imageList;
        private ToolTip toolTip1;
        /// <summary>
        /// Guards OnLoad so the event subscriptions are added only once, even if the load runs a
        /// second time.
        /// </summary>
        private bool loaded;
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
        /// <summary>
        /// Ticks every 10 ms (set in InitializeComponent) and turns the Rx LED off a few ticks
        /// after the last PLC update.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        private Label label14;
        private TabPage tabPageECAT;
        private TabPage tabPageProcesses;
        private ListView listviewInstances;
        private ColumnHeader columnInstanceName;
        private ColumnHeader columnInstanceStatus;
        private ColumnHeader columnInstanceDevices;
        /// <summary>
        /// Shown on the EtherCAT tab; it is filled from the project's slave library and fed every
        /// status and PLC update.
        /// </summary>
        private ECATNetworkControl asiNetworkControl;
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
        /// <summary>
        /// Holds one Smart3GIOControl per mapped 3G/OCTO slot; OnMasterStatusUpdated and
        /// OnPLCUpdate cast every child to that type.
        /// </summary>
        private FlowLayoutPanel flowLayoutJALDANIX;
        private Button button1;
        private ColumnHeader columnLadderName;
        private Panel panel1;
        private Panel panel2;
        private Label labelLadderFreq;
        private Label label15;
        private TableLayoutPanel tableLayoutPanel1;
        #endregion

        #region Constructor

        /// <summary>
        /// Creates the view on first access; after OnClosing nulls the field, the next access
        /// builds a new view.
        /// </summary>
        public static MasterStatusView Instance
        {
            get { return instance ?? (instance = new MasterStatusView()); }
            private set { instance = value; }
        }

        public MasterStatusView()
        {
            InitializeComponent();
            // Binds Font to the shared view model, so a change to DefaultFont re-fonts this view.
            DataBindings.Add(new Binding("Font", UIViewModel.Instance, "DefaultFont"));

            // The two ladder icons are added only when the list is empty, so a list already filled
            // elsewhere is not duplicated.
            if (imageList.Images.Count == 0)
            {
                imageList.Images.Add(Properties.Resources.LadderFile);
                imageList.Images.Add(Properties.Resources.LadderFile__Running_);
            }

            this.Name = "";
            // Set all the default behavior.

            // Set the desired background for the view.
            this.BackColor = Color.White;

            this.DoubleBuffered = true;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Double buffering the form.
        /// </summary>
        protected override CreateParams CreateParams
        {
            // WS_EX_COMPOSITED makes Windows paint this window and all its child controls bottom
            // to top in one double-buffered pass, which keeps the many labels, LEDs and grids from
            // flickering while updates arrive every few milliseconds.
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x02000000; //Turn on WS_EX_COMPOSITED
                return cp;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Check if this is being called a second time, if so, don't run the stuff.
            if (loaded) { return; }
            // Set before any subscription so a re-entrant load cannot attach the handlers twice.
            loaded = true;

            // The hover tips for each grid cell come from the current platform's control word and
            // control bit definitions.
            registerGridCW.Tips = Platform.Current.ControlWords;
            registerGridCB.Tips = Platform.Current.ControlBits;

            regTabControl.SelectedTab = tabPageECAT;


            // Event Handlers
            registerGridCW.ViewValueChanged += OnValueChangedCW;
            registerGridCB.ViewValueChanged += OnValueChangedCB;
            registerGridGREG.ViewValueChanged += OnValueChangedGREG;
            registerGridGBIN.ViewValueChanged += OnValueChangedGBIN;

            // These events are static, so the handlers must be removed in OnClosing or the closed
            // view would keep receiving updates.
            Monitor.PLCUpdated += OnPLCUpdate;
            Session.ConnectionChanged += OnConnectionChanged;
            Session.ProjectUpdated += OnProjectStatusUpdated;
            Session.MasterUpdated += OnMasterStatusUpdated;
            Session.InstancesUpdated += OnInstanceStatusUpdated;

            // Paints the current connection state at once instead of waiting for the next event; a
            // null session takes the offline branch.
            OnConnectionChanged(Session.Instance);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Removes exactly the handlers OnLoad added. Dispose also calls this method, passing
            // null, which is harmless because the argument is never read.
            registerGridCW.ViewValueChanged -= OnValueChangedCW;
            registerGridCB.ViewValueChanged -= OnValueChangedCB;
            registerGridGREG.ViewValueChanged -= OnValueChangedGREG;
            registerGridGBIN.ViewValueChanged -= OnValueChangedGBIN;

            Monitor.PLCUpdated -= OnPLCUpdate;
            Session.ConnectionChanged -= OnConnectionChanged;
            Session.ProjectUpdated -= OnProjectStatusUpdated;
            Session.MasterUpdated -= OnMasterStatusUpdated;
            Session.InstancesUpdated -= OnInstanceStatusUpdated;

            // Lets Instance create a fresh view after this one closes.
            instance = null;

            System.Threading.Thread.Sleep(25);
        }

        /// <summary>
        /// Called when Control Words panel value entry has changed
        /// </summary>
        /// <param name="index">the index of the Control Word</param>
        /// <param name="view">the register view holding the new value of the Control Word</param>
        private void OnValueChangedCW(int index, RegisterView view)
        {
            Session session;
            if (Session.Get(out session))
            {
                int value = 0;
                // Text of the form "0x1F" is read as hex: the "0x" is dropped and "1F" gives 31.
                // "FFFFFFFF" gives -1. Plain "0x" is not long enough for this branch, fails the
                // decimal parse, and nothing is written.
                if (view.Text.Length > 2 && view.Text[0] == '0' && char.ToLower(view.Text[1]) == 'x')
                {   // convert from hex
                    if (!int.TryParse(view.Text.Substring(2),
                        NumberStyles.HexNumber,
                        CultureInfo.InvariantCulture,
                        out value))
                    {   // failed to convert hex
                        return;
                    }
                }
                else if (!int.TryParse(view.Text, out value))
                {   // failed to convert integer
                    return;
                }

                // The grid index is narrowed to a byte for the CW address and written as a signed
                // value; unparsable text never reaches this point.
                FileAddress address = new FileAddress(FileScope.Implicit, FileType.CW, (byte)index, FileAttribute.Signed);
                session.SetFile(address, value);
            }
        }

        /// <summary>
        /// Same parsing as OnValueChangedCW (hex with a 0x prefix, else decimal; bad text is
        /// ignored), but the value is written to a GREG address.
        /// </summary>
        private void OnValueChangedGREG(int index, RegisterView view)
        {
            Session session;
            if (Session.Get(out session))
            {
                int value = 0;
                if (view.Text.Length > 2 && view.Text[0] == '0' && char.ToLower(view.Text[1]) == 'x')
                {   // convert from hex
                    if (!int.TryParse(view.Text.Substring(2),
                        NumberStyles.HexNumber,
                        CultureInfo.InvariantCulture,
                        out value))
                    {   // failed to convert hex
                        return;
                    }
                }
                else if (!int.TryParse(view.Text, out value))
                {   // failed to convert integer
                    return;
                }

                FileAddress address = new FileAddress(FileScope.Implicit, FileType.GREG, (byte)index, FileAttribute.Signed);
                session.SetFile(address, value);
            }
        }

        /// <summary>
        /// Called when Control Bits panel value entry has changed
        /// </summary>
        /// <param name="index">the index of the control bit</param>
        /// <param name="value">the new state of the control bit</param>
        private void OnValueChangedCB(int index, LED value)
        {
            Session session;
            if (Session.Get(out session))
            {
                // Writes the opposite of the state the LED reports: a lit LED writes 0 and a dark
                // one writes 1.
                int newValue = value.State ? 0 : 1;
                FileAddress Address;
                // If DoTypeMapping cannot map the CB index to an address, nothing is written.
                if (FileAddress.DoTypeMapping(FileScope.Implicit, FileType.CB, (byte)index, FileAttribute.None, out Address))
                {
                    session.SetFile(Address, newValue);
                }
            }
        }

        /// <summary>
        /// Same as OnValueChangedCB, but it maps and writes a GBIN address.
        /// </summary>
        private void OnValueChangedGBIN(int index, LED value)
        {
            Session session;
            if (Session.Get(out session))
            {
                int newValue = value.State ? 0 : 1;
                FileAddress Address;
                if (FileAddress.DoTypeMapping(FileScope.Implicit, FileType.GBIN, (byte)index, FileAttribute.None, out Address))
                {
                    session.SetFile(Address, newValue);
                }
            }
        }

        /// <summary>
        /// Called when the connection to the master changes, updating the connection status.
        /// </summary>
        /// <param name="session">A session if available, or null</param>
        private void OnConnectionChanged(Session session)
        {
            // A null session means offline: grids, slave panels and 3G/OCTO controls are cleared,
            // and the labels go back to "--".
            if (session == null)
            {
                // Clear the data, offline!
                ClearPLCData();
                asiNetworkControl.ClearSlaves();
                // Runs from the end because disposing a control removes it from its parent's
                // Controls collection, which shifts the indexes of the controls after it.
                for (int i = flowLayoutJALDANIX.Controls.Count - 1; i >= 0; i--)
                {
                    flowLayoutJALDANIX.Controls[i].Dispose();
                }

                // BeginInvoke throws InvalidOperationException when the window handle does not
                // exist yet or is gone, so offline updates are dropped in that case.
                try
                {
                    BeginInvoke(new Action(() =>
                    {
                        onlineStatusLabel.Text = "Offline";
                        LEDOffline.State = false;
                        deviceIPLabel.Text = "--";
                        deviceFirmwareLabel.Text = "--";
                        deviceBootloaderLabel.Text = "--";
                    }));
                }
                catch (InvalidOperationException) { }
            }
            else
            {
                // The online branch does not catch InvalidOperationException, so it relies on the
                // handle already existing.
                BeginInvoke(new Action(() =>
                {
                    onlineStatusLabel.Text = "Online";
                    LEDOffline.State = true;
                    deviceIPLabel.Text = session.DeviceIP.ToString();
                    deviceFirmwareLabel.Text = session.DeviceInfo.FirmwareVersion;
                    deviceBootloaderLabel.Text = session.DeviceInfo.BootloaderVersion;

                    // Project first so the instance rows and their scope Tags exist before
                    // OnInstanceStatusUpdated fills the Status column.
                    OnProjectStatusUpdated(session.Project);
                    OnMasterStatusUpdated(session.Status);
                    OnInstanceStatusUpdated(session.Instances);
                }));
            }
        }

        public void OnMasterStatusUpdated(MasterStatus status)
        {
            // Refreshes the register grids and slave panels from the monitor's latest snapshot
            // before applying the new master status.
            OnPLCUpdate(Monitor.CurrentState);
            asiNetworkControl.OnStatusUpdate(status);

            // flowLayoutJALDANIX must hold only Smart3GIOControl children. Any other control type would
            // make this cast throw.
            foreach (Smart3GIOControl jaldanix in flowLayoutJALDANIX.Controls)
            {
                jaldanix.OnStatusUpdate(status);
            }

            try
            {
                // Only the Run and Gateway LEDs depend on MasterStatus directly; any other
                // exception is written to the console instead of being raised.
                this.SafeInvoke(new Action(() =>
                {
                    LEDRun.State = status.Running;
                    ledGateway.State = status.GatewayMode;
                }));
            }
            catch (InvalidOperationException) { }  //Suppress, Control may not be created yet.
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        public void OnProjectStatusUpdated(Project project)
        {
            this.SafeInvoke(() =>
            {
                // Old 3G/OCTO controls are always removed first, whether or not a new project
                // follows, using the same reverse order as the offline path.
                for (int i = flowLayoutJALDANIX.Controls.Count - 1; i >= 0; i--)
                {
                    flowLayoutJALDANIX.Controls[i].Dispose();
                }
            });

            if (project != null)
            {
                asiNetworkControl.PopulateSlaves(project.SlaveLibrary);
                OnPLCUpdate(Monitor.CurrentState);

                // Snapshot taken before the marshalled rebuild. It must contain at least
                // maxJALDANIXSlaves entries, or the indexing below throws.
                var jaldanixSlaves = project.SlaveLibrary.JALDANIXConfigs.ToList();
                this.SafeInvoke(() =>
                {
                    // Slot i is the position in JALDANIXConfigs and is passed to each control
                    // together with the slave's address.
                    for (byte i = 0; i < Platform.Current.SyncedProperties.maxJALDANIXSlaves; i++)
                    {
                        // Only slots that are mapped and have a non-zero address get a control, so
                        // unused slots leave no gap in the flow panel.
                        if (jaldanixSlaves[i].Mapped && jaldanixSlaves[i].address != 0)
                        {
                            flowLayoutJALDANIX.Controls.Add(new Smart3GIOControl(jaldanixSlaves[i].address, i));
                        }
                    }
                });
            }
            else
            {
                asiNetworkControl.ClearSlaves();
                ClearPLCData();
            }

            try
            {
                this.SafeInvoke(new Action(() =>
                {
                    // reset the list view
                    listviewInstances.Items.Clear();
                    if (project != null)
                    {
                        deviceChecksumLabel.Text = project.Checksum.ToString("X");
                        deviceTimestampLabel.Text = Device.Session.Instance?.ProjectTimestamp.ToString();
                        projectLabel.Text = project.Name;

                        // The longest ladder name sets the padding for the Ladder column. With
                        // ladders "Main" and "Conveyor", maxLen is 8 and a checksum of 0x1A2B
                        // shows as "Main     / 01A2B", since X5 pads to five hex digits.
                        int maxLen = 0;
                        foreach (LadderProgram prog in project.LadderLibrary.AllLadders)
                        {
                            maxLen = Math.Max(maxLen, prog.Name.Length);
                        }

                        // One regular-weight font is shared by all rows, so rows are not bold
                        // while the list's bold font stays on the headers.
                        Font font = new Font(listviewInstances.Font, FontStyle.Regular);
                        foreach (LadderInstance instance in project.InstanceLibrary.AllInstances)
                        {
                            // The four cells are Instance, Status, Mapped Slaves and Ladder;
                            // Status stays "--" until OnInstanceStatusUpdated writes it.
                            ListViewItem item = new ListViewItem(new string[] { "--", "--", "--", "--" }) { Font = font };
                            item.SubItems[0].Text = instance.Name;

                            // If the instance names a ladder not in the library, the Ladder cell
                            // keeps "--".
                            LadderProgram ladder = project.LadderLibrary[instance.LadderName];
                            if (ladder != null)
                            {
                                item.SubItems[3].Text = $"{instance.LadderName.PadRight(maxLen)} / {ladder.Checksum:X5}";
                            }

                            string mappings = "";
                            foreach (XMLSlaveID mapping in instance.SlaveMappings)
                            {
                                switch (mapping.Protocol)
                                {
                                    case SlaveProtocol.ASIExtended:
                                    case SlaveProtocol.ASIStandard:
                                        // Each mapping adds a trailing ", ", so an ECAT slave at 3
                                        // plus JALDANIX slot 12 reads "E3, V12, ".
                                        mappings += $"{ASIUtility.GetAddress(mapping.ID)}, ";
                                        break;
                                    case SlaveProtocol.ECAT:
                                        // For EtherCAT and 3G/OCTO mappings, the mapping ID is an
                                        // index into the slave library, and the text shows that
                                        // slave's address, not the ID.
                                        uint id = project.SlaveLibrary.ECATConfigs[mapping.ID].address;
                                        mappings += $"E{id}, ";
                                        break;
                                    case SlaveProtocol.JALDANIX:
                                        byte addr3G = project.SlaveLibrary.JALDANIXConfigs[mapping.ID].address;
                                        mappings += $"V{addr3G}, ";
                                        break;
                                }
                            }

                            // An instance with no mappings, or only mappings of other protocols,
                            // shows "--".
                            item.SubItems[2].Text = string.IsNullOrEmpty(mappings) ? "--" : mappings;
                            // The scope stored here is how OnInstanceStatusUpdated finds this
                            // row's entry in the status array.
                            item.Tag = instance.Scope;

                            listviewInstances.Items.Add(item);
                            // Resizes after every row, first to fit the content and then to fit
                            // the headers.
                            listviewInstances.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                            listviewInstances.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
                        }
                    }
                    else
                    {
                        projectLabel.Text = "--";
                        deviceChecksumLabel.Text = "--";

                        deviceTimestampLabel.Text = "--";
                    }
                }));
            }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// A null array is ignored and the Status column is left as it was.
        /// </summary>
        public void OnInstanceStatusUpdated(InstanceStatus[] statuses)
        {
            if (statuses == null) { return; }

            this.SafeInvoke(() =>
            {
                foreach (ListViewItem item in listviewInstances.Items)
                {
                    // Rows whose scope ID falls outside the array stay unchanged: with 3 statuses,
                    // a row with scope ID 4 keeps its old text.
                    if (item.Tag is FileScope scope && scope.ID < statuses.Length)
                    {
                        if (statuses[scope.ID].Running)
                        {
                            item.SubItems[1].Text = "Running";
                        }
                        else
                        {
                            item.SubItems[1].Text = "Stopped";
                        }

                        columnInstanceStatus.AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
                    }
                }
            });
        }

        /// <summary>
        /// Called when a new PLC update has been received.
        /// </summary>
        /// <param name="update">The most recent update</param>
        public void OnPLCUpdate(PLCUpdate update)
        {
            try
            {
                // Every control update runs inside one marshalled action, so the grids and panels
                // change together on the UI thread.
                this.SafeInvoke(new Action(() =>
                {
                    asiNetworkControl.OnPLCUpdate(update);

                    foreach (Smart3GIOControl jaldanix in flowLayoutJALDANIX.Controls)
                    {
                        jaldanix.OnPLCUpdate(update);
                    }

                    // Lights Rx on every update; timer1_Tick turns it off again.
                    LEDReceive.State = true;

                    // Only the implicit-scope file is shown; if there is none, the grids keep
                    // their previous values.
                    var file = update.Files[FileScope.Implicit];
                    if (file != null)
                    {
                        foreach (KeyValuePair<MonitorAddress, int> cw in file)
                        {
                            var type = cw.Key.Type;
                            var index = cw.Key.Index;
                            switch (type)
                            {
                                case FileType.CW:
                                    registerGridCW.SetValue(index, cw.Value.ToString());
                                    // Control word 60 is also shown in the Ladder Freq label at
                                    // the top of the view.
                                    if (index == 60)
                                    {
                                        labelLadderFreq.Text = $"{cw.Value}";
                                    }
                                    break;
                                case FileType.GREG:
                                    registerGridGREG.SetValue(index, cw.Value.ToString());
                                    break;
                                case FileType.CB:
                                    // One CB or GBIN word is split into 32 LEDs, bit j to cell j.
                                    // A value of 5 lights cells 0 and 2. The test is != 0 so that
                                    // bit 31 of a negative word, where % 2 gives -1, still counts
                                    // as set. The entry's own index is not used.
                                    for (int j = 0; j < 32; j++)
                                    {
                                        registerGridCB.SetValue(j, (cw.Value >> j) % 2 != 0);
                                    }
                                    break;
                                case FileType.GBIN:
                                    for (int j = 0; j < 32; j++)
                                    {
                                        registerGridGBIN.SetValue(j, (cw.Value >> j) % 2 != 0);
                                    }
                                    break;
                            }
                        }
                    }

                    if (LEDReceive.State)
                    {
                        // Gives the Rx LED a life of 2, so it stays lit for about three timer
                        // ticks after the last update.
                        receiveLEDFlickerLife = 2;
                    }
                }));
            }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Empties the four register grids and the EtherCAT panel's PLC data on the UI thread;
        /// slave lists and labels are left unchanged.
        /// </summary>
        public void ClearPLCData()
        {
            try
            {
                this.SafeInvoke(new Action(() =>
                {
                    asiNetworkControl.ClearPLCData();

                    registerGridCW.ClearRegisterValues();
                    registerGridCB.ClearRegisterValues();
                    registerGridGBIN.ClearRegisterValues();
                    registerGridGREG.ClearRegisterValues();
                }));
            }
            catch (InvalidOperationException) { }
        }
        #endregion

        #region UI Events

        /// <summary>
        /// On right-click, the context menu is rebuilt for the row under the cursor.
        /// </summary>
        private void listviewInstances_MouseDown(object sender, MouseEventArgs e)
        {
            ListViewHitTestInfo hit = listviewInstances.HitTest(e.X, e.Y);
            if (e.Button == MouseButtons.Right)
            {
                // A menu can only be built when the device is online and a project is open in the
                // editor.
                if ((hit.Item != null) && Session.Online && (FileManager.ActiveProject != null))
                {
                    // Matching checksums mean the editor's instance library is the one the device
                    // is running, so the row index can be used as the library index. This expects
                    // the rows to stay in the order OnProjectStatusUpdated added them.
                    if (Session.Instance.ProjectChecksum == FileManager.ActiveProject.Checksum)
                    {
                        listviewInstances.ContextMenuStrip = new InstanceContextMenu(FileManager.ActiveProject.InstanceLibrary,
                            FileManager.ActiveProject.InstanceLibrary[hit.Item.Index], true);
                    }
                    else
                    {
                        IDE.NotifyUser(NotifyType.ERROR_MISC, "Open project must match device. Upload from device or open matching project.");
                    }
                }
                else
                {
                    // With no row hit, or while offline, an empty strip is set so the previous
                    // row's menu does not show.
                    listviewInstances.ContextMenuStrip = new ContextMenuStrip();
                }
            }
        }

        /// <summary>
        /// Reacts only to a left double-click that lands on the focused row.
        /// </summary>
        private void listviewInstances_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && (listviewInstances.FocusedItem?.Bounds.Contains(e.Location) ?? false))
            {
                int index = listviewInstances.FocusedItem.Index;
                // Rows whose Status is still "--" have had no status reported and are ignored;
                // "\0" characters are removed before comparing and before the name lookup.
                if (listviewInstances.Items[index].SubItems[1].Text.Replace("\0", string.Empty) != "--")
                {
                    string instanceName = listviewInstances.Items[index].SubItems[0].Text.Replace("\0", string.Empty);
                    var interlockEditorWindow = IDE.GetInterlockEditorWindow();
                    // If no interlock editor window is open, or it has no component with this
                    // name, ilc is null and nothing is shown.
                    InterlockComponent ilc = interlockEditorWindow?.GetInterlockComponent(instanceName);

                    if (ilc == null)
                    {
                        return;
                    }
                    ilc.ContextMenu.Show(PointToScreen(new Point(e.X, e.Y)));
                }
            }
        }

        /// <summary>
        /// Moves keyboard focus to the page that was just selected.
        /// </summary>
        private void regTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            regTabControl.SelectedTab?.Focus();
            ActiveControl = regTabControl.SelectedTab;
        }

        /// <summary>
        /// Counts timer ticks left before the Rx LED goes dark; OnPLCUpdate resets it to 2.
        /// </summary>
        private int receiveLEDFlickerLife;

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (LEDReceive.State)
            {
                // Post-decrement checks the old value: starting from 2 the ticks see 2, then 1,
                // then 0, and the third tick turns the LED off with the count at -1. The count is
                // not touched again until the LED is lit.
                if (receiveLEDFlickerLife-- == 0)
                {
                    LEDReceive.State = false;
                }
            }
        }

        /// <summary>
        /// Opens the help topic for this window.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            IDE.ShowHelp("20_DeviceStatusWindow.htm");
        }
        #endregion

        #region Designer Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            //// Patch: ensure everything is disposed correctly
            //// when application is closed by pressing red X.
            OnClosing(null);

            // components owns the image list, tool tip and timer1, so disposing it also stops the
            // Rx LED timer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Lets DockContent release the window and its child controls.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MasterStatusView));
            this.scrollMarker = new Label();
            this.imageList = new ImageList(this.components);
            this.toolTip1 = new ToolTip(this.components);
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.splitContainer1 = new SplitContainer();
            this.globalStatusPanel = new Panel();
            this.label13 = new Label();
            this.button1 = new Button();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.label1 = new Label();
            this.label4 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label6 = new Label();
            this.label5 = new Label();
            this.deviceIPLabel = new Label();
            this.deviceTimestampLabel = new Label();
            this.deviceChecksumLabel = new Label();
            this.deviceFirmwareLabel = new Label();
            this.deviceBootloaderLabel = new Label();
            this.projectLabel = new Label();
            this.label15 = new Label();
            this.labelLadderFreq = new Label();
            this.label11 = new Label();
            this.LEDReceive = new LEDControl();
            this.label19 = new Label();
            this.ledGateway = new LEDControl();
            this.label7 = new Label();
            this.LEDRun = new LEDControl();
            this.onlineStatusLabel = new Label();
            this.LEDOffline = new LEDControl();
            this.regTabControl = new TabControl();
            this.tabPageProcesses = new TabPage();
            this.listviewInstances = new ListView();
            this.columnInstanceName = new ColumnHeader();
            this.columnInstanceStatus = new ColumnHeader();
            this.columnInstanceDevices = new ColumnHeader();
            this.columnLadderName = new ColumnHeader();
            this.tabPageECAT = new TabPage();
            this.asiNetworkControl = new ECATNetworkControl();
            this.tabPageJALDANIX = new TabPage();
            this.flowLayoutJALDANIX = new FlowLayoutPanel();
            this.tabPageCBCW = new TabPage();
            this.panel1 = new Panel();
            this.label14 = new Label();
            this.registerGridCW = new RegisterGrid();
            this.label9 = new Label();
            this.label18 = new Label();
            this.registerGridCB = new LEDGrid();
            this.tabPageGREG = new TabPage();
            this.panel2 = new Panel();
            this.registerGridGREG = new RegisterGrid();
            this.label10 = new Label();
            this.label17 = new Label();
            this.label8 = new Label();
            this.registerGridGBIN = new LEDGrid();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.globalStatusPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.regTabControl.SuspendLayout();
            this.tabPageProcesses.SuspendLayout();
            this.tabPageECAT.SuspendLayout();
            this.tabPageJALDANIX.SuspendLayout();
            this.tabPageCBCW.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabPageGREG.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // scrollMarker
            // 
            this.scrollMarker.AutoSize = true;
            this.scrollMarker.Location = new Point(431, 850);
            this.scrollMarker.Margin = new Padding(4, 0, 4, 0);
            this.scrollMarker.Name = "scrollMarker";
            this.scrollMarker.Size = new Size(0, 13);
            this.scrollMarker.TabIndex = 2;
            // 
            // imageList
            // 
            this.imageList.ColorDepth = ColorDepth.Depth8Bit;
            this.imageList.ImageSize = new Size(32, 32);
            this.imageList.TransparentColor = Color.Transparent;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 10;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = SystemColors.Control;
            this.splitContainer1.BorderStyle = BorderStyle.Fixed3D;
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.FixedPanel = FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Margin = new Padding(0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.globalStatusPanel);
            this.splitContainer1.Panel1MinSize = 35;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.regTabControl);
            this.splitContainer1.Size = new Size(398, 746);
            this.splitContainer1.SplitterDistance = 155;
            this.splitContainer1.SplitterWidth = 7;
            this.splitContainer1.TabIndex = 19;
            // 
            // globalStatusPanel
            // 
            this.globalStatusPanel.BackColor = Color.FromArgb(10, 64, 84);
            this.globalStatusPanel.BorderStyle = BorderStyle.Fixed3D;
            this.globalStatusPanel.Controls.Add(this.label13);
            this.globalStatusPanel.Controls.Add(this.button1);
            this.globalStatusPanel.Controls.Add(this.tableLayoutPanel1);
            this.globalStatusPanel.Dock = DockStyle.Fill;
            this.globalStatusPanel.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.globalStatusPanel.ForeColor = Color.Lime;
            this.globalStatusPanel.Location = new Point(0, 0);
            this.globalStatusPanel.Margin = new Padding(4);
            this.globalStatusPanel.Name = "globalStatusPanel";
            this.globalStatusPanel.Size = new Size(394, 151);
            this.globalStatusPanel.TabIndex = 8;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Font = new Font("OCR A Extended", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label13.Location = new Point(4, 0);
            this.label13.Margin = new Padding(4, 0, 4, 0);
            this.label13.Name = "label13";
            this.label13.Size = new Size(118, 17);
            this.label13.TabIndex = 28;
            this.label13.Text = "Device Info";
            // 
            // button1
            // 
            this.button1.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
            this.button1.BackgroundImage = ((Image)(resources.GetObject("button1.BackgroundImage")));
            this.button1.BackgroundImageLayout = ImageLayout.Zoom;
            this.button1.FlatAppearance.MouseOverBackColor = SystemColors.Highlight;
            this.button1.FlatStyle = FlatStyle.Flat;
            this.button1.ForeColor = Color.FromArgb(10, 64, 84);
            this.button1.Location = new Point(364, 1);
            this.button1.Name = "button1";
            this.button1.Size = new Size(24, 23);
            this.button1.TabIndex = 31;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 31F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 31F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 18F));
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.label6, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.label5, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.deviceIPLabel, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.deviceTimestampLabel, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.deviceChecksumLabel, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.deviceFirmwareLabel, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.deviceBootloaderLabel, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.projectLabel, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.label15, 2, 5);
            this.tableLayoutPanel1.Controls.Add(this.labelLadderFreq, 3, 5);
            this.tableLayoutPanel1.Controls.Add(this.label11, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.LEDReceive, 3, 4);
            this.tableLayoutPanel1.Controls.Add(this.label19, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.ledGateway, 3, 3);
            this.tableLayoutPanel1.Controls.Add(this.label7, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.LEDRun, 3, 2);
            this.tableLayoutPanel1.Controls.Add(this.onlineStatusLabel, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.LEDOffline, 3, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 7;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new Size(390, 147);
            this.tableLayoutPanel1.TabIndex = 34;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = DockStyle.Fill;
            this.label1.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(4, 23);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(70, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "IP Addr:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Dock = DockStyle.Fill;
            this.label4.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new Point(4, 46);
            this.label4.Margin = new Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new Size(70, 20);
            this.label4.TabIndex = 3;
            this.label4.Text = "FW Ver:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = DockStyle.Fill;
            this.label2.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new Point(4, 66);
            this.label2.Margin = new Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(70, 20);
            this.label2.TabIndex = 3;
            this.label2.Text = "BL Ver:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = DockStyle.Fill;
            this.label3.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new Point(4, 86);
            this.label3.Margin = new Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new Size(70, 20);
            this.label3.TabIndex = 2;
            this.label3.Text = "Project:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Dock = DockStyle.Fill;
            this.label6.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new Point(4, 106);
            this.label6.Margin = new Padding(4, 0, 4, 0);
            this.label6.Name = "label6";
            this.label6.Size = new Size(70, 20);
            this.label6.TabIndex = 5;
            this.label6.Text = "Checksum:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Dock = DockStyle.Fill;
            this.label5.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new Point(4, 126);
            this.label5.Margin = new Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new Size(70, 21);
            this.label5.TabIndex = 4;
            this.label5.Text = "DL Time:";
            // 
            // deviceIPLabel
            // 
            this.deviceIPLabel.AutoSize = true;
            this.deviceIPLabel.Dock = DockStyle.Fill;
            this.deviceIPLabel.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.deviceIPLabel.Location = new Point(82, 23);
            this.deviceIPLabel.Margin = new Padding(4, 0, 4, 0);
            this.deviceIPLabel.Name = "deviceIPLabel";
            this.deviceIPLabel.Size = new Size(112, 23);
            this.deviceIPLabel.TabIndex = 17;
            this.deviceIPLabel.Text = "--";
            // 
            // deviceTimestampLabel
            // 
            this.deviceTimestampLabel.AutoSize = true;
            this.deviceTimestampLabel.Dock = DockStyle.Fill;
            this.deviceTimestampLabel.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.deviceTimestampLabel.Location = new Point(82, 126);
            this.deviceTimestampLabel.Margin = new Padding(4, 0, 4, 0);
            this.deviceTimestampLabel.Name = "deviceTimestampLabel";
            this.deviceTimestampLabel.Size = new Size(112, 21);
            this.deviceTimestampLabel.TabIndex = 20;
            this.deviceTimestampLabel.Text = "--";
            // 
            // deviceChecksumLabel
            // 
            this.deviceChecksumLabel.AutoSize = true;
            this.deviceChecksumLabel.Dock = DockStyle.Fill;
            this.deviceChecksumLabel.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.deviceChecksumLabel.Location = new Point(82, 106);
            this.deviceChecksumLabel.Margin = new Padding(4, 0, 4, 0);
            this.deviceChecksumLabel.Name = "deviceChecksumLabel";
            this.deviceChecksumLabel.Size = new Size(112, 20);
            this.deviceChecksumLabel.TabIndex = 21;
            this.deviceChecksumLabel.Text = "--";
            // 
            // deviceFirmwareLabel
            // 
            this.deviceFirmwareLabel.AutoSize = true;
            this.deviceFirmwareLabel.Dock = DockStyle.Fill;
            this.deviceFirmwareLabel.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.deviceFirmwareLabel.Location = new Point(82, 46);
            this.deviceFirmwareLabel.Margin = new Padding(4, 0, 4, 0);
            this.deviceFirmwareLabel.Name = "deviceFirmwareLabel";
            this.deviceFirmwareLabel.Size = new Size(112, 20);
            this.deviceFirmwareLabel.TabIndex = 19;
            this.deviceFirmwareLabel.Text = "--";
            // 
            // deviceBootloaderLabel
            // 
            this.deviceBootloaderLabel.AutoSize = true;
            this.deviceBootloaderLabel.Dock = DockStyle.Fill;
            this.deviceBootloaderLabel.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.deviceBootloaderLabel.Location = new Point(82, 66);
            this.deviceBootloaderLabel.Margin = new Padding(4, 0, 4, 0);
            this.deviceBootloaderLabel.Name = "deviceBootloaderLabel";
            this.deviceBootloaderLabel.Size = new Size(112, 20);
            this.deviceBootloaderLabel.TabIndex = 19;
            this.deviceBootloaderLabel.Text = "--";
            // 
            // projectLabel
            // 
            this.projectLabel.AutoSize = true;
            this.projectLabel.Dock = DockStyle.Fill;
            this.projectLabel.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.projectLabel.Location = new Point(82, 86);
            this.projectLabel.Margin = new Padding(4, 0, 4, 0);
            this.projectLabel.Name = "projectLabel";
            this.projectLabel.Size = new Size(112, 20);
            this.projectLabel.TabIndex = 18;
            this.projectLabel.Text = "--";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Dock = DockStyle.Fill;
            this.label15.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label15.Location = new Point(202, 106);
            this.label15.Margin = new Padding(4, 0, 4, 0);
            this.label15.Name = "label15";
            this.label15.Size = new Size(112, 20);
            this.label15.TabIndex = 33;
            this.label15.Text = "Ladder Freq";
            // 
            // labelLadderFreq
            // 
            this.labelLadderFreq.AutoSize = true;
            this.labelLadderFreq.Dock = DockStyle.Fill;
            this.labelLadderFreq.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelLadderFreq.Location = new Point(322, 106);
            this.labelLadderFreq.Margin = new Padding(4, 0, 4, 0);
            this.labelLadderFreq.Name = "labelLadderFreq";
            this.labelLadderFreq.Size = new Size(64, 20);
            this.labelLadderFreq.TabIndex = 32;
            this.labelLadderFreq.Text = "--";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Dock = DockStyle.Fill;
            this.label11.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label11.Location = new Point(202, 86);
            this.label11.Margin = new Padding(4, 0, 4, 0);
            this.label11.Name = "label11";
            this.label11.Size = new Size(112, 20);
            this.label11.TabIndex = 10;
            this.label11.Text = "Rx";
            // 
            // LEDReceive
            // 
            this.LEDReceive.ActiveColor = Color.Lime;
            this.LEDReceive.BackColor = Color.FromArgb(10, 64, 84);
            this.LEDReceive.ForeColor = Color.Lime;
            this.LEDReceive.InactiveColor = Color.DarkSlateGray;
            this.LEDReceive.Location = new Point(322, 90);
            this.LEDReceive.Margin = new Padding(4);
            this.LEDReceive.Name = "LEDReceive";
            this.LEDReceive.Shape = LED.DrawShape.Square;
            this.LEDReceive.Size = new Size(17, 12);
            this.LEDReceive.State = false;
            this.LEDReceive.TabIndex = 15;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Dock = DockStyle.Fill;
            this.label19.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label19.Location = new Point(202, 66);
            this.label19.Margin = new Padding(4, 0, 4, 0);
            this.label19.Name = "label19";
            this.label19.Size = new Size(112, 20);
            this.label19.TabIndex = 29;
            this.label19.Text = "Gateway";
            // 
            // ledGateway
            // 
            this.ledGateway.ActiveColor = Color.Lime;
            this.ledGateway.BackColor = Color.FromArgb(10, 64, 84);
            this.ledGateway.ForeColor = Color.Lime;
            this.ledGateway.InactiveColor = Color.DarkSlateGray;
            this.ledGateway.Location = new Point(322, 70);
            this.ledGateway.Margin = new Padding(4);
            this.ledGateway.Name = "ledGateway";
            this.ledGateway.Shape = LED.DrawShape.Square;
            this.ledGateway.Size = new Size(17, 12);
            this.ledGateway.State = false;
            this.ledGateway.TabIndex = 30;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Dock = DockStyle.Fill;
            this.label7.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label7.Location = new Point(202, 46);
            this.label7.Margin = new Padding(4, 0, 4, 0);
            this.label7.Name = "label7";
            this.label7.Size = new Size(112, 20);
            this.label7.TabIndex = 6;
            this.label7.Text = "Run";
            // 
            // LEDRun
            // 
            this.LEDRun.ActiveColor = Color.Lime;
            this.LEDRun.BackColor = Color.FromArgb(10, 64, 84);
            this.LEDRun.ForeColor = Color.Lime;
            this.LEDRun.InactiveColor = Color.DarkSlateGray;
            this.LEDRun.Location = new Point(322, 50);
            this.LEDRun.Margin = new Padding(4);
            this.LEDRun.Name = "LEDRun";
            this.LEDRun.Shape = LED.DrawShape.Square;
            this.LEDRun.Size = new Size(17, 12);
            this.LEDRun.State = false;
            this.LEDRun.TabIndex = 11;
            // 
            // onlineStatusLabel
            // 
            this.onlineStatusLabel.AutoSize = true;
            this.onlineStatusLabel.Dock = DockStyle.Fill;
            this.onlineStatusLabel.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.onlineStatusLabel.Location = new Point(202, 23);
            this.onlineStatusLabel.Margin = new Padding(4, 0, 4, 0);
            this.onlineStatusLabel.Name = "onlineStatusLabel";
            this.onlineStatusLabel.Size = new Size(112, 23);
            this.onlineStatusLabel.TabIndex = 8;
            this.onlineStatusLabel.Text = "Offline";
            // 
            // LEDOffline
            // 
            this.LEDOffline.ActiveColor = Color.Lime;
            this.LEDOffline.BackColor = Color.FromArgb(10, 64, 84);
            this.LEDOffline.ForeColor = Color.Cyan;
            this.LEDOffline.InactiveColor = Color.DarkSlateGray;
            this.LEDOffline.Location = new Point(322, 27);
            this.LEDOffline.Margin = new Padding(4);
            this.LEDOffline.Name = "LEDOffline";
            this.LEDOffline.Shape = LED.DrawShape.Square;
            this.LEDOffline.Size = new Size(17, 15);
            this.LEDOffline.State = false;
            this.LEDOffline.TabIndex = 13;
            // 
            // regTabControl
            // 
            this.regTabControl.Controls.Add(this.tabPageProcesses);
            this.regTabControl.Controls.Add(this.tabPageECAT);
            this.regTabControl.Controls.Add(this.tabPageJALDANIX);
            this.regTabControl.Controls.Add(this.tabPageCBCW);
            this.regTabControl.Controls.Add(this.tabPageGREG);
            this.regTabControl.Dock = DockStyle.Fill;
            this.regTabControl.Font = new Font("OCR A Extended", 10F);
            this.regTabControl.Location = new Point(0, 0);
            this.regTabControl.Margin = new Padding(4);
            this.regTabControl.Name = "regTabControl";
            this.regTabControl.Padding = new Point(0, 0);
            this.regTabControl.SelectedIndex = 0;
            this.regTabControl.Size = new Size(394, 580);
            this.regTabControl.TabIndex = 5;
            this.regTabControl.SelectedIndexChanged += new EventHandler(this.regTabControl_SelectedIndexChanged);
            // 
            // tabPageProcesses
            // 
            this.tabPageProcesses.AutoScroll = true;
            this.tabPageProcesses.BackColor = SystemColors.Control;
            this.tabPageProcesses.Controls.Add(this.listviewInstances);
            this.tabPageProcesses.Location = new Point(4, 23);
            this.tabPageProcesses.Margin = new Padding(4);
            this.tabPageProcesses.Name = "tabPageProcesses";
            this.tabPageProcesses.Size = new Size(386, 553);
            this.tabPageProcesses.TabIndex = 7;
            this.tabPageProcesses.Text = "Processes";
            // 
            // listviewInstances
            // 
            this.listviewInstances.BackColor = Color.White;
            this.listviewInstances.BorderStyle = BorderStyle.FixedSingle;
            this.listviewInstances.Columns.AddRange(new ColumnHeader[] {
            this.columnInstanceName,
            this.columnInstanceStatus,
            this.columnInstanceDevices,
            this.columnLadderName});
            this.listviewInstances.Dock = DockStyle.Fill;
            this.listviewInstances.Font = new Font("Courier New", 9F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.listviewInstances.FullRowSelect = true;
            this.listviewInstances.GridLines = true;
            this.listviewInstances.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.listviewInstances.Location = new Point(0, 0);
            this.listviewInstances.Margin = new Padding(4);
            this.listviewInstances.Name = "listviewInstances";
            this.listviewInstances.Size = new Size(386, 553);
            this.listviewInstances.TabIndex = 0;
            this.listviewInstances.UseCompatibleStateImageBehavior = false;
            this.listviewInstances.View = View.Details;
            this.listviewInstances.MouseDoubleClick += new MouseEventHandler(this.listviewInstances_MouseDoubleClick);
            this.listviewInstances.MouseDown += new MouseEventHandler(this.listviewInstances_MouseDown);
            // 
            // columnInstanceName
            // 
            this.columnInstanceName.Text = "Instance";
            this.columnInstanceName.Width = 100;
            // 
            // columnInstanceStatus
            // 
            this.columnInstanceStatus.Text = "Status";
            this.columnInstanceStatus.Width = 80;
            // 
            // columnInstanceDevices
            // 
            this.columnInstanceDevices.Text = "Mapped Slaves";
            this.columnInstanceDevices.Width = 107;
            // 
            // columnLadderName
            // 
            this.columnLadderName.Text = "Ladder";
            // 
            // tabPageECAT
            // 
            this.tabPageECAT.BackColor = Color.FromArgb(10, 64, 84);
            this.tabPageECAT.Controls.Add(this.asiNetworkControl);
            this.tabPageECAT.Location = new Point(4, 23);
            this.tabPageECAT.Margin = new Padding(4);
            this.tabPageECAT.Name = "tabPageECAT";
            this.tabPageECAT.Padding = new Padding(4);
            this.tabPageECAT.Size = new Size(192, 73);
            this.tabPageECAT.TabIndex = 6;
            this.tabPageECAT.Text = "EtherCAT";
            // 
            // asiNetworkControl
            // 
            this.asiNetworkControl.BackColor = SystemColors.Control;
            this.asiNetworkControl.Dock = DockStyle.Fill;
            this.asiNetworkControl.Location = new Point(4, 4);
            this.asiNetworkControl.Margin = new Padding(0);
            this.asiNetworkControl.Name = "asiNetworkControl";
            this.asiNetworkControl.Size = new Size(184, 65);
            this.asiNetworkControl.TabIndex = 0;
            // 
            // tabPageJALDANIX
            // 
            this.tabPageJALDANIX.Controls.Add(this.flowLayoutJALDANIX);
            this.tabPageJALDANIX.Location = new Point(4, 23);
            this.tabPageJALDANIX.Name = "tabPageJALDANIX";
            this.tabPageJALDANIX.Padding = new Padding(3);
            this.tabPageJALDANIX.Size = new Size(192, 73);
            this.tabPageJALDANIX.TabIndex = 9;
            this.tabPageJALDANIX.Text = "3G/OCTO";
            this.tabPageJALDANIX.UseVisualStyleBackColor = true;
            // 
            // flowLayoutJALDANIX
            // 
            this.flowLayoutJALDANIX.AutoScroll = true;
            this.flowLayoutJALDANIX.BackColor = Color.Black;
            this.flowLayoutJALDANIX.BorderStyle = BorderStyle.FixedSingle;
            this.flowLayoutJALDANIX.Dock = DockStyle.Fill;
            this.flowLayoutJALDANIX.Location = new Point(3, 3);
            this.flowLayoutJALDANIX.Name = "flowLayoutJALDANIX";
            this.flowLayoutJALDANIX.Size = new Size(186, 67);
            this.flowLayoutJALDANIX.TabIndex = 0;
            // 
            // tabPageCBCW
            // 
            this.tabPageCBCW.BackColor = Color.FromArgb(10, 64, 84);
            this.tabPageCBCW.BorderStyle = BorderStyle.Fixed3D;
            this.tabPageCBCW.Controls.Add(this.panel1);
            this.tabPageCBCW.Location = new Point(4, 23);
            this.tabPageCBCW.Margin = new Padding(4);
            this.tabPageCBCW.Name = "tabPageCBCW";
            this.tabPageCBCW.Size = new Size(386, 553);
            this.tabPageCBCW.TabIndex = 4;
            this.tabPageCBCW.Text = "CB/CW";
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.label14);
            this.panel1.Controls.Add(this.registerGridCW);
            this.panel1.Controls.Add(this.label9);
            this.panel1.Controls.Add(this.label18);
            this.panel1.Controls.Add(this.registerGridCB);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(382, 549);
            this.panel1.TabIndex = 8;
            // 
            // label14
            // 
            this.label14.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.label14.ForeColor = Color.Yellow;
            this.label14.Location = new Point(5, 0);
            this.label14.Margin = new Padding(4, 0, 4, 0);
            this.label14.Name = "label14";
            this.label14.Size = new Size(375, 43);
            this.label14.TabIndex = 3;
            this.label14.Text = "* Click an LED or enter new value in Register Grid during monitoring";
            // 
            // registerGridCW
            // 
            this.registerGridCW.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.registerGridCW.BackColor = Color.FromArgb(10, 64, 84);
            this.registerGridCW.CellCount = 85;
            this.registerGridCW.ColumnCount = 5;
            this.registerGridCW.ColumnHeader = HeaderType.None;
            this.registerGridCW.ForeColor = Color.Lime;
            this.registerGridCW.GridPadding = new Size(30, 5);
            this.registerGridCW.Location = new Point(10, 178);
            this.registerGridCW.Margin = new Padding(5);
            this.registerGridCW.Name = "registerGridCW";
            this.registerGridCW.ReverseOrder = false;
            this.registerGridCW.RowHeader = HeaderType.Index;
            this.registerGridCW.Size = new Size(367, 345);
            this.registerGridCW.TabIndex = 2;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Font = new Font("OCR A Extended", 10F, FontStyle.Bold);
            this.label9.ForeColor = Color.Yellow;
            this.label9.Location = new Point(5, 40);
            this.label9.Margin = new Padding(4, 0, 4, 0);
            this.label9.Name = "label9";
            this.label9.Size = new Size(115, 15);
            this.label9.TabIndex = 7;
            this.label9.Text = "Control Bits";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Font = new Font("OCR A Extended", 10F, FontStyle.Bold);
            this.label18.ForeColor = Color.Yellow;
            this.label18.Location = new Point(5, 158);
            this.label18.Margin = new Padding(4, 0, 4, 0);
            this.label18.Name = "label18";
            this.label18.Size = new Size(124, 15);
            this.label18.TabIndex = 5;
            this.label18.Text = "Control Words";
            // 
            // registerGridCB
            // 
            this.registerGridCB.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.registerGridCB.BackColor = Color.FromArgb(10, 64, 84);
            this.registerGridCB.CellCount = 25;
            this.registerGridCB.ColumnCount = 10;
            this.registerGridCB.ColumnHeader = HeaderType.Index;
            this.registerGridCB.ForeColor = Color.Lime;
            this.registerGridCB.GridPadding = new Size(40, 20);
            this.registerGridCB.LEDActiveColor = Color.Lime;
            this.registerGridCB.LEDInactiveColor = Color.DarkSlateGray;
            this.registerGridCB.LEDSize = new Size(14, 14);
            this.registerGridCB.Location = new Point(8, 58);
            this.registerGridCB.Margin = new Padding(0);
            this.registerGridCB.Name = "registerGridCB";
            this.registerGridCB.ReverseOrder = false;
            this.registerGridCB.RowHeader = HeaderType.Index;
            this.registerGridCB.Size = new Size(373, 80);
            this.registerGridCB.TabIndex = 6;
            // 
            // tabPageGREG
            // 
            this.tabPageGREG.AutoScroll = true;
            this.tabPageGREG.BackColor = Color.FromArgb(10, 64, 84);
            this.tabPageGREG.BorderStyle = BorderStyle.Fixed3D;
            this.tabPageGREG.Controls.Add(this.panel2);
            this.tabPageGREG.Location = new Point(4, 23);
            this.tabPageGREG.Margin = new Padding(4);
            this.tabPageGREG.Name = "tabPageGREG";
            this.tabPageGREG.Size = new Size(386, 553);
            this.tabPageGREG.TabIndex = 8;
            this.tabPageGREG.Text = "GBIN/GREG";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.registerGridGREG);
            this.panel2.Controls.Add(this.label10);
            this.panel2.Controls.Add(this.label17);
            this.panel2.Controls.Add(this.label8);
            this.panel2.Controls.Add(this.registerGridGBIN);
            this.panel2.Dock = DockStyle.Fill;
            this.panel2.Location = new Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(382, 549);
            this.panel2.TabIndex = 8;
            // 
            // registerGridGREG
            // 
            this.registerGridGREG.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.registerGridGREG.BackColor = Color.FromArgb(10, 64, 84);
            this.registerGridGREG.CellCount = 20;
            this.registerGridGREG.ColumnCount = 5;
            this.registerGridGREG.ColumnHeader = HeaderType.None;
            this.registerGridGREG.ForeColor = Color.Lime;
            this.registerGridGREG.GridPadding = new Size(30, 5);
            this.registerGridGREG.Location = new Point(10, 178);
            this.registerGridGREG.Margin = new Padding(5);
            this.registerGridGREG.Name = "registerGridGREG";
            this.registerGridGREG.ReverseOrder = false;
            this.registerGridGREG.RowHeader = HeaderType.Index;
            this.registerGridGREG.Size = new Size(366, 85);
            this.registerGridGREG.TabIndex = 3;
            // 
            // label10
            // 
            this.label10.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.label10.ForeColor = Color.Yellow;
            this.label10.Location = new Point(5, 0);
            this.label10.Margin = new Padding(4, 0, 4, 0);
            this.label10.Name = "label10";
            this.label10.Size = new Size(333, 40);
            this.label10.TabIndex = 4;
            this.label10.Text = "* Click an LED or enter new value in Register Grid during monitoring";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Font = new Font("OCR A Extended", 10F, FontStyle.Bold);
            this.label17.ForeColor = Color.Yellow;
            this.label17.Location = new Point(5, 158);
            this.label17.Margin = new Padding(4, 0, 4, 0);
            this.label17.Name = "label17";
            this.label17.Size = new Size(151, 15);
            this.label17.TabIndex = 5;
            this.label17.Text = "Global Registers";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Font = new Font("OCR A Extended", 10F, FontStyle.Bold);
            this.label8.ForeColor = Color.Yellow;
            this.label8.Location = new Point(5, 40);
            this.label8.Margin = new Padding(4, 0, 4, 0);
            this.label8.Name = "label8";
            this.label8.Size = new Size(106, 15);
            this.label8.TabIndex = 7;
            this.label8.Text = "Global Bins";
            // 
            // registerGridGBIN
            // 
            this.registerGridGBIN.Anchor = ((AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
            this.registerGridGBIN.BackColor = Color.FromArgb(10, 64, 84);
            this.registerGridGBIN.CellCount = 25;
            this.registerGridGBIN.ColumnCount = 10;
            this.registerGridGBIN.ColumnHeader = HeaderType.Index;
            this.registerGridGBIN.ForeColor = Color.Lime;
            this.registerGridGBIN.GridPadding = new Size(40, 20);
            this.registerGridGBIN.LEDActiveColor = Color.Lime;
            this.registerGridGBIN.LEDInactiveColor = Color.DarkSlateGray;
            this.registerGridGBIN.LEDSize = new Size(14, 14);
            this.registerGridGBIN.Location = new Point(8, 58);
            this.registerGridGBIN.Margin = new Padding(0);
            this.registerGridGBIN.Name = "registerGridGBIN";
            this.registerGridGBIN.ReverseOrder = false;
            this.registerGridGBIN.RowHeader = HeaderType.Index;
            this.registerGridGBIN.Size = new Size(374, 80);
            this.registerGridGBIN.TabIndex = 6;
            // 
            // MasterStatusView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.CausesValidation = false;
            this.ClientSize = new Size(398, 746);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.scrollMarker);
            this.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(4);
            this.Name = "MasterStatusView";
            this.Text = "PLCStatusView";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.globalStatusPanel.ResumeLayout(false);
            this.globalStatusPanel.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.regTabControl.ResumeLayout(false);
            this.tabPageProcesses.ResumeLayout(false);
            this.tabPageECAT.ResumeLayout(false);
            this.tabPageJALDANIX.ResumeLayout(false);
            this.tabPageCBCW.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tabPageGREG.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
