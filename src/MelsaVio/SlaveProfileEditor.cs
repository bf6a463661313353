/*
 * Lets the user browse and edit slave profiles. OnLoad copies each built-in ECAT profile into a
 * local dictionary keyed by name and lists it. Selecting a list item binds the grid to that
 * profile's address tags, and the grid is made read-only when the profile is locked. Cell edits
 * are checked against the FileType, FileIndex and FileAttribute enums or as a uint. Save merges
 * the edited profiles into the shared SlaveLibrary.SlaveProfiles and writes them all as XML.
 */
namespace MelsaVio
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using MelsaVio.Device;
    using MelsaVio.Ladder;

    public partial class SlaveProfileEditor : UserControl
    {
        private SlaveLibrary library = new SlaveLibrary();
        /// <summary>
        /// Keyed by profile name, so a later profile with the same name replaces the earlier one
        /// here.
        /// </summary>
        private readonly Dictionary<string, SlaveProfile> profiles = new Dictionary<string, SlaveProfile>();
        private ListViewItem? selected;
        /// <summary>
        /// Set only while the grid's DataSource is being rebound, so that validation skips those
        /// cells.
        /// </summary>
        private bool changingProfile;
        public SlaveProfileEditor()
        {
            InitializeComponent();
            gridShortTags.AutoGenerateColumns = false;
        }
        public bool SaveRequired { get; set; }
        public void OnLoad(SlaveLibrary library)
        {
            this.library = library;
            UIUtility.SetDoubleBuffered(gridShortTags, true);
            foreach (var p in SlaveLibrary.ECATProfiles)
            {
                profiles[p.Name] = p;
                listProfiles.Items.Add(new ListViewItem(p.Name));
            }
            // The handler is attached after the items are added, so filling the list does not run
            // it.
            listProfiles.SelectedIndexChanged += OnSelectionChanged;
        }
        public void Save()
        {
            foreach (var kvp in profiles)
            {
                // A locked profile already in the shared library is never overwritten.
                if (SlaveLibrary.SlaveProfiles.TryGetValue(kvp.Key, out var existing) && existing.Locked) { continue; }
                SlaveLibrary.SlaveProfiles[kvp.Key] = kvp.Value;
            }
            var xml = FileManager.ObjToXML<XMLSlaveProfileArray>(new XMLSlaveProfileArray(SlaveLibrary.SlaveProfiles.Values), out var _);
            // If serialization yields an empty string, no file is written, but SaveRequired is
            // still cleared.
            if (!string.IsNullOrEmpty(xml)) { FileManager.SaveTextFile(FileManager.AppDataPath + "\\SlaveProfiles.xml", xml); }
            SaveRequired = false;
        }
        public void OnSelectionChanged(object? sender, EventArgs e)
        {
            // FocusedItem can be null, for example while the selection is cleared, so the previous
            // item is kept.
            selected = listProfiles.FocusedItem ?? selected;
            if (selected != null && profiles.TryGetValue(selected.Text, out var profile) && SelectProfile(profile))
            {
                if (profile.Locked) { gridShortTags.ForeColor = Color.Gray; gridShortTags.AllowUserToAddRows = false; gridShortTags.ReadOnly = true; panelOptions.Enabled = false; }
                else { gridShortTags.ForeColor = Color.Black; gridShortTags.AllowUserToAddRows = true; gridShortTags.ReadOnly = false; panelOptions.Enabled = true; }
            }
        }
        /// <summary>
        /// The BindingList wraps the profile's own tag list, so grid edits change
        /// profile.AddressTags directly.
        /// </summary>
        public bool SelectProfile(SlaveProfile profile) { changingProfile = true; gridShortTags.DataSource = new BindingList<AddressTag>(profile.AddressTags); changingProfile = false; return true; }
        private void buttonAdd_Click(object sender, EventArgs e) { }
        private void buttonRemove_Click(object sender, EventArgs e) { }
        private void gridShortTags_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (changingProfile) { return; }
            // Input is upper-cased before parsing, and an empty cell is always accepted. For
            // example, "x" in the Type column fails FileType parsing, so e.Cancel keeps the cell
            // in edit mode.
            var v = e.FormattedValue?.ToString()?.ToUpper(); if (string.IsNullOrEmpty(v)) { return; }
            if (e.ColumnIndex == ColumnType.Index) { if (!Enum.TryParse<FileType>(v, out _)) { e.Cancel = true; } }
            else if (e.ColumnIndex == ColumnIndex.Index) { if (!Enum.TryParse<FileIndex>(v, out _)) { e.Cancel = true; } }
            else if (e.ColumnIndex == ColumnAttribute.Index) { if (!Enum.TryParse<FileAttribute>(v, out _)) { e.Cancel = true; } }
            else if (e.ColumnIndex == ColumnBitmask.Index) { if (!uint.TryParse(v, out _)) { e.Cancel = true; } }
        }
        private void gridShortTags_CellValueChanged(object sender, DataGridViewCellEventArgs e) { }
        private void gridShortTags_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is not DataGridView grid) { return; }
            // Sorting by (row << 16) + column picks the top-left selected cell. Row 2, column 3
            // gives 131075.
            var first = grid.SelectedCells?.Cast<DataGridViewCell>().OrderBy(x => (x.RowIndex << 16) + x.ColumnIndex).FirstOrDefault(); if (first == null || first.RowIndex == -1 || first.ColumnIndex == -1) { return; }
            if (e.Control && e.KeyCode == Keys.C) { var d = grid.GetClipboardContent(); if (d != null) { Clipboard.SetDataObject(d); } e.Handled = true; return; }
            if (e.Control && e.KeyCode == Keys.V && !grid.ReadOnly)
            {
                // "A\tB\r\nC\r\n" becomes rows ["A\tB", "C"]. Pasted at (0,0), it writes A, B into
                // row 0 and C into row 1. Cells beyond the grid's edges are dropped.
                var rows = Clipboard.GetText().Replace("\r", string.Empty).TrimEnd('\n').Split('\n');
                var vals = new string[rows.Length][]; for (var i = 0; i < rows.Length; i++) { vals[i] = rows[i].Split('\t'); }
                for (var r = 0; r < vals.Length; r++)
                {
                    for (var c = 0; c < vals[r].Length; c++)
                    {
                        if (r + first.RowIndex < grid.RowCount && c + first.ColumnIndex < grid.ColumnCount) { grid[c + first.ColumnIndex, r + first.RowIndex].Value = vals[r][c]; }
                    }
                }
            }
        }
    }
}
