/*
 * A tool window that scans the EtherCAT network through the shared Session, lists the supported
 * slaves with their version and mode (firmware or bootloader), and lets the user switch modes or
 * download a firmware image to selected slaves. ScanNetwork fills Entries keyed by zero-based
 * position and builds list items whose Tag holds (position, Entry); the context menu, mode
 * switching and programming all read the selection back from those Tags. Long operations run on
 * thread-pool tasks, set Busy to block further commands and window closing, and post UI changes
 * with Invoke or BeginInvoke. After a mode switch or firmware download, WaitForOp polls until the
 * slaves reach OP and then the network is rescanned.
 */
using System.ComponentModel;
using MelsaVio.Device;

namespace MelsaVio
{
    public class SlaveProgrammingWindow : Form
    {
        /// <summary>
        /// Guards OnLoad so the initial scan is started only once per window.
        /// </summary>
        private bool loaded = false;

        private IContainer components = null;
        private GroupBox grpBxAutoConnect;
        private Button btnScanNetwork;
        private ListView slaveListView;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem toolStripMenuItemFWSwitch;
        private ToolStripMenuItem toolStripMenuItemBLSwitch;
        private ToolStripMenuItem toolStripMenuItemProgram;
        private ProgressBar progressBar1;

        /// <summary>
        /// Lookup table matched by ProductCode against a slave's ProductID. Revision is the minimum
        /// version read from the slave for it to count as programmable, and a null FWSign means the
        /// device is listed but can never be programmed. Elements are nullable, so lookups compare
        /// against 0xFFFFFFFF for a null element, which keeps it from matching.
        /// </summary>
        private (string Name, ushort ProductCode, ushort Revision, Session.FirmwareSign? FWSign)?[] SupportedDevices { get; } = [
            ("GX20", 0xEC20, 269, null),
            ("ZPA",  0xEC30, 256, new Session.FirmwareSign() { Name = "GxZPA", BootSign = "##BL_SIGN##", RevSign = "GD32++EC30", DateSign = "DCO_HP+EC30", BootKey = "EC30A5A5" }),
        ];

        private Icon GX20Icon = Properties.Resources.GX20;
        private ImageList ImageList = new();
        /// <summary>
        /// Keyed by the zero-based index in the scanned description array; SDO calls address the
        /// slave as key + 1.
        /// </summary>
        private Dictionary<int, Entry> Entries { get; } = [];

        public SlaveProgrammingWindow()
        {
            InitializeComponent();
            TopMost = true;

            ImageList.Images.Add(GX20Icon);
            slaveListView.SmallImageList = ImageList;
            slaveListView.LargeImageList = ImageList;

            ShowInTaskbar = false;
        }

