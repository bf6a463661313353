/*
 * Two CollectionEditor subclasses turn the standard collection dialog into a browser for a rung's
 * contacts and for a program's rungs. The caller sets the static currentCmdList or currentRungList
 * before the dialog opens. CreateCollectionForm reads that list for the window title and hooks
 * events onto controls it finds by fixed positions in the dialog's TableLayoutPanel. Picking an
 * item in the list box moves the matching view's selection to that item. In the rung editor, the
 * repurposed up and down buttons reorder rungs through LdrRungList.Swap. Both OK (SetItems) and
 * Cancel set the shared list back to null.
 */
using System.ComponentModel.Design;

namespace MelsaVio.Ladder
{
    public class CmdCollectionEditor : CollectionEditor
    {
        /// <summary>
        /// Static, so every editor instance shares it. While it is null, the title shows no rung
        /// number and the selection handler returns without doing anything.
        /// </summary>
        public static LdrCmdList? currentCmdList;
        private ListBox? listBox;

        public CmdCollectionEditor() : base(typeof(LdrCmdList))
        {
        }

        /// <summary>
        /// Returns null instead of building a collection from value. The dialog's item array is
        /// never written back; the method only releases the shared list.
        /// </summary>
        protected override object? SetItems(object editValue, object[] value)
        {
            // Called when OK button is clicked
            currentCmdList = null;
            return null;
        }

        protected override void CancelChanges()
        {
            // Called when CANCEL button is clicked
            currentCmdList = null;
        }
        protected override CollectionForm CreateCollectionForm()
        {
            CollectionForm _collectionForm = base.CreateCollectionForm()!;
            // With no CancelButton, pressing Escape no longer triggers a cancel button on the
            // form.
            _collectionForm.CancelButton = null;
            if (_collectionForm.Controls[0] is TableLayoutPanel _panel)
            {
                // Hides and disables the panel controls at indices 1, 0 and 7. The rung editor
                // below treats index 0 as its down button and index 7 as its up button, and treats
                // index 4 as the list box.
                _panel.Controls[1].Visible = _panel.Controls[1].Enabled = false;
                _panel.Controls[0].Visible = _panel.Controls[0].Enabled = false;
                _panel.Controls[7].Visible = _panel.Controls[7].Enabled = false;
                if (_panel.Controls[4] is ListBox _box)
                {
                    listBox = _box;
                    // SelectedValueChanged fires for keyboard selection as well as mouse
                    // selection.
                    _box.SelectedValueChanged += OnSelectedValueChanged;
                }
            }
            _collectionForm.Text = $"Rung {currentCmdList?.ladderRung.RungNumber} Contacts Summary";
            return _collectionForm;
        }

        private void OnSelectedValueChanged(object? sender, EventArgs e)
        {
            if (listBox?.SelectedItem == null || currentCmdList == null)
                return;

            // The list box index is used directly as the index into currentCmdList, so the two
            // must list items in the same order. The contact is assigned and a redraw is requested
            // only when the selection actually changes.
            if (currentCmdList.ladderRung.ladderProgramView.SelectedContact != currentCmdList[listBox.SelectedIndex])
            {
                currentCmdList.ladderRung.ladderProgramView.SelectedContact = currentCmdList[listBox.SelectedIndex];
                currentCmdList.ladderRung.Redraw = true;
            }
        }
    }

    public class RungCollectionEditor : CollectionEditor
    {
        public static LdrRungList? currentRungList;
        private ListBox? listBox;
        private Button? upButton;
        private Button? downButton;
        public RungCollectionEditor() : base(typeof(LdrRungList))
        {
        }

        protected override object? SetItems(object editValue, object[] value)
        {
            // Called when OK button is clicked
            currentRungList = null;
            return null;
        }

        protected override void CancelChanges()
        {
            // Called when CANCEL button is clicked
            currentRungList = null;
        }
        protected override CollectionForm CreateCollectionForm()
        {
            CollectionForm _collectionForm = base.CreateCollectionForm()!;
            var _cancelBtn = _collectionForm.CancelButton as Button;
            if (_cancelBtn != null)
            {
                // Unlike the contact editor, this editor also hides the cancel button itself.
                _cancelBtn.Visible = _cancelBtn.Enabled = false;
            }
            _collectionForm.CancelButton = null;
            if (_collectionForm.Controls[0] is TableLayoutPanel _panel)
            {
                _panel.Controls[1].Visible = _panel.Controls[1].Enabled = false;
                if (_panel.Controls[0] is Button _down)
                {
                    downButton = _down;
                    _down.Click += OnDownClicked;
                }
                if (_panel.Controls[7] is Button _up)
                {
                    upButton = _up;
                    _up.Click += OnUpClicked;
                }
                if (_panel.Controls[4] is ListBox _box)
                {
                    listBox = _box;
                    // Uses MouseClick rather than SelectedValueChanged, so moving the selection
                    // with the keyboard does not update the view's selected rung.
                    listBox.MouseClick += OnSelectedValueChanged;
                }
            }
            _collectionForm.Text = currentRungList?.ladderView.LadderProgram.Name + " Rungs";
            return _collectionForm;
        }

        private void OnSelectedValueChanged(object? sender, EventArgs e)
        {
            if (listBox?.SelectedItem == null || currentRungList == null)
                return;

            if (currentRungList.ladderView.SelectedRung != currentRungList[listBox.SelectedIndex])
            {
                currentRungList.ladderView.SelectedRung = currentRungList[listBox.SelectedIndex];
                currentRungList.ladderView.Invalidate();
            }
        }

        private void OnUpClicked(object? sender, EventArgs e)
        {
            if (listBox?.SelectedItem == null || currentRungList == null)
                return;

            var selIndex = listBox.Items.IndexOf(listBox.SelectedItem);
            // Returns early when the selected rung's number is 1 or the item is last in the list.
            // Otherwise it swaps the item with the next entry; for example, selIndex 2 in a
            // five-item list swaps positions 2 and 3.
            if (currentRungList.ladderView.SelectedRung?.RungNumber == 1 || selIndex + 1 == listBox.Items.Count)
                return;

            currentRungList.Swap(selIndex+1, selIndex);
            // After the swap, the view selects whichever rung now sits at the list box's selected
            // index.
            currentRungList.ladderView.SelectedRung = currentRungList[listBox.SelectedIndex];
        }

        private void OnDownClicked(object? sender, EventArgs e)
        {
            if (listBox?.SelectedItem == null || currentRungList == null)
                return;

            var selIndex = listBox.Items.IndexOf(listBox.SelectedItem);
            // Swaps the item with the previous entry. This needs selIndex to be at least 1 and the
            // selected rung's number to differ from Count; with selIndex 0, nothing happens.
            if (selIndex - 1 >= 0 && currentRungList.ladderView.SelectedRung?.RungNumber != currentRungList.Count)
            {
                currentRungList.Swap(selIndex-1, selIndex);
                currentRungList.ladderView.SelectedRung = currentRungList[listBox.SelectedIndex];
            }
        }
    }
}
