namespace MelsaVio
{
    /// <summary>
    /// Helpers for grids and list views.
    /// </summary>
    public static class UIUtility
    {
        /// <summary>
        /// Sets the control's protected DoubleBuffered property, which stops flicker when large
        /// grids and lists repaint.
        /// </summary>
        public static void SetDoubleBuffered(Control control, bool enabled)
        {
            typeof(Control).GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                ?.SetValue(control, enabled, null);
        }

        /// <summary>
        /// CellClick/CellEnter handler: a click on an editable cell starts editing at once, and a
        /// combo box cell opens its list, instead of needing a second click.
        /// </summary>
        public static void DataGridClickFix(object? sender, DataGridViewCellEventArgs e)
        {
            if (sender is not DataGridView grid || e.RowIndex < 0 || e.ColumnIndex < 0)
                return;

            var cell = grid[e.ColumnIndex, e.RowIndex];
            if (cell.ReadOnly || grid.IsCurrentCellInEditMode || cell is DataGridViewButtonCell)
                return;

            // CellEnter can come before the cell is current; editing needs it to be current.
            if (grid.CurrentCell != cell)
                return;

            grid.BeginEdit(true);
            if (grid.EditingControl is DataGridViewComboBoxEditingControl comboBox)
                comboBox.DroppedDown = true;
        }

        /// <summary>
        /// CurrentCellDirtyStateChanged handler: commits check box and combo box edits at once, so
        /// CellValueChanged comes without leaving the cell.
        /// </summary>
        public static void OnCurrentCellDirtyStateChanged(object? sender, EventArgs e)
        {
            if (sender is DataGridView grid && grid.IsCurrentCellDirty)
                grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        /// <summary>
        /// DataError handler: a value the cell cannot show (for example a combo box value missing
        /// from its list) is ignored instead of raising the default error dialog.
        /// </summary>
        public static void OnDataError(object? sender, DataGridViewDataErrorEventArgs e)
        {
            e.ThrowException = false;
        }
    }
}
