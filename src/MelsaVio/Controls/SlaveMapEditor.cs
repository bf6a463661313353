/*
 * Lets the user pick, for each slave placeholder in the ladder program's address database, which
 * configured device it uses, and stores the choice in a per-protocol map from placeholder index to
 * slave index. OnLoad runs once: it keeps the caller's mapping list, slave library and address
 * database, adds one row per placeholder with the placeholder object as the row tag, sets the
 * picker to hold XMLSlaveConfig objects, and calls Initialize. Initialize fills each row's own
 * picker with the mapped devices of that row's scope type and selects the device already mapped.
 * OnCellChanged writes a pick back into the caller's mapping list or removes the entry when the
 * cell is cleared.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MelsaVio.Device;

namespace MelsaVio.Controls
{
    public partial class SlaveMapEditor : UserControl
    {
        bool loaded = false;
        /// <summary>
        /// Keyed by protocol, then by placeholder. After OnLoad this is the caller's own list, so
        /// edits change it directly.
        /// </summary>
        private SortedList<SlaveProtocol, SortedList<PlaceholderIndex, SlaveIndex>> slaveMappings = new SortedList<SlaveProtocol, SortedList<PlaceholderIndex, SlaveIndex>>();
        private SlaveLibrary slaveLibrary = new();
        private MelsaVio.Ladder.AddressDB addressDB = new();

        public SlaveMapEditor()
        {
            InitializeComponent();
        }

        public bool SaveRequired
        {
            get;
            set;
        }

        public void OnLoad(SortedList<SlaveProtocol, SortedList<PlaceholderIndex, SlaveIndex>> slaveMappings, SlaveLibrary slaveLibrary, MelsaVio.Ladder.LadderProgram ladderProgram)
        {
            // Later calls are ignored, so rows are not added twice.
            if (loaded)
                return;

            loaded = true;

            UIUtility.SetDoubleBuffered(slaveMapGrid, true);

            this.slaveMappings = slaveMappings;
            this.slaveLibrary = slaveLibrary;
            this.addressDB = ladderProgram.AddressDB;

            foreach (var slave in addressDB.SlavePlaceholders)
            {
                int i = slaveMapGrid.Rows.Add();
                // The header shows the placeholder type followed by ID % 16 + 1; ID 18 gives the
                // suffix 3, the same as ID 2.
                slaveMapGrid.Rows[i].HeaderCell.Value = $"{slave.Type}-{(slave.ID % 16)+1}";
                slaveMapGrid.Rows[i].Tag = slave;
            }

            columnSlave.ValueType = typeof(XMLSlaveConfig);
            columnSlave.DisplayMember = "DisplayName";
            // Cell values are the config objects themselves, shown by their DisplayName.
            columnSlave.ValueMember = "Self";
            slaveMapGrid.DataError += UIUtility.OnDataError;
            slaveMapGrid.CellClick += UIUtility.DataGridClickFix;
            slaveMapGrid.CurrentCellDirtyStateChanged += UIUtility.OnCurrentCellDirtyStateChanged;

            Initialize();

        }

        public void Initialize()
        {
            // Detached while picks are filled so that loading neither edits the mappings nor sets
            // SaveRequired.
            slaveMapGrid.CellValueChanged -= OnCellChanged;

            columnSlave.Items.Clear();

            columnSlave.Items.Add("");


            //populate available devices
            var jaldanixDevices = slaveLibrary.JALDANIXExplicitConfigs.Where(x => x.Mapped).ToArray();
            var ecatDevices = slaveLibrary.ECATConfigs.Where(x => x.Mapped).ToArray();

            //validate existing values, must be in list of connected devices
            for (int i = 0; i < slaveMapGrid.RowCount; i++)
            {
                var row = slaveMapGrid.Rows[i];
                if (row.Cells[columnSlave.Index] is DataGridViewComboBoxCell devicePicker)
                {
                    devicePicker.Items.Clear();
                    XMLSlaveConfig[]? available = null;
                    // A row gets choices only when its tag is a FileScope and its protocol already
                    // has an entry in the mappings.
                    if (row.Tag is MelsaVio.Ladder.FileScope scope && slaveMappings.TryGetValue(scope.SlaveProtocol, out var indexes))
                    {
                        available = scope.Type switch
                        {
                            MelsaVio.Ladder.ScopeType.JALDANIX => jaldanixDevices,
                            MelsaVio.Ladder.ScopeType.ECAT => ecatDevices,
                            _ => null
                        };
                        if (available is not null)
                        {
                            devicePicker.Items.AddRange(available);

                            // A stored index is read as a position in the library array; an index
                            // past its end leaves the cell empty.
                            if (indexes.TryGetValue(new PlaceholderIndex(scope.ID), out var index))
                            {
                                switch (scope.SlaveProtocol)
                                {
                                    case SlaveProtocol.JALDANIX:
                                        if (index.Index < slaveLibrary.JALDANIXExplicitConfigs.Length)
                                        {
                                            var config = slaveLibrary.JALDANIXExplicitConfigs[index.Index];
                                            row.Cells[0].Value = config;
                                        }
                                        break;
                                    case SlaveProtocol.ECAT:
                                        if (index.Index < slaveLibrary.ECATConfigs.Length)
                                        {
                                            var ecatConfig = slaveLibrary.ECATConfigs[index.Index];
                                            row.Cells[0].Value = ecatConfig;
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            }

            slaveMapGrid.CellValueChanged += OnCellChanged;
        }

        public void OnCellChanged(object? sender, DataGridViewCellEventArgs e)
        {
            // Set before any checks, so even a row that is not mapped marks the editor as changed.
            SaveRequired = true;
            var row = slaveMapGrid.Rows[e.RowIndex];
            if (row.Tag is not MelsaVio.Ladder.FileScope scope || !slaveMappings.TryGetValue(scope.SlaveProtocol, out var indexes))
                return;

            // A cleared cell removes the key. Values that
            // are not XMLSlaveConfig leave the mapping unchanged.
            if (row.Cells[0].Value is null)
            {
                indexes.Remove(new PlaceholderIndex(scope.ID));
                return;
            }
            // The picked config is also read from the open picker, for grids that keep the
            // shown text as the cell value.
            if ((row.Cells[0].Value as XMLSlaveConfig ?? (slaveMapGrid.EditingControl as ComboBox)?.SelectedItem) is XMLSlaveConfig slave)
            {
                // Stores the config's id, while Initialize reads the index back as an array
                // position, so a pick comes back after reload only when a config's id equals its
                // position.
                indexes[new PlaceholderIndex(scope.ID)] = new MelsaVio.Device.SlaveIndex()
                {
                    Index = slave.id
                };
            }
        }
    }
}
