/*
 * Shows the slaves found on an EtherCAT network in a grid and lets the user bind each one to a
 * profile in the active project's slave library. ScanNetwork fetches slave descriptions on a
 * worker task and merges them into Entries on the UI thread. PopulateTable then rebuilds the grid
 * from Entries and asks PopulateChoices to judge each row's address and profile. Profile choices
 * made in a grid cell or through the Select and Assign boxes are written into the library's
 * ECATConfigs, and the table is rebuilt. Handlers are detached while controls are refilled, so
 * that programmatic changes are not taken as user edits.
 */
using System.ComponentModel;
using System.Drawing;
using MelsaVio.Device;

namespace MelsaVio
{
    public partial class NetworkScanner : Form
    {
        /// <summary>
        /// Tracks an entry across scans: New when first seen, Old when seen again, and Removed when
        /// a later scan did not report it.
        /// </summary>
        private enum EntryState
        {
            New, Old, Removed
        }

        private class Entry
        {
            public SlaveDesc SlaveDesc { get; set; }
            public EntryState State { get; set; }

            /// <summary>
            /// A freshly created entry always starts as New, so its row is drawn bold until a later
            /// scan sees it again.
            /// </summary>
            public Entry(SlaveDesc desc)
            {
                SlaveDesc = desc;
                State = EntryState.New;
            }
        }

        /// <summary>
        /// The verdict PopulateChoices returns for a row; PopulateTable turns it into the row's
        /// background colour.
        /// </summary>
        private enum SlaveState
        {
            NoProject,
            Unnassigned,
            Conflict,
            Good,
            Zero
        }
        /// <summary>
        /// Must be set in the object initializer; its SlavesPerChannel groups entry keys into
        /// channels for the overlapping-address check.
        /// </summary>
        public required ECATSlaveProtocolSpecs ECATSpecs { get; init; }

        /// <summary>
        /// Makes OnLoad's setup run only once, even if OnLoad is called again.
        /// </summary>
        private bool loaded = false;
        /// <summary>
        /// Set while a scan is in flight, so clicks that arrive before the worker task finishes are
        /// ignored.
        /// </summary>
        private bool scanning = false;

        /// <summary>
        /// Keyed by the slave's index in the scanned description list, which is also the Position
        /// shown in the Address column.
        /// </summary>
        private Dictionary<byte, Entry> Entries { get; } = new();
        private byte? SelectedAddress { get; set; } = null;
        /// <summary>
        /// Null when nothing is selected or when the selected address has no entry, for example the
        /// 255 sentinel set by SlaveGrid_MouseDown.
        /// </summary>
        private Entry? SelectedEntry => SelectedAddress.HasValue && Entries.TryGetValue(SelectedAddress.Value, out Entry? entry) ? entry : null;

        public NetworkScanner()
        {
            InitializeComponent();
        }

