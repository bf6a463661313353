/*
 * A grid of RegisterView cells that show text values, with one hidden TextBox used to edit a cell
 * in place. A click hides any open editor, and if selectedIndex is not -1, EditRegister moves the
 * TextBox over that cell. Enter writes the TextBox text into the cell and raises
 * OnViewValueChanged. Escape or leaving the TextBox hides it without writing anything. SetValue
 * changes one cell's text and redraws only that cell.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MelsaVio
{
    public class RegisterGrid : GridControl<RegisterView>
    {
        private IContainer components;

        public RegisterGrid()
        {
            InitializeComponent();
            CreateGrid();
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            // The editor is hidden before the base handler runs, so a click elsewhere drops an
            // edit that was not committed.
            editTextbox.Enabled = editTextbox.Visible = false;
            base.OnMouseClick(e);

            if (selectedIndex == -1) return;
            EditRegister(selectedIndex);
        }

        public void SetValue(int index, string value)
        {
            if (values.Length == 0 || index >= values.Length) return;

            values[index].Text = value;
            this.SafeBeginInvoke(() =>
            {
                if (graphics != null)
                {
                    values[index].DrawIR(graphics);
                    Invalidate(values[index].bound);
                }
            });
        }

        public virtual void EditRegister(int index)
        {

            this.SafeInvoke(() =>
            {
                // An out-of-range index clears the selection, hides the editor and empties its
                // text, so later key handling can't use a stale index.
                if (values.Length == 0 || index >= values.Length)
                {
                    selectedIndex = -1;
                    editTextbox.Enabled = editTextbox.Visible = false;
                    editTextbox.Text = "";
                    return;
                }

                // The TextBox covers exactly the cell's bound, so it looks as if the cell itself
                // is being edited.
                editTextbox.Location = values[index].bound.Location;
                editTextbox.Size = values[index].bound.Size;
                editTextbox.Visible = editTextbox.Enabled = true;
                editTextbox.Text = values[index].Text;
                editTextbox.Select();
                editTextbox.Focus();
                // The Enter handler reads this index to decide which cell receives the edited
                // text.
                selectedIndex = index;
            });

        }

        public virtual void ClearRegisterValues()
        {
            // Every cell is reset to the text "0", not to an empty string, and the whole control
            // is invalidated.
            foreach (var regView in values) regView.Text = "0";
            this.SafeInvoke(() => Invalidate());
        }

        public override void Draw()
        {
            if (values.Length == 0) return;

            this.SafeBeginInvoke(() =>
            {
                if (graphics == null) return;

                // Every view is drawn, but only those flagged updated have their bounds
                // invalidated.
                foreach (var regView in values)
                {
                    regView.DrawIR(graphics);
                    if (regView.updated)
                        Invalidate(regView.bound);
                }
            });
        }

        public override void CreateGrid()
        {
            base.CreateGrid();
            // Each register view fills its whole cell. Unlike LEDGrid, there is no centering
            // offset and no ReverseOrder mirroring.
            var ledSize = new Size(CellSize.Width, CellSize.Height);
            for (var i = 0; i < CellCount; i++)
            {
                var point = new Point(i % ColumnCount * CellSize.Width + GridPadding.Width, i / ColumnCount * CellSize.Height + GridPadding.Height);
                if (values[i] == null)
                    values[i] = new RegisterView(point, ledSize);
                else
                {
                    values[i].Location = point;
                    values[i].Size = ledSize;
                }
            }
            Draw();
        }

        private void OnEditTextboxKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    // The editor is hidden first, and then its text is copied into the selected
                    // cell as typed, without any checking.
                    editTextbox.Enabled = editTextbox.Visible = false;
                    values[selectedIndex].Text = editTextbox.Text;
                    OnViewValueChanged(selectedIndex, values[selectedIndex]);
                    break;
                // Escape leaves the cell's text unchanged.
                case Keys.Escape:
                    editTextbox.Enabled = editTextbox.Visible = false;
                    break;
            }
        }

        /// <summary>
        /// This handles the TextBox's Leave event, so moving focus away cancels the edit just as
        /// Escape does.
        /// </summary>
        private void OnEditLostFocus(object sender, EventArgs e)
        {
            editTextbox.Enabled = editTextbox.Visible = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            editTextbox = new TextBox();
            SuspendLayout();
            // 
            // editTextbox
            // 
            editTextbox.BackColor = SystemColors.GradientActiveCaption;
            editTextbox.BorderStyle = BorderStyle.FixedSingle;
            editTextbox.Enabled = false;
            editTextbox.Location = new Point(17, 27);
            editTextbox.Name = "editTextbox";
            editTextbox.Size = new Size(100, 20);
            editTextbox.TabIndex = 0;
            editTextbox.Visible = false;
            editTextbox.KeyDown += OnEditTextboxKeyDown;
            editTextbox.Leave += OnEditLostFocus;
            // 
            // RegisterGrid
            // 
            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(editTextbox);
            Name = "RegisterGrid";
            Size = new Size(220, 206);
            ResumeLayout(false);
            PerformLayout();
        }

        private TextBox editTextbox;
    }
}
