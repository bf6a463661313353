/*
 * Edits a list of initial parameter entries in a three-column grid of address, value and comment.
 * Initialize fills the grid from the caller's list and keeps a reference to that same list. Save
 * then clears that list and rebuilds it from the grid rows, so the caller sees the edits. Save
 * also flags the project as needing a save. When an address cell finishes editing, its text is
 * parsed and checked against the filter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MelsaVio.Ladder;

namespace MelsaVio
{
    public class InitParamEditor : UserControl
    {
        private System.ComponentModel.IContainer components;
        private DataGridView dataGridView;
        private DataGridViewTextBoxColumn columnAddress;
        private DataGridViewTextBoxColumn columnValue;
        private DataGridViewTextBoxColumn columnComment;

        private AddressFilter filter = new AddressFilter();
        private List<MelsaVio.Ladder.XML.XMLLadderValue> initParams = new List<MelsaVio.Ladder.XML.XMLLadderValue>();

        public InitParamEditor()
        {
            InitializeComponent();
        }

        public void Initialize(List<MelsaVio.Ladder.XML.XMLLadderValue> initParams, AddressFilter filter = null)
        {
            this.initParams = initParams;
            // Passing null keeps the default AddressFilter created with the field.
            this.filter = filter ?? this.filter;

            int row = 0;
            foreach (MelsaVio.Ladder.XML.XMLLadderValue item in initParams)
            {
                // Rows.Add(1) returns the index of the one new row, which is then filled column by
                // column.
                row = dataGridView.Rows.Add(1);
                dataGridView.Rows[row].Cells[0].Value = item.Address;
                dataGridView.Rows[row].Cells[1].Value = item.Value;
                dataGridView.Rows[row].Cells[2].Value = item.Comment;
            }
        }

        public void Save()
        {
            initParams.Clear();

            // The last grid row is the user's blank new-row placeholder, so it is skipped.
            for (int i = 0; i < dataGridView.RowCount-1; ++i)
            {
                DataGridViewRow row = dataGridView.Rows[i];
                // Rows whose address or value cell holds no string are dropped, while a missing
                // comment becomes null.
                if (row.Cells[0].Value is string address)
                    if (row.Cells[1].Value is string value)
                        initParams.Add(new MelsaVio.Ladder.XML.XMLLadderValue(address, value, row.Cells[2].Value as string));
            }

            FileManager.SaveRequired = true;
        }

        private void dataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Committing at once stores each edit in the cell value before editing ends.
            if (sender is DataGridView grid)
                grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        /// <summary>
        /// Runs on CellEndEdit, as wired in InitializeComponent.
        /// </summary>
        private void dataGridView_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            if (sender is DataGridView g)
            {
                if (e.ColumnIndex == columnAddress.Index)
                {
                    if (g[e.ColumnIndex, e.RowIndex].Value is string address)
                    {
                        // Text that fails to parse is left as typed; only an address that parses
                        // but is rejected by the filter is blanked.
                        if (MelsaVio.Ladder.LogicalAddress.TryParse(address, out var addr, out DebugMessage? message) &&
                            !filter.Apply(addr))
                        {
                            g[e.ColumnIndex, e.RowIndex].Value = "";
                            IDE.NotifyUser(NotifyType.ERROR_MISC, $"Must enter a valid {filter.CategoryName} address.");
                        }
                    }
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

        private void InitializeComponent()
        {
            dataGridView = new DataGridView();
            columnAddress = new DataGridViewTextBoxColumn();
            columnValue = new DataGridViewTextBoxColumn();
            columnComment = new DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)dataGridView).BeginInit();
            SuspendLayout();
            // 
            // dataGridView
            // 
            dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            dataGridView.Columns.AddRange(new DataGridViewColumn[] { columnAddress, columnValue, columnComment });
            dataGridView.Dock = DockStyle.Fill;
            dataGridView.Location = new System.Drawing.Point(0, 0);
            dataGridView.Margin = new Padding(4, 3, 4, 3);
            dataGridView.Name = "dataGridView";
            dataGridView.Size = new System.Drawing.Size(518, 440);
            dataGridView.TabIndex = 0;
            dataGridView.CellEndEdit += dataGridView_CellValidated;
            dataGridView.CurrentCellDirtyStateChanged += dataGridView_CurrentCellDirtyStateChanged;
            // 
            // columnAddress
            // 
            columnAddress.HeaderText = "File Address";
            columnAddress.Name = "columnAddress";
            // 
            // columnValue
            // 
            columnValue.HeaderText = "Value";
            columnValue.Name = "columnValue";
            // 
            // columnComment
            // 
            columnComment.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            columnComment.HeaderText = "Comment";
            columnComment.Name = "columnComment";
            // 
            // InitParamEditor
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(dataGridView);
            Margin = new Padding(4, 3, 4, 3);
            Name = "InitParamEditor";
            Size = new System.Drawing.Size(518, 440);
            ((System.ComponentModel.ISupportInitialize)dataGridView).EndInit();
            ResumeLayout(false);
        }
    }
}
