/*
 * Edits the EtherCAT slave table: one grid row per slave slot, each holding a device profile name
 * and a description that are written straight into the shared SlaveLibrary's ECATConfigs. OnLoad
 * runs once to take the project's limits and the library, create the rows with their headers and
 * bind the hide checkbox; it fills no cell values. Initialize then loads the profile list and the
 * cell values, and only after it are user edits copied back through OnCellChanged, which sets
 * SaveRequired. The clear button, the Clear column and the Delete and Backspace keys all edit
 * cells, so they reach the library by the same route.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using MelsaVio.Device;

namespace MelsaVio.Controls
{
    public partial class SlaveListEditor : ViewModel.ControlVM
    {
        private bool loaded = false;

        /// <summary>
        /// Falls back to the default specs when the project gives none.
        /// </summary>
        ECATSlaveProtocolSpecs ECATSpecs
        {
            get;
            set;
        }

        SlaveLibrary SlaveLibrary
        {
            get;
            set;
        }

        /// <summary>
        /// Set to true whenever an edit changes a library value.
        /// </summary>
        public bool SaveRequired
        {
            get;
            set;
        }

        public SlaveListEditor()
        {
            InitializeComponent();

            SlaveLibrary = new SlaveLibrary();
            ECATSpecs = ECATSlaveProtocolSpecs.Default;
        }

        public void OnLoad(Project project, SlaveLibrary slaveLibraryCopy)
        {
            // Later calls are ignored, so rows and handlers are never added twice.
            if (loaded)
                return;

            loaded = true;

            var specs = project.PlatformConfig.ECAT;
            if (specs != null)
                ECATSpecs = specs;

            SlaveLibrary = slaveLibraryCopy;

            //tools
            UIUtility.SetDoubleBuffered(slaveListGrid, true);
            slaveListGrid.CellClick += UIUtility.DataGridClickFix;
            slaveListGrid.CurrentCellDirtyStateChanged += UIUtility.OnCurrentCellDirtyStateChanged;

            //setup table
            slaveListGrid.Rows.Add((int)ECATSpecs.MaxSlaves);
            for (int channel = 0; channel < ECATSpecs.ChannelCount; channel++)
            {
                for (int slave = 0; slave < ECATSpecs.SlavesPerChannel; slave++)
                {
                    var header = slaveListGrid.Rows[((channel*ECATSpecs.SlavesPerChannel) + slave)].HeaderCell;
                    header.Value = $"{(channel==0?"":(channel+1).ToString()+"-")}{slave+1}";
                }
            }

            CreateBindings();
        }

        private void CreateBindings()
        {
            // Binds this control's HideUnmapped to checkBox1.Checked so that a change on either
            // side updates the other at once.
            DataBindings.Add(new System.Windows.Forms.Binding("HideUnmapped", checkBox1, "Checked") { DataSourceUpdateMode = System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged, ControlUpdateMode = System.Windows.Forms.ControlUpdateMode.OnPropertyChanged });
        }

        bool hideUnmapped;
        public bool HideUnmapped
        {
            get
            {
                return hideUnmapped;
            }
            set
            {
                hideUnmapped = value;
                foreach (DataGridViewRow row in slaveListGrid.Rows)
                {
                    // A row stays shown unless hiding is on and its profile cell is empty or not a
                    // string.
                    row.Visible = !value || !string.IsNullOrEmpty(row.Cells[columnProfile.Index].Value as string);
                }
                Raise("HideUnmapped");
            }
        }

        public void Initialize()
        {
            // Detached while cells are filled so that loading values neither writes back nor sets
            // SaveRequired, and then attached once, even when Initialize is called again.
            slaveListGrid.CellValueChanged -= OnCellChanged;

            //populate available device profiles
            columnProfile.Items.Clear();
            // The empty entry lets a row hold no profile.
            columnProfile.Items.Add("");
            columnProfile.Items.AddRange(SlaveLibrary.ECATProfiles.Select(x => x.Name).ToArray());

            //validate existing profile selections and reset if not available anymore
            foreach (var config in SlaveLibrary.ECATConfigs)
            {
                // A profile that has left the library is reset so that no cell holds a value
                // outside its combo list.
                if (!columnProfile.Items.Contains(config.Profile))
                    config.Profile = "";
            }

            //bind
            for (int i = 0; i < slaveListGrid.RowCount; i++)
            {
                // Row i shows ECATConfigs[i], so the library needs an entry for every row.
                string select = SlaveLibrary.ECATConfigs[i].Profile;
                slaveListGrid[columnProfile.Index, i].Value = select;
                slaveListGrid[columnDesc.Index, i].Value = SlaveLibrary.ECATConfigs[i].Description;
            }

            slaveListGrid.CellValueChanged += OnCellChanged;
        }

        public void ClearRow(int rowIndex)
        {
            // A header click gives row index -1, which ends up here and is ignored.
            if (rowIndex >= slaveListGrid.RowCount || rowIndex < 0)
                return;
            var row = slaveListGrid.Rows[rowIndex];
            row.Cells[columnProfile.Index].Value = "";
            row.Cells[columnDesc.Index].Value = "";
        }

        public void OnCellChanged(object sender, DataGridViewCellEventArgs e)
        {
            var dataSource = sender as DataGridView;
            if(dataSource is not null)
            {
                // The library is written, and a save flagged, only when the cell differs from the
                // stored value; a null cell is stored as "".
                if (e.ColumnIndex == columnProfile.Index && !Equals(dataSource[e.ColumnIndex, e.RowIndex].Value, SlaveLibrary.ECATConfigs.ToList()[e.RowIndex].Profile))
                {
                    SlaveLibrary.ECATConfigs.ToList()[e.RowIndex].Profile = dataSource[e.ColumnIndex, e.RowIndex].Value as string ?? "";
                    SaveRequired = true;
                }
                if (e.ColumnIndex == columnDesc.Index && !Equals(dataSource[e.ColumnIndex, e.RowIndex].Value, SlaveLibrary.ECATConfigs.ToList()[e.RowIndex].Description))
                {
                    SlaveLibrary.ECATConfigs.ToList()[e.RowIndex].Description = dataSource[e.ColumnIndex, e.RowIndex].Value as string ?? "";
                    SaveRequired = true;
                }
            }
        }

        public void OnCellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex == ColumnButtonRemove.Index)
            {
                ClearRow(e.RowIndex);
            }
        }

        private void slaveListGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if(slaveListGrid.SelectedCells.Count > 0)
            {
                var cell = slaveListGrid.SelectedCells[0];

                if (e.KeyCode == Keys.Enter && cell.ColumnIndex == ColumnButtonRemove.Index)
                {
                    ClearRow(cell.RowIndex);
                }
                // Delete empties the selected cell in any column, and the change then reaches the
                // library through OnCellChanged.
                if (e.KeyCode == Keys.Delete)
                {
                    cell.Value = "";
                }
                if (e.KeyCode == Keys.Back)
                {
                    if(cell.ColumnIndex == columnDesc.Index)
                    {
                        cell.Value = "";
                        // Backspace on a description clears it and opens the editor so that typing
                        // can start at once.
                        slaveListGrid.BeginEdit(true);
                    }
                }
            }
        }

        private void slaveListGrid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        private void button1_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 128; i++)
            {
                // Rows that exist are cleared through the grid; for indexes past the last row only
                // the library profile is reset. With 32 rows, indexes 0–31 take the first path and
                // 32–127 the second.
                if(i < slaveListGrid.RowCount)
                    ClearRow(i);
                else
                    SlaveLibrary.ECATConfigs.ToList()[i].Profile = "";
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // The report window is opened without blocking and is given the library this editor
            // edits.
            new SlaveReport(SlaveLibrary).Show();
        }
    }
}