        protected override void OnLoad(EventArgs e)
        {
            if (loaded)
                return;
            loaded = true;
            // The scan runs asynchronously, so the grid is still empty while the double-buffering
            // and cell-edit hooks below are attached.
            ButtonScan_Click(null, EventArgs.Empty);
            UIUtility.SetDoubleBuffered(gridSlaves, true);
            gridSlaves.CellEnter += UIUtility.DataGridClickFix;
            gridSlaves.CurrentCellDirtyStateChanged += UIUtility.OnCurrentCellDirtyStateChanged;
            gridSlaves.ClearSelection();

            if (FileManager.ActiveProject is var project && project != null)
            {
                // Tells the user which key is used to match slaves to library configs: Position +
                // 1 under physical addressing, or the alias otherwise.
                ColumnAddress.HeaderText += project.ProjectSettings.PhysicalAddressing ? " (Using Physical)" : " (Using Alias)";
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        private void PopulateTable()
        {
            // Rebuilding rows and combo items would otherwise fire these handlers, which write
            // profiles into the library and call PopulateTable again.
            gridSlaves.CellValueChanged -= SlaveGrid_CellChange;
            SelectBox.SelectedIndexChanged -= SelectBox_SelectedIndexChanged;
            AssignBox.SelectedIndexChanged -= AssignBox_SelectedIndexChanged;
            try
            {
                // Saved so the view keeps its scroll position after every row is cleared and
                // re-added.
                int firstIndex = gridSlaves.FirstDisplayedScrollingRowIndex;

                gridSlaves.Rows.Clear();
                SelectBox.Items.Clear();
                AssignBox.Items.Clear();
                // Rows follow ascending key order, so the grid matches bus position order whatever
                // order the dictionary holds entries in.
                foreach (var entry in Entries.OrderBy(x => x.Key))
                {
                    int row = gridSlaves.Rows.Add();
                    DataGridViewRow gridRow = gridSlaves.Rows[row];
                    gridRow.Cells[ColumnAddress.Index].Value = new SlaveAddressDesc { AddressAlias = entry.Value.SlaveDesc.AddressAlias, Position = entry.Key, };
                    gridRow.Cells[ColumnConfig.Index].Value = entry.Value.SlaveDesc.ModelDesc;
                    if (gridRow.Cells[ColumnProfile.Index] is DataGridViewComboBoxCell cell)
                    {
                        // SelectBox collects each distinct model once, so one pick can select
                        // every slave of that model.
                        if (!SelectBox.Items.Contains(entry.Value.SlaveDesc.ModelDesc))
                        {
                            SelectBox.Items.Add(entry.Value.SlaveDesc.ModelDesc);
                        }
                        switch (PopulateChoices(cell, entry))
                        {
                            case SlaveState.Good:
                                gridRow.DefaultCellStyle.BackColor = Color.Lime;
                                break;
                            case SlaveState.Conflict:
                                gridRow.DefaultCellStyle.BackColor = Color.Orange;
                                break;
                            case SlaveState.Zero:
                                gridRow.DefaultCellStyle.BackColor = Color.LightGray;
                                break;
                            default:
                                gridRow.DefaultCellStyle.BackColor = Color.White;
                                break;
                        };
                        // Old entries keep the grid's default font; only new and vanished slaves
                        // are marked.
                        switch (entry.Value.State)
                        {
                            case EntryState.New:
                                gridRow.DefaultCellStyle.Font = new Font(gridSlaves.Font, FontStyle.Bold);
                                break;
                            case EntryState.Removed:
                                gridRow.DefaultCellStyle.Font = new Font(gridSlaves.Font, FontStyle.Strikeout);
                                break;
                        }
                    }
                }
                if (firstIndex >= 0 && firstIndex < gridSlaves.RowCount)
                {
                    gridSlaves.FirstDisplayedScrollingRowIndex = firstIndex;
                }
            }
            finally
            {
                gridSlaves.CellValueChanged += SlaveGrid_CellChange;
                SelectBox.SelectedIndexChanged += SelectBox_SelectedIndexChanged;
                AssignBox.SelectedIndexChanged += AssignBox_SelectedIndexChanged;
                // Runs even if the rebuild throws, so the handlers are always reattached;
                // SelectBox stays disabled when no models were found.
                SelectBox.Enabled = SelectBox.Items.Count > 0;
                gridSlaves.ClearSelection();
            }
        }

        /// <summary>
        /// Resets the cell, then picks one status item and state by testing in order: address zero,
        /// address shared within the channel, no mapped config, and profile matching the slave's
        /// product and vendor. After the status item it appends every ECAT profile name so the user
        /// can choose one. Without an active project the cell gets no items and shows no drop-down.
        /// </summary>
        private SlaveState PopulateChoices(DataGridViewComboBoxCell box, KeyValuePair<byte, Entry> slave)
        {
            SlaveState state = SlaveState.Unnassigned;
            box.Value = null;
            box.Items.Clear();
            box.ReadOnly = false;
            if (FileManager.ActiveProject is var project && project != null)
            {
                // With physical addressing, key 4 gives address 5; the byte cast wraps, so key 255
                // gives 0 and falls into the invalid-address branch.
                byte address = project.ProjectSettings.PhysicalAddressing ? (byte)(slave.Key + 1) : slave.Value.SlaveDesc.AddressAlias;
                XMLECATConfig? currentECATConfig = project.SlaveLibrary.MappedECAT.FirstOrDefault(x => x.address == address);
                List<SlaveProfile> configs = new(SlaveLibrary.ECATProfiles);

                box.ReadOnly = false;
                if (address == 0)
                {
                    box.Items.Add("Invalid Address");
                    box.Value = "Invalid Address";
                    state = SlaveState.Conflict;
                    box.ReadOnly = true;
                }
                else if (Entries.Count(x => address == (project.ProjectSettings.PhysicalAddressing ? (byte)(x.Key + 1) : x.Value.SlaveDesc.AddressAlias) && x.Key / ECATSpecs.SlavesPerChannel == slave.Key / ECATSpecs.SlavesPerChannel) > 1)
                {
                    box.Items.Add("Overlapping Addresses");
                    box.Value = "Overlapping Addresses";
                    state = SlaveState.Conflict;
                    box.ReadOnly = true;
                }
                else if (currentECATConfig == null)
                {
                    box.Items.Add("Unassigned");
                    box.Value = "Unassigned";
                    state = SlaveState.Unnassigned;
                }
                else if (configs.FirstOrDefault(prof => prof.Name.Equals(currentECATConfig?.Profile)) is SlaveProfile configSpec &&
                            configSpec?.ECATProfile is ECATProfile ecatConfig &&
                            slave.Value.SlaveDesc.ProductID == ecatConfig.Eep_id &&
                            slave.Value.SlaveDesc.VendorID == ecatConfig.Eep_man)
                {
                    state = SlaveState.Good;
                    // No status item is added here; the value is the profile name, which the loop
                    // below supplies as an item.
                    box.Value = currentECATConfig.Profile;
                }
                else
                {
                    // A mapped profile that is missing or belongs to other hardware is shown with
                    // its name, so the user can see what was assigned.
                    box.Items.Add("Invalid Profile (" + currentECATConfig.Profile + ")");
                    box.Value = "Invalid Profile (" + currentECATConfig.Profile + ")";
                    state = SlaveState.Conflict;
                }
                foreach (var config in configs)
                {
                    box.Items.Add(config.Name);
                }
            }
            else
            {
                state = SlaveState.NoProject;
                box.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
            }
            return state;
        }

        private void ScanNetwork()
        {
            if (scanning)
            {
                return;
            }
            scanning = true;

            if (Session.Get(out Session? session) && session != null)
            {
                // A snapshot is taken because entries are removed during the loop. New and Old
                // entries are marked Removed until the scan reports them again, and entries
                // already Removed are dropped. So a slave missing from two scans in a row leaves
                // the grid.
                foreach (var entry in Entries.ToArray())
                {
                    switch (entry.Value.State)
                    {
                        case EntryState.New:
                        case EntryState.Old:
                            entry.Value.State = EntryState.Removed;
                            break;
                        case EntryState.Removed:
                            Entries.Remove(entry.Key);
                            break;
                    }
                }

                // The await runs off the UI thread; Invoke then waits while the UI thread merges
                // the list and redraws, so Entries and the grid are only touched there.
                _ = Task.Run(async () =>
                 {
                     try
                     {
                         var list = await session.GetSlaveDescList(1000);
                         Invoke(() =>
                         {
                             if (list != null)
                             {
                                 for (byte aliasAddress = 0; aliasAddress < list.Descriptions.Length; aliasAddress++)
                                 {
                                     SlaveDesc desc = list.Descriptions[aliasAddress];
                                     // Slots with a zero vendor ID are taken as empty and left
                                     // out, so their previous entries stay Removed.
                                     if (desc.VendorID != 0)
                                     {
                                         if (Entries.TryGetValue(aliasAddress, out Entry? value))
                                         {
                                             // A slave seen again takes the new description and
                                             // loses its Removed mark.
                                             value.State = EntryState.Old;
                                             value.SlaveDesc = desc;
                                         }
                                         else
                                         {
                                             Entries.Add(aliasAddress, new Entry(desc));
                                         }
                                     }
                                 }

                             }
                             // Runs even when no list came back, which redraws the entries just
                             // marked Removed.
                             PopulateTable();
                         });
                     }
                     finally
                     {
                         // Cleared only after Invoke has returned, so a new scan cannot start
                         // while the merge is still running.
                         scanning = false;
                     }
                 });
            }
            else
            {
                // Without a session nothing is marked or fetched, and the flag is released at
                // once.
                scanning = false;
            }
        }

        public void ButtonScan_Click(object? sender, EventArgs e)
        {
            ScanNetwork();
        }

        public void ButtonClose_Click(object? sender, EventArgs e)
        {
            Close();
        }

        public void ButtonEditProfiles_Click(object? sender, EventArgs e)
        {
            if (FileManager.ActiveProject == null)
            {
                return;
            }

            // The editor is hosted in a throwaway modal form; Save runs only after the dialog
            // closes, and the rescan then redraws every row against the edited profiles.
            using (Form form = new Form { Width = 700, Height = 500 })
            {
                SlaveProfileEditor profileEditor = new SlaveProfileEditor
                {
                    Dock = DockStyle.Fill,
                };
                profileEditor.OnLoad(FileManager.ActiveProject.SlaveLibrary);
                form.Controls.Add(profileEditor);
                form.ShowDialog();
                profileEditor.Save();
            }
            ScanNetwork();
        }

        private void SlaveGrid_MouseDown(object? sender, MouseEventArgs e)
        {
            var hit = gridSlaves.HitTest(e.X, e.Y);
            if (hit.Type == DataGridViewHitTestType.Cell)
            {
                DataGridViewRow row = gridSlaves.Rows[hit.RowIndex];
                DataGridViewCell cell = gridSlaves[hit.ColumnIndex, hit.RowIndex];
                // A right-click selects only the clicked row, so the context menu acts on that
                // row.
                if (e.Button == MouseButtons.Right)
                {
                    gridSlaves.ClearSelection();
                    row.Selected = true;
                }
                // 255 is the "no slave" sentinel that Context_OnOpening checks; it stays unless
                // the address text parses.
                SelectedAddress = 255;
                string? stringValue = row.Cells[ColumnAddress.Index].Value as string;
                if (!string.IsNullOrEmpty(stringValue))
                {
                    string lastChar = stringValue.Substring(stringValue.Length - 1);
                    // Expects a number below 32 followed by A or B. B adds 32, so "3B" gives 35
                    // and "3A" gives 3.
                    if (byte.TryParse(stringValue.Substring(0, stringValue.Length - 1), out byte value) && value < 32 && "AB".Any(x => lastChar.ToUpper().Contains(x)))
                    {
                        if (lastChar.Equals("B"))
                        {
                            value += 32;
                        }
                        SelectedAddress = value;
                        return;
                    }
                }
            }
            else
            {
                gridSlaves.ClearSelection();
            }
        }

        public void Context_ChangeAddress(object? sender, EventArgs e)
        {
        }

        public void Context_OnOpening(object? sender, CancelEventArgs e)
        {
            // Suppresses the context menu when the click did not resolve to a slave address.
            if (SelectedAddress == 255)
            {
                e.Cancel = true;
                return;
            }
        }

        public void SlaveGrid_CellChange(object? sender, DataGridViewCellEventArgs e)
        {
            // Only edits to the Profile column are acted on; the other columns are read-only.
            if (e.ColumnIndex != ColumnProfile.Index)
            {
                return;
            }
            string? profile = gridSlaves[e.ColumnIndex, e.RowIndex].Value?.ToString();
            if (string.IsNullOrEmpty(profile))
            {
                return;
            }

            if (gridSlaves[ColumnAddress.Index, e.RowIndex].Value is not SlaveAddressDesc desc)
                return;

            if (FileManager.ActiveProject is not Project project)
                return;

            byte address = project.ProjectSettings.PhysicalAddressing ? (byte)(desc.Position + 1) : desc.AddressAlias;
            // Placeholder items and out-of-range addresses are not written. The library is indexed
            // from address 1 upward, so address 0 and anything above 128 are dropped.
            if (profile.Equals("Unassigned") ||
                profile.Equals("Conflict") ||
                address == 0 ||
                address > 128)
            {
                return;
            }

            SlaveLibrary library = project.SlaveLibrary;
            if (SlaveLibrary.SlaveProfiles.ContainsKey(profile))
            {
                if (address - 1 < library.ECATConfigs.Length)
                {
                    // Address 7 writes ECATConfigs[6]; PopulateTable then redraws every row,
                    // because one assignment can change the conflict state of others.
                    library.ECATConfigs[address - 1].Profile = profile;
                    PopulateTable();
                }
            }
        }

        private void button2_Click(object? sender, EventArgs e)
        {
            IDE.GetSlaveEditor(null);
            ScanNetwork();
        }

        private void SelectBox_SelectedIndexChanged(object? sender, EventArgs e)
        {
            AssignBox.SelectedIndexChanged -= AssignBox_SelectedIndexChanged;
            try
            {
                // Selecting rows raises SelectionChanged, which rebuilds AssignBox; with its
                // handler detached, that rebuild cannot write profiles.
                if (SelectBox.Items[SelectBox.SelectedIndex] is not string text)
                {
                    return;
                }
                for (int i = 0; i < gridSlaves.RowCount; i++)
                {
                    // Selects every row whose Model equals the chosen text and clears all others.
                    gridSlaves.Rows[i].Selected = text.Equals(gridSlaves.Rows[i].Cells[ColumnConfig.Index].Value);
                }
            }
            finally
            {
                AssignBox.SelectedIndexChanged += AssignBox_SelectedIndexChanged;
            }
        }

        private void AssignBox_SelectedIndexChanged(object? sender, EventArgs e)
        {
            if (FileManager.ActiveProject is not Project project)
            {
                return;
            }
            if (string.IsNullOrEmpty(AssignBox.Text) || !SlaveLibrary.SlaveProfiles.TryGetValue(AssignBox.Text, out SlaveProfile? profile))
            {
                return;
            }

            // Writes the chosen profile to the library slot of every selected row, then redraws
            // once after the loop.
            for (int i = 0; i < gridSlaves.SelectedRows.Count; i++)
            {
                int row = gridSlaves.SelectedRows[i].Index;

                if (gridSlaves[ColumnAddress.Index, row].Value is not SlaveAddressDesc desc)
                    continue;

                SlaveLibrary library = project.SlaveLibrary;
                byte address;
                if (project.ProjectSettings.PhysicalAddressing)
                {
                    address = (byte)(desc.Position + 1);
                }
                else
                {
                    address = desc.AddressAlias;
                    // Alias 0 has no library slot; in physical mode Position + 1 is used instead,
                    // which is zero only when the byte wraps.
                    if (address == 0)
                    {
                        continue;
                    }
                }
                byte index = (byte)(address - 1);
                if (index < library.ECATConfigs.Length)
                {
                    // A cell with more than one item holds a status item plus at least one
                    // profile; a no-project cell has none and is skipped.
                    if (gridSlaves[ColumnProfile.Index, row] is DataGridViewComboBoxCell cell && cell.Items.Count > 1)
                    {
                        library.ECATConfigs[index].Profile = AssignBox.Text;
                    }
                }
            }
            PopulateTable();

        }

        private void gridSlaves_SelectionChanged(object? sender, EventArgs e)
        {
            AssignBox.SelectedIndexChanged -= AssignBox_SelectedIndexChanged;
            try
            {
                AssignBox.Items.Clear();
                if (sender is not DataGridView view)
                {
                    return;
                }

                // With full-row selection, SelectedCells repeats each row once per column, so
                // comparing models across cells still compares rows.
                if (view.SelectedCells.Count > 0)
                {
                    string? model = view.Rows[view.SelectedCells[0].RowIndex].Cells[ColumnConfig.Index].Value?.ToString();
                    for (int i = 1; i < view.SelectedCells.Count; i++)
                    {
                        string? current = view.Rows[view.SelectedCells[i].RowIndex].Cells[ColumnConfig.Index].Value?.ToString();
                        if (current != model)
                        {
                            // Assigning one profile across different models is refused by
                            // disabling the box as soon as a second model shows up.
                            AssignBox.Enabled = false;
                            return;
                        }
                    }
                    if (FileManager.ActiveProject is Project project)
                    {
                        List<SlaveProfile> configs = new(SlaveLibrary.ECATProfiles);
                        // The Assign box offers the same ECAT profile names as each row's Profile
                        // drop-down.
                        AssignBox.Items.AddRange(configs.Select(x => x.Name).ToArray());
                        AssignBox.Enabled = true;
                    }
                }
                else
                {
                    AssignBox.Enabled = false;
                }
            }
            finally
            {
                // Reattached even on the early returns, so the box responds to the next user pick.
                AssignBox.SelectedIndexChanged += AssignBox_SelectedIndexChanged;
            }
        }
    }
}
