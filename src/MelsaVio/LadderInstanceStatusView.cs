/*
 * Shows one ladder instance's running LED and its REG, FLT, BIN and interlock values, and sends
 * the user's edits back to the connected session. OnLoad wires the handlers once.
 * OnMonitorStateChanged enables the grids, sizes them from the program's address database and
 * pulls the current state. OnPLCUpdate moves each poll result onto the UI thread and maps monitor
 * addresses to grid cells. The edit handlers parse a cell, translate its grid index through the
 * ladder's IndexMap into a file index, and call SetFile; a connection change clears every grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MelsaVio.Device;
using MelsaVio.Ladder;

namespace MelsaVio
{
    /// <summary>
    /// Displays the state and values of registers/flags for a single LadderInstance
    /// </summary>
    public partial class LadderInstanceStatusView : LadderStatusView
    {
        /// <summary>
        /// Set once the handlers below are attached, so a repeat pass through that block cannot
        /// subscribe them twice.
        /// </summary>
        private bool eventsLoaded;
        /// <summary>
        /// Makes OnLoad's setup run only once for this control, even if the Load event fires again.
        /// </summary>
        private bool loaded;

        public LadderInstanceStatusView()
        {
            InitializeComponent();
            Dock = DockStyle.Fill;
        }

        public LadderInstanceStatusView(LadderInstance instance, LadderProgram program) : base(instance, program)
        {
            InitializeComponent();
            Dock = DockStyle.Fill;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                var cp = base.CreateParams;
                // WS_EX_COMPOSITED makes Windows paint the control and its children
                // double-buffered, which cuts flicker when many LED and register cells redraw on
                // each poll.
                cp.ExStyle |= 0x02000000; // WS_EX_COMPOSITED
                return cp;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // The designer hosts the control for layout only, so no session or monitor handlers
            // are attached there.
            if (DesignMode)
            {
                return;
            }

            if (loaded)
            {
                return;
            }

            loaded = true;

            if (!eventsLoaded)
            {
                Disposed += OnDisposed;

                // Runs the handler once before subscribing, so the grids start out cleared rather
                // than waiting for the first connection change.
                OnConnectionChanged(Session.Instance);
                Session.ConnectionChanged += OnConnectionChanged;

                registerGridREG.ViewValueChanged += OnValueChangedREG;
                registerGridFLT.ViewValueChanged += OnValueChangedFLT;
                registerGridBIN.ViewValueChanged += OnValueChangedBIN;
                registerGridXLK.ViewValueChanged += OnValueChangedXLK;
                eventsLoaded = true;

                // Applies the current monitoring state straight away, which enables or disables
                // the grids and sizes them before any change event arrives.
                OnMonitorStateChanged(Monitor.Monitoring);
                Monitor.StateChanged += OnMonitorStateChanged;
            }

            base.OnLoad(e);
        }

        private void OnDisposed(object sender, EventArgs e)
        {
            Session.ConnectionChanged -= OnConnectionChanged;
            // Detaches from Session and Monitor so their events no longer call into this control
            // after it is disposed.
            Monitor.StateChanged -= OnMonitorStateChanged;
        }

        public void OnStatusUpdate(InstanceStatus[] status)
        {
            try
            {
                // BeginInvoke throws InvalidOperationException when the window handle does not
                // exist yet; the catch below drops that update. A null status array makes the
                // comparison false, so the LED shows not running.
                BeginInvoke(() =>
                {
                    ledRunning.State = status
                        ?.ElementAtOrDefault(Instance.Scope.ID).Running == true;
                });
            }
            catch (InvalidOperationException) //ignore operations on incorrect thread
            {
            }
        }

        /// <summary>
        /// Grid cells accept edits only while monitoring is on. Turning it on also resizes the
        /// grids and fills them with the latest state.
        /// </summary>
        public void OnMonitorStateChanged(bool monitor)
        {
            BeginInvoke(() =>
            {
                foreach (Control control in tabPageBIN.Controls)
                    control.Enabled = monitor;

                foreach (Control control in tabPageFLT.Controls)
                    control.Enabled = monitor;

                foreach (Control control in tabPageREG.Controls)
                    control.Enabled = monitor;

                foreach (Control control in tabPageILK.Controls)
                    control.Enabled = monitor;

                if (monitor)
                {
                    LadderProgram program = Instance.Ladder;
                    if (program != null)
                    {
                        //Determine how many of each file type have been defined in this instance
                        LogicalAddress regLast = program.AddressDB.GetHighest(FileType.REG);
                        LogicalAddress fltLast = program.AddressDB.GetHighest(FileType.FLT);
                        LogicalAddress binLast = program.AddressDB.GetHighest(FileType.BIN);

                        int binCount = 0;
                        int regCount = 0;
                        int fltCount = 0;


                        // A count is the highest defined index plus one: if the highest REG
                        // address has index 9, the grid gets 10 cells. A file type with no
                        // addresses gets 0 cells.
                        if (binLast != null)
                            binCount = binLast.Index + 1;

                        if (regLast != null)
                            regCount = regLast.Index + 1;

                        if (fltLast != null)
                            fltCount = fltLast.Index + 1;

                        registerGridBIN.CellCount = binCount;
                        registerGridREG.CellCount = regCount;
                        registerGridFLT.CellCount = fltCount;

                        // Redraws from the monitor's last known state now instead of waiting for
                        // the next poll.
                        OnPLCUpdate(Monitor.CurrentState);
                    }
                }
            });
        }

        public void OnPLCUpdate(PLCUpdate update)
        {
            if (Instance == null)
            {
                return;
            }

            // Updates come from the poll loop; the grids draw on the UI thread, where they are
            // also rebuilt.
            if (InvokeRequired)
            {
                this.SafeBeginInvoke(() => OnPLCUpdate(update));
                return;
            }

            // Only values for this instance's scope are read. A null or empty set leaves the grids
            // as they are.
            Dictionary<MonitorAddress, int> values = update.Files[Instance.Scope];
            if (values == null || values.Count == 0)
            {
                return;
            }

            foreach (var (logical, monitorAddress) in Instance.LogicalToMonitorMap)
            {
                if (!values.TryGetValue(monitorAddress, out int value))
                    continue;

                switch (monitorAddress.Type)
                {
                    case FileType.REG:
                    {
                        registerGridREG.SetValue(logical.Index, value.ToString());
                        break;
                    }
                    case FileType.FLT:
                    {
                        // Reinterprets the 32-bit integer's bits as an IEEE single rather than
                        // converting its numeric value: 0x3F800000 is shown as 1.0000.
                        float floatValue = BitConverter.ToSingle(BitConverter.GetBytes(value), 0);
                        registerGridFLT.SetValue(logical.Index, string.Format("{0:F4}", floatValue));
                        break;
                    }
                    case FileType.BIN:
                    {
                        // The bit position comes from the ladder's BIN index map, and a logical
                        // index with no mapping is skipped. Bit index 37 tests bit 37 % 32 = 5 of
                        // the value.
                        if (!Instance.Ladder.IndexMap.TryGetValue(FileType.BIN, out var binMap) || !binMap.TryGetValue(logical.Index, out byte bitIndex))
                            continue;

                        registerGridBIN.SetValue((int)logical.Index, ((value >> (bitIndex % 32)) & 1) != 0);
                        break;
                    }
                    case FileType.XLK:
                    {
                        // IN is bit 0 and fills the first row. OUT is bit 1 and is offset by 16,
                        // which matches the grid's 16 columns, so OUT index 3 lands in cell 19.
                        switch (logical.Attribute)
                        {
                            case FileAttribute.IN:
                                registerGridXLK.SetValue((int)logical.Index, (value & 1) != 0);
                                break;

                            case FileAttribute.OUT:
                                registerGridXLK.SetValue(logical.Index + 16, (value & 2) != 0);
                                break;
                        }
                        break;
                    }
                }
            }
        }

        private void ClearStatus()
        {
            registerGridREG.ClearRegisterValues();
            registerGridFLT.ClearRegisterValues();
            registerGridBIN.ClearRegisterValues();
            registerGridXLK.ClearRegisterValues();
        }

        private void OnConnectionChanged(Session session)
        {
            ClearStatus();
        }

        private void OnValueChangedREG(int index, RegisterView view)
        {
            // With no live session the edit is dropped.
            if (!Session.Get(out var session))
                return;

            int value = 0;
            // A "0x" prefix is parsed as hex, so "0x1F" gives 31. Other text is parsed as a
            // decimal integer, and text that fails to parse is ignored.
            if (view.Text.Length > 2 && view.Text[0] == '0' && Char.ToLower(view.Text[1]) == 'x')
            {
                if (!Int32.TryParse(view.Text.AsSpan(2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out value))
                    return;
            }
            else
            {
                if (!Int32.TryParse(view.Text, out value))
                    return;
            }

            // The grid index is cast to byte to look up the file index; an index with no mapping
            // sends nothing.
            if (!Instance.Ladder.IndexMap.TryGetValue(FileType.REG, out var regMap) || !regMap.TryGetValue((byte)index, out byte fileIndex))
                return;

            var address = new IntAddress
            {
                Scope = Instance.Scope,
                Type = FileType.REG,
                Index = fileIndex
            };
            session.SetFile(address, value);
        }

        private void OnValueChangedXLK(int index, LED led)
        {
            if (!Session.Get(out var session))
                return;

            // Writes the opposite of the LED's current state, so each click toggles the bit.
            int value = led.State ? 0 : 1;
            // Every interlock cell addresses word 0, with the grid index as the bit: cell 17 (OUT
            // row, column 1) writes bit 17.
            var address = new BoolAddress
            {
                Scope = Instance.Scope,
                Type = FileType.XLK,
                Index = 0,
                BitIndex = (byte)(index % 32)
            };
            session.SetFile(address, value);
        }

        private void OnValueChangedFLT(int index, RegisterView view)
        {
            if (!Session.Get(out var session))
                return;

            // Text that float.TryParse rejects sends nothing.
            if (!float.TryParse(view.Text, out float value))
                return;

            if (!Instance.Ladder.IndexMap.TryGetValue(FileType.FLT, out var fltMap) || !fltMap.TryGetValue((byte)index, out byte fileIndex))
                return;

            var address = new FloatAddress
            {
                Scope = Instance.Scope,
                Type = FileType.FLT,
                Index = fileIndex
            };
            session.SetFile(address, value);
        }

        private void OnValueChangedBIN(int index, LED led)
        {
            if (!Session.Get(out var session))
                return;

            int value = led.State ? 0 : 1;

            if (!Instance.Ladder.IndexMap.TryGetValue(FileType.BIN, out var binMap) || !binMap.TryGetValue((byte)index, out byte fileIndex))
                return;

            // The mapped file index is split into a 32-bit word and a bit: file index 70 becomes
            // word 2, bit 6.
            var address = new BoolAddress
            {
                Scope = Instance.Scope,
                Type = FileType.BIN,
                Index = (byte)(fileIndex / 32),
                BitIndex = (byte)(fileIndex % 32)
            };
            session.SetFile(address, value);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The header button shows or hides the whole tab area.
            regTabControl.Visible = !regTabControl.Visible;
        }
    }
}