        protected override void OnLoad(EventArgs e)
        {
            if (loaded) return;
            loaded = true;
            MinimizeBox = false;

            // The scan runs on the thread pool so the window stays responsive; the task is not
            // awaited.
            _ = Task.Run(() => ScanNetwork());
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is refused while a scan, mode switch or download is running.
            if (Busy)
            {
                e.Cancel = true;
                return;
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Each operation saves the previous value and restores it in its finally block, so a
        /// ScanNetwork nested inside SwitchMode or a download leaves Busy true for the outer
        /// operation.
        /// </summary>
        public bool Busy { get; private set; } = false;

        private void btnScanNetwork_Click(object sender, EventArgs e)
        {
            if (Busy)
                return;

            _ = Task.Run(() => ScanNetwork());
        }

        /// <summary>
        /// Polls up to 10 times, one second apart, and returns early once no checked slave reports
        /// a state below OP. If that never happens it returns silently after the last retry.
        /// Progress is (retry + 1) / 8, so it reaches full at the eighth retry and stays clamped
        /// there; retry 3 gives 0.5.
        /// </summary>
        private async Task WaitForOp(Session session, IEnumerable<SlaveDesc> slaves)
        {
            for (int retry = 0; retry < 10; retry++)
            {
                if (session.Device.Status?.ECATStatus is ECATStatus status)
                {
                    var physical = session.Device.Project?.ProjectSettings.PhysicalAddressing ?? true;
                    // Only slaves with a nonzero VendorID are checked. With physical addressing
                    // (the default when no project is loaded) the state index is position + 1;
                    // otherwise it is AddressAlias - 1.
                    var slaveCheck = new List<int>(slaves.Select((x, i) => (x, i)).Where(t => t.x.VendorID != 0).Select(t => physical ? t.i + 1 : t.x.AddressAlias - 1));

                    if (slaveCheck.Count > 0)
                    {
                        if (!slaveCheck.Any(x => session.Device.Status?.ECATStatus?.ECATSlaveState.ElementAtOrDefault(x) is ECATState state && state < ECATState.OP))
                        {
                            UpdateProgress(0);
                            return;
                        }
                    }
                }

                UpdateProgress((retry + 1) / 8f);
                await Task.Delay(1000);
            }
        }

        /// <summary>
        /// Does nothing when no session is available. Otherwise it reads the version and mode of
        /// every supported slave with the vendor ID 0x58D, stores them in Entries and then rebuilds
        /// the list view on the UI thread.
        /// </summary>
        private async Task ScanNetwork()
        {
            if (!Session.Get(out var session))
                return;

            // Reset data
            Entries.Clear();
            // Invoke rather than BeginInvoke, so the list is empty before any new item can be
            // added.
            Invoke(() => slaveListView.Clear());

            var prevBusy = Busy;
            var completed = 0;
            var prevCursor = Cursor;

            try
            {
                Busy = true;
                BeginInvoke(() => Cursor = Cursors.WaitCursor);

                // A null result ends the scan early; the finally block still restores the cursor,
                // the progress bar and Busy.
                var slaves = await session.GetSlaveDescList(1000);
                if (slaves is null)
                    return;

                // Counts the slaves that will be read so progress can be spread over them. The
                // denominator is progressTotal + 1: with 3 devices, progress goes 1/4, 2/4, 3/4
                // and then jumps to 0.99 at the end.
                var progressTotal = slaves.Descriptions.Count(x => x.VendorID == 0x58D && SupportedDevices.Any(y => (y?.ProductCode ?? 0xFFFFFFFF) == x.ProductID));
                completed = 1;

                for (int i = 0; i < slaves.Descriptions.Length; i++)
                {
                    var desc = slaves.Descriptions[i];
                    if (desc.VendorID == 0x58D)
                    {
                        var currentDevice = SupportedDevices.FirstOrDefault(x => (x?.ProductCode ?? 0xFFFFFFFF) == desc.ProductID);
                        if (currentDevice is not null)
                        {
                            var (name, _, rev, fwInfo) = currentDevice.Value;
                            UpdateProgress(completed / (float)(progressTotal + 1));
                            completed++;

                            var versionObject = new SdoObject() { Name = "Version", Index = 0xB000, SubIndex = 0x09, Access = AccessType.Read, BitCount = 16, DataType = ECATDataType.INTEGER16 };
                            // Reads the 16-bit version from object 0xB000:09 of station i + 1,
                            // with a 500 ms timeout.
                            var (versionErrorCode, versionValue) = await session.ReadSdo((byte)(i + 1), true, versionObject, timeoutMS: 500);

                            bool currentMode = true;
                            // A slave is programmable only when its table row has a firmware
                            // signature and the version read succeeded with a value of at least
                            // Revision. GX20 rows are therefore never programmable, and a ZPA
                            // reporting 255 (below 256) is not programmable either.
                            bool programmable = (fwInfo is not null) && (versionErrorCode == 0 && versionValue >= rev);
                            if (programmable)
                            {
                                var modeObject = new SdoObject() { Name = "Firmware Mode", Index = 0xB001, SubIndex = 0x00, Access = AccessType.ReadWrite, BitCount = 8, DataType = ECATDataType.INTEGER8 };
                                var (modeErrorCode, modeValue) = await session.ReadSdo((byte)(i + 1), true, modeObject, timeoutMS: 500);

                                // Firmware mode is assumed when the slave is not programmable or
                                // the mode read fails. A read value of 1 means firmware mode, and
                                // any other value means bootloader mode.
                                currentMode = modeErrorCode != 0 || modeValue == 1;
                            }

                            // Version is stored as 0 when the version read failed.
                            Entries[i] = new Entry(desc)
                            {
                                Name = name,
                                ShortName = name.Substring(0, 1),
                                FirmwareMode = currentMode,
                                Version = versionErrorCode == 0 ? (uint)versionValue : 0,
                                Programmable = programmable,
                            };
                        }
                    }
                }

                UpdateProgress(0.99f);
                await Task.Delay(500);

                BeginInvoke(() =>
                {
                    foreach (var (slaveAlias, entry) in Entries)
                    {
                        // The first line is "P{position+1}-R{alias}". The second line is the name
                        // in firmware mode or the first letter plus "BL" in bootloader mode,
                        // followed by the high byte, a dot and the low byte as two digits. A
                        // bootloader ZPA at position 0 with alias 0 and version 0x0100 shows
                        // "P1-R0" and "ZBL-1.00". Green means programmable in firmware mode,
                        // salmon means programmable in bootloader mode, and gray means not
                        // programmable.
                        var item = new ListViewItem()
                        {
                            Text = $"P{slaveAlias + 1}-R{entry.SlaveDesc.AddressAlias}\n{(entry.FirmwareMode ? entry.Name : entry.ShortName + "BL")}-{(byte)(entry.Version >> 8)}.{entry.Version & 0xFF:D2}",
                            ImageIndex = 0,
                            Tag = (slaveAlias, entry),
                            BackColor = entry.FirmwareMode ? (entry.Programmable ? Color.LightGreen : Color.LightGray) : (entry.Programmable ? Color.LightSalmon : Color.LightGray),
                        };

                        slaveListView.Items.Add(item);
                    }
                });
            }
            finally
            {
                // Restores the cursor captured before the scan, and Busy's earlier value.
                BeginInvoke(() => Cursor = prevCursor);
                UpdateProgress(0);

                Busy = prevBusy;
            }
        }

        /// <summary>
        /// Clamps the fraction to 0..1 and converts it to a percentage. Posting with BeginInvoke
        /// lets background tasks call it without waiting for the UI thread.
        /// </summary>
        private void UpdateProgress(float value)
        {
            BeginInvoke(() =>
            {
                progressBar1.Maximum = 100;
                progressBar1.Value = (int)(Math.Clamp(value, 0, 1) * 100);
            });
        }

        /// <summary>
        /// Runs on the UI thread because it shows dialogs. Only the background task that downloads
        /// to the slaves is asynchronous.
        /// </summary>
        public void ProgramFirmware()
        {
            if (!Session.Get(out var session))
                return;

            var selected = slaveListView.SelectedItems.OfType<ListViewItem>().Select(x => x.Tag).OfType<(int Slave, Entry Entry)>().Where(x => x.Entry.Programmable).ToList();
            if (selected.Count <= 0)
                return;

            // Slaves are processed from the highest position to the lowest.
            selected = selected.OrderByDescending(x => x.Slave).ToList();

            var openFileDialog = new OpenFileDialog()
            {
                Filter = "Firmware (*.bin)|*.bin|All Files (*.*)|*.*||"
            };

            if (openFileDialog.ShowDialog() != DialogResult.OK)
                return;

            byte[]? data = null;
            try
            {
                // Any read exception leaves data null and is reported by the message below.
                data = File.ReadAllBytes(openFileDialog.FileName);
            }
            catch
            {

            }

            if (data is null)
            {
                MessageBox.Show(this, "Failed to read file. File potentially moved or open in another program.");
                return;
            }

            // Checks the file against every firmware signature in the table. On success it returns
            // the matching signature, the padded image, the version and the checksum used for the
            // download.
            var (signCheckErrorCode, signCheckMessage, fwSign, paddedData, ver, verInfo, checksum) = session.VerifyFirmware(SupportedDevices.Select(x => x?.FWSign).OfType<Session.FirmwareSign>(), data);
            if (signCheckErrorCode != 0 || fwSign is null || paddedData is null)
            {
                MessageBox.Show($"Loaded firmware is invalid:\n\n{signCheckMessage}");
                return;
            }

            var userConfirm = MessageBox.Show($"Loaded firmware\nDevice: {fwSign.Name}\nVersion: {ver}\nChecksum: {checksum:X}", "Continue?", MessageBoxButtons.OKCancel);
            if (userConfirm == DialogResult.Cancel)
                return;

            var total = selected.Count;
            var current = 0;
            string? lastFailureMessage = null;
            List<int> failures = [];

            _ = Task.Run(async () =>
            {
                var prevBusy = Busy;
                try
                {
                    Busy = true;
                    BeginInvoke(() => Cursor = Cursors.WaitCursor);

                    for (current = 0; current < total; current++)
                    {
                        var slaveData = selected[current];
                        // Slaves in firmware mode are skipped without counting as failures. Only
                        // bootloader-mode slaves receive the image.
                        if (slaveData.Entry.FirmwareMode)
                            continue;

                        var desc = slaveData.Entry.SlaveDesc;
                        if (desc.VendorID == 0x58D)
                        {
                            var currentDevice = SupportedDevices.FirstOrDefault(x => (x?.ProductCode ?? 0xFFFFFFFF) == desc.ProductID);
                            if (currentDevice is not null)
                            {
                                var (name, _, _, fwInfo) = currentDevice.Value;
                                // The image is sent only to slaves whose table signature name
                                // matches the one the file was verified against.
                                if (fwInfo is not null && fwInfo.Name == fwSign.Name)
                                {
                                    // The download reports progress through UpdateProgress, so the
                                    // bar tracks each slave in turn. Failures are recorded by
                                    // 1-based station number.
                                    var (errorCode, errorMessage) = await session.DownloadEOEFirmware((byte)(slaveData.Slave + 1), checksum, paddedData, UpdateProgress);
                                    if (errorCode != 0)
                                    {
                                        failures.Add(slaveData.Slave + 1);
                                        lastFailureMessage = errorMessage;
                                    }
                                }
                            }
                        }
                    }

                    // Invoke waits for the modal message box to be dismissed, so polling and the
                    // rescan begin only after the user acknowledges the result.
                    Invoke(() =>
                    {
                        if (failures.Count > 0)
                        {
                            // failures is non-empty here, so Aggregate always has an element to
                            // start the comma-separated list.
                            MessageBox.Show(this, "Devices failed to program. Rescanning network...\n\nDevices: " + failures.Select(x => x.ToString()).Aggregate((x, y) => x + ", " + y) + "\n\nFailure cause: " + (lastFailureMessage ?? "Unknown"));
                            return;
                        }

                        MessageBox.Show(this, "All devices programmed successfully! Rescanning network...");
                    });

                    // All selected slaves are waited on, including those skipped because they were
                    // already in firmware mode.
                    await WaitForOp(session, selected.Select(x => x.Entry.SlaveDesc));

                    await ScanNetwork();
                }
                finally
                {
                    UpdateProgress(0);

                    // The cursor is reset to Default here, not to a saved value.
                    BeginInvoke(() => Cursor = Cursors.Default);

                    Busy = prevBusy;
                }
            });
        }

        /// <summary>
        /// The whole menu is disabled while busy or when nothing is selected. Otherwise the two
        /// switch items and Program are enabled only when at least one programmable selected slave
        /// is in the mode each one needs.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            if (sender is not ContextMenuStrip cms)
                return;

            var selected = new List<(int Slave, Entry Entry)>(slaveListView.SelectedItems.OfType<ListViewItem>().Select(x => x.Tag).OfType<(int Slave, Entry Entry)>());
            if (Busy || selected.Count <= 0)
            {
                cms.Enabled = false;
                return;
            }

            cms.Enabled = true;

            bool fwAvail = false;
            bool blAvail = false;

            for (int i = 0; i < selected.Count; i++)
            {
                var (_, entry) = selected[i];

                if (entry.Programmable)
                {
                    if (entry.FirmwareMode)
                        fwAvail = true;

                    if (!entry.FirmwareMode)
                        blAvail = true;
                }
            }

            // A programmable slave in bootloader mode enables both switching to firmware and
            // programming. A programmable slave in firmware mode enables switching to bootloader.
            toolStripMenuItemFWSwitch.Enabled = blAvail;
            toolStripMenuItemBLSwitch.Enabled = fwAvail;
            toolStripMenuItemProgram.Enabled = blAvail;
        }

        /// <summary>
        /// Writes object 0xB001:00, with 1 for firmware mode and 0 for bootloader mode, to each
        /// selected slave not already in the requested mode. The write result is not checked. It
        /// then waits for the slaves to restart and rescans.
        /// </summary>
        private async Task SwitchMode(List<(int Slave, Entry Entry)> selected, bool firmwareMode)
        {
            if (selected.Count <= 0)
                return;

            selected = selected.OrderByDescending(x => x.Slave).ToList();

            if (!Session.Get(out var session))
                return;

            var total = selected.Count;
            var current = 0;

            var sdo = new SdoObject() { Name = "Firmware Mode", Index = 0xB001, SubIndex = 0x00, Access = AccessType.ReadWrite, BitCount = 8, DataType = ECATDataType.INTEGER8 };

            var prevBusy = Busy;
            try
            {
                Busy = true;
                BeginInvoke(() => Cursor = Cursors.WaitCursor);

                for (current = 0; current < total; current++)
                {
                    var slaveData = selected[current];
                    if (slaveData.Entry.FirmwareMode != firmwareMode)
                    {
                        UpdateProgress((current + 1f) / total);
                        await session.WriteSdo((byte)(slaveData.Slave + 1), true, sdo, firmwareMode ? 1 : 0);
                    }
                }

                // A fixed pause of 20 × 200 ms (4 s) before polling. Progress is (current + 1) /
                // 10, so the bar fills after 2 s and stays clamped at full.
                for (current = 0; current < 20; current++)
                {
                    await Task.Delay(200);
                    UpdateProgress((current + 1f) / 10f);
                }

                await WaitForOp(session, selected.Select(x => x.Entry.SlaveDesc));

                await ScanNetwork();
            }
            finally
            {
                BeginInvoke(() => Cursor = Cursors.Default);
                UpdateProgress(0);

                Busy = prevBusy;
            }
        }

        private void toolStripMenuItemFWSwitch_Click(object sender, EventArgs e)
        {
            if (Busy)
                return;

            // The selection is read here on the UI thread and passed as a list, because the
            // background task must not touch the ListView.
            var selected = new List<(int Slave, Entry Entry)>(slaveListView.SelectedItems.OfType<ListViewItem>().Select(x => x.Tag).OfType<(int Slave, Entry Entry)>().Where(x => x.Entry.Programmable));
            _ = Task.Run(() => SwitchMode(selected, true));
        }

        private void toolStripMenuItemBLSwitch_Click(object sender, EventArgs e)
        {
            if (Busy)
                return;

            var selected = new List<(int Slave, Entry Entry)>(slaveListView.SelectedItems.OfType<ListViewItem>().Select(x => x.Tag).OfType<(int Slave, Entry Entry)>().Where(x => x.Entry.Programmable));
            _ = Task.Run(() => SwitchMode(selected, false));
        }

        private void toolStripMenuItemProgram_Click(object sender, EventArgs e)
        {
            if (Busy)
                return;

            // Called directly rather than on a task, because ProgramFirmware shows a file dialog
            // and message boxes.
            ProgramFirmware();
        }

        private void slaveListView_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+A selects every item in the list.
            if ((Control.ModifierKeys & Keys.Control) != 0 && e.KeyCode == Keys.A)
            {
                foreach (var item in slaveListView.Items.OfType<ListViewItem>())
                {
                    item.Selected = true;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; it also wires up the click, key and menu-opening handlers used above.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            grpBxAutoConnect = new GroupBox();
            slaveListView = new ListView();
            contextMenuStrip1 = new ContextMenuStrip(components);
            toolStripMenuItemFWSwitch = new ToolStripMenuItem();
            toolStripMenuItemBLSwitch = new ToolStripMenuItem();
            toolStripMenuItemProgram = new ToolStripMenuItem();
            btnScanNetwork = new Button();
            progressBar1 = new ProgressBar();
            grpBxAutoConnect.SuspendLayout();
            contextMenuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // grpBxAutoConnect
            // 
            grpBxAutoConnect.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            grpBxAutoConnect.Controls.Add(slaveListView);
            grpBxAutoConnect.Location = new Point(16, 12);
            grpBxAutoConnect.Name = "grpBxAutoConnect";
            grpBxAutoConnect.Size = new Size(258, 313);
            grpBxAutoConnect.TabIndex = 12;
            grpBxAutoConnect.TabStop = false;
            grpBxAutoConnect.Text = "EtherCAT Devices";
            // 
            // slaveListView
            // 
            slaveListView.ContextMenuStrip = contextMenuStrip1;
            slaveListView.Dock = DockStyle.Fill;
            slaveListView.Location = new Point(3, 16);
            slaveListView.Name = "slaveListView";
            slaveListView.Size = new Size(252, 294);
            slaveListView.TabIndex = 0;
            slaveListView.UseCompatibleStateImageBehavior = false;
            slaveListView.KeyDown += slaveListView_KeyDown;
            // 
            // contextMenuStrip1
            // 
            contextMenuStrip1.Items.AddRange(new ToolStripItem[] { toolStripMenuItemFWSwitch, toolStripMenuItemBLSwitch, toolStripMenuItemProgram });
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new Size(185, 70);
            contextMenuStrip1.Opening += contextMenuStrip1_Opening;
            // 
            // toolStripMenuItemFWSwitch
            // 
            toolStripMenuItemFWSwitch.Name = "toolStripMenuItemFWSwitch";
            toolStripMenuItemFWSwitch.Size = new Size(184, 22);
            toolStripMenuItemFWSwitch.Text = "Switch To Firmware";
            toolStripMenuItemFWSwitch.Click += toolStripMenuItemFWSwitch_Click;
            // 
            // toolStripMenuItemBLSwitch
            // 
            toolStripMenuItemBLSwitch.Name = "toolStripMenuItemBLSwitch";
            toolStripMenuItemBLSwitch.Size = new Size(184, 22);
            toolStripMenuItemBLSwitch.Text = "Switch to Bootloader";
            toolStripMenuItemBLSwitch.Click += toolStripMenuItemBLSwitch_Click;
            // 
            // toolStripMenuItemProgram
            // 
            toolStripMenuItemProgram.Name = "toolStripMenuItemProgram";
            toolStripMenuItemProgram.Size = new Size(184, 22);
            toolStripMenuItemProgram.Text = "Program Firmware";
            toolStripMenuItemProgram.Click += toolStripMenuItemProgram_Click;
            // 
            // btnScanNetwork
            // 
            btnScanNetwork.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            btnScanNetwork.Location = new Point(22, 331);
            btnScanNetwork.Name = "btnScanNetwork";
            btnScanNetwork.Size = new Size(58, 23);
            btnScanNetwork.TabIndex = 12;
            btnScanNetwork.Text = "Scan";
            btnScanNetwork.UseVisualStyleBackColor = true;
            btnScanNetwork.Click += btnScanNetwork_Click;
            // 
            // progressBar1
            // 
            progressBar1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            progressBar1.Location = new Point(86, 331);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new Size(185, 23);
            progressBar1.TabIndex = 13;
            // 
            // SlaveProgrammingWindow
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(286, 370);
            Controls.Add(progressBar1);
            Controls.Add(grpBxAutoConnect);
            Controls.Add(btnScanNetwork);
            Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MinimizeBox = false;
            MinimumSize = new Size(302, 409);
            Name = "SlaveProgrammingWindow";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "EtherCAT Programmer";
            grpBxAutoConnect.ResumeLayout(false);
            contextMenuStrip1.ResumeLayout(false);
            ResumeLayout(false);
        }

        private enum EntryState
        {
            New,
            Old,
            Removed
        }

        /// <summary>
        /// One scanned slave. FirmwareMode is also true when the mode could not be read, and
        /// Version is 0 when the version read failed.
        /// </summary>
        private class Entry
        {
            public required string Name { get; set; }
            public required string ShortName { get; set; }
            public SlaveDesc SlaveDesc { get; set; }
            public bool FirmwareMode { get; set; }
            public uint Version { get; set; }
            public bool Programmable { get; set; }

            public Entry(SlaveDesc desc)
            {
                SlaveDesc = desc;
            }
        }
    }
}
