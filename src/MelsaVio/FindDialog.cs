/*
 * Implements a floating find-and-replace window over the rungs and commands of one ladder view.
 * The constructor publishes the window as the static Instance, and OnFormClosed clears it. A
 * search cursor of rung and command index is shared by FindNext and the three button handlers;
 * SetSearchLocation moves it back to the top and may switch to another view. A command matches if
 * its own Find accepts the text with the checkbox options, or, when comment search is on, if its
 * comment matches. Replacing goes only through each command's Replace, and the replace buttons are
 * disabled while the view is in Monitoring or ReadOnly mode.
 */
using System.Diagnostics.CodeAnalysis;
using MelsaVio.Ladder;

namespace MelsaVio
{
    /// <summary>
    /// Floating find/replace window for the ladder editor. Only one exists at a time (Instance);
    /// it searches the open view of the program last given to SetSearchLocation. Matching is done
    /// by each command's Find, and replacing by its Replace.
    /// </summary>
    public class FindDialog : Form
    {
        public static FindDialog? Instance { get; private set; }

        public ComboBox findComboBox;
        private ComboBox replaceComboBox;
        private Label findLabel;
        private Label replaceLabel;
        private CheckBox matchWholeWordCheckBox;
        private CheckBox commentSearchCheckBox;
        private CheckBox keepCommentCheckBox;
        private Button findNextButton;
        private Button replaceButton;
        private Button replaceAllButton;
        private Button closeButton;

        private LadderView ladderView;
        /// <summary>
        /// Rung and command index of the last match; the next search starts just after it.
        /// </summary>
        private int rungIndex = 0;
        /// <summary>
        /// Starting at -1 makes the first search begin at command 0 of rung 0, because FindNext
        /// starts at commandIndex + 1.
        /// </summary>
        private int commandIndex = -1;

        public FindDialog(LadderView ladderView)
        {
            InitializeComponent();

            this.ladderView = ladderView;
            Owner = MainForm.Instance;
            // A newer dialog overwrites this reference, which is why OnFormClosed clears Instance
            // only while it still points at this window.
            Instance = this;
            // This call must follow InitializeComponent because it sets the Enabled state of the
            // replace buttons, which are created there.
            UpdateReplaceEnabled();
        }

        /// <summary>
        /// Points the search at the open view of the given program and restarts it from the top.
        /// If no view of the program is open, the current view is kept.
        /// </summary>
        public void SetSearchLocation(LadderProgram ladderProgram)
        {
            // If the program's name has no entry, ladderView is unchanged, but the cursor below is
            // still reset.
            if (LadderView.DisplayedDocuments.TryGetValue(ladderProgram.Name, out var views))
            {
                // The editable view ("") is preferred over monitor views of the same program.
                if (views.TryGetValue("", out var editor))
                    ladderView = editor;
                else if (views.Values.FirstOrDefault() is LadderView view)
                    ladderView = view;
            }

            rungIndex = 0;
            commandIndex = -1;
            Text = $"Find : {ladderView.LadderProgram.Name}";
            UpdateReplaceEnabled();
        }

        private FindOptions Options
        {
            get
            {
                // The flags are passed to each command's Find as an int.
                FindOptions options = FindOptions.None;
                if (matchWholeWordCheckBox.Checked)
                    options |= FindOptions.MatchWholeWord;
                if (commentSearchCheckBox.Checked)
                    options |= FindOptions.CommentSearch;
                return options;
            }
        }

        private bool Matches(LadderCommand command, string searchString)
        {
            if (command.Find(searchString, (int)Options))
                return true;

            // In this fallback, whole-word mode compares the entire comment without regard to
            // case. For example, a search for "start" matches the comment "Start" but not "Start
            // motor".
            if (commentSearchCheckBox.Checked && !string.IsNullOrEmpty(command.Comment))
            {
                if (matchWholeWordCheckBox.Checked)
                    return string.Compare(command.Comment, searchString, true) == 0;
                return command.Comment.IndexOf(searchString, StringComparison.InvariantCultureIgnoreCase) != -1;
            }

            return false;
        }

        /// <summary>
        /// Selects and scrolls to the next matching command after the last match, wrapping around
        /// at the end of the program. Returns false when nothing matches.
        /// </summary>
        private bool FindNext(string searchString)
        {
            if (string.IsNullOrEmpty(searchString) || ladderView.IsDisposed)
                return false;

            var rungs = ladderView.rungList;
            if (rungs.Count == 0)
                return false;
            // The view may now have fewer rungs than when the cursor was stored, so a cursor past
            // the end restarts from the top.
            if (rungIndex >= rungs.Count)
            {
                rungIndex = 0;
                commandIndex = -1;
            }

            // One full pass over every rung, plus the start rung again for the commands before
            // the last match.
            int rung = rungIndex;
            int start = commandIndex + 1;
            // With three rungs and a last match at rung 1, command 2, the passes visit rungs 1, 2,
            // 0 and then 1 again from command 0. That last pass also reaches command 2, so a
            // single match is found again.
            for (int pass = 0; pass <= rungs.Count; pass++)
            {
                var commands = rungs[rung].ladderCommandList;
                for (int i = start; i < commands.Count; i++)
                {
                    if (Matches(commands[i], searchString))
                    {
                        rungIndex = rung;
                        commandIndex = i;
                        ladderView.ScrollToTarget(commands[i]);
                        return true;
                    }
                }
                // The modulo wraps from the last rung back to rung 0.
                rung = (rung + 1) % rungs.Count;
                start = 0;
            }

            return false;
        }

        private void AddToHistory(ComboBox comboBox)
        {
            string text = comboBox.Text;
            if (string.IsNullOrEmpty(text))
                return;
            // Removing the entry before inserting it at index 0 keeps each text in the list only
            // once, with the most recent at the top.
            comboBox.Items.Remove(text);
            comboBox.Items.Insert(0, text);
            comboBox.Text = text;
        }

        private void UpdateReplaceEnabled()
        {
            bool editable = ladderView.EditMode != EditMode.Monitoring && ladderView.EditMode != EditMode.ReadOnly;
            replaceButton.Enabled = editable;
            replaceAllButton.Enabled = editable;
        }

        private void findNextButton_Click(object? sender, EventArgs e)
        {
            AddToHistory(findComboBox);
            // FindNext also returns false for empty text or a disposed view, so the not-found
            // message appears in those cases too.
            if (!FindNext(findComboBox.Text))
            {
                MessageBox.Show(this, $"\"{findComboBox.Text}\" was not found.", Text);
            }
        }

        private void replaceButton_Click(object? sender, EventArgs e)
        {
            AddToHistory(findComboBox);
            AddToHistory(replaceComboBox);
            string searchString = findComboBox.Text;

            // The selected command is replaced only if its addresses match; then the search moves
            // on.
            if (ladderView.SelectedContact is LadderCommand command && command.Find(searchString, (int)Options))
            {
                command.Replace(searchString, replaceComboBox.Text, keepCommentCheckBox.Checked);
                ladderView.Redraw = true;
            }
            // The search goes on from the stored cursor whether or not a replacement was made.
            if (!FindNext(searchString))
            {
                MessageBox.Show(this, $"\"{searchString}\" was not found.", Text);
            }
        }

        private void replaceAllButton_Click(object? sender, EventArgs e)
        {
            AddToHistory(findComboBox);
            AddToHistory(replaceComboBox);
            string searchString = findComboBox.Text;
            if (string.IsNullOrEmpty(searchString) || ladderView.IsDisposed)
                return;

            int count = 0;
            foreach (var rung in ladderView.rungList)
            {
                // The loop runs over a copy of the list, so it is not disturbed if a Replace
                // changes the rung's command list.
                foreach (var command in rung.ladderCommandList.ToArray())
                {
                    // Only address matches are replaced; a comment match has nothing to replace.
                    if (command.Find(searchString, (int)Options) && command.Replace(searchString, replaceComboBox.Text, keepCommentCheckBox.Checked))
                        count++;
                }
            }
            // The redraw flag is set once, after all rungs have been processed, even when count is
            // zero.
            ladderView.Redraw = true;

            // The count is the number of commands whose Replace returned true, not the number of
            // substitutions made inside them.
            MessageBox.Show(this, $"{count} occurrence(s) replaced.", Text);
        }

        private void closeButton_Click(object? sender, EventArgs e)
        {
            Close();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (Instance == this)
                Instance = null;
            base.OnFormClosed(e);
        }

        /// <summary>
        /// The attribute tells nullable analysis that these fields are assigned here, so the
        /// constructor needs no null checks on them.
        /// </summary>
        [MemberNotNull(nameof(findComboBox), nameof(replaceComboBox), nameof(findLabel), nameof(replaceLabel), nameof(matchWholeWordCheckBox), nameof(commentSearchCheckBox), nameof(keepCommentCheckBox), nameof(findNextButton), nameof(replaceButton), nameof(replaceAllButton), nameof(closeButton))]
        private void InitializeComponent()
        {
            findLabel = new Label();
            findComboBox = new ComboBox();
            replaceLabel = new Label();
            replaceComboBox = new ComboBox();
            matchWholeWordCheckBox = new CheckBox();
            commentSearchCheckBox = new CheckBox();
            keepCommentCheckBox = new CheckBox();
            findNextButton = new Button();
            replaceButton = new Button();
            replaceAllButton = new Button();
            closeButton = new Button();
            SuspendLayout();
            // 
            // findLabel
            // 
            findLabel.AutoSize = true;
            findLabel.Location = new Point(12, 15);
            findLabel.Name = "findLabel";
            findLabel.Text = "Find what:";
            // 
            // findComboBox
            // 
            findComboBox.Location = new Point(96, 12);
            findComboBox.Name = "findComboBox";
            findComboBox.Size = new Size(200, 21);
            findComboBox.TabIndex = 0;
            // 
            // replaceLabel
            // 
            replaceLabel.AutoSize = true;
            replaceLabel.Location = new Point(12, 42);
            replaceLabel.Name = "replaceLabel";
            replaceLabel.Text = "Replace with:";
            // 
            // replaceComboBox
            // 
            replaceComboBox.Location = new Point(96, 39);
            replaceComboBox.Name = "replaceComboBox";
            replaceComboBox.Size = new Size(200, 21);
            replaceComboBox.TabIndex = 1;
            // 
            // matchWholeWordCheckBox
            // 
            matchWholeWordCheckBox.AutoSize = true;
            matchWholeWordCheckBox.Location = new Point(12, 70);
            matchWholeWordCheckBox.Name = "matchWholeWordCheckBox";
            matchWholeWordCheckBox.TabIndex = 2;
            matchWholeWordCheckBox.Text = "Match whole word";
            // 
            // commentSearchCheckBox
            // 
            commentSearchCheckBox.AutoSize = true;
            commentSearchCheckBox.Location = new Point(12, 93);
            commentSearchCheckBox.Name = "commentSearchCheckBox";
            commentSearchCheckBox.TabIndex = 3;
            commentSearchCheckBox.Text = "Search comments";
            // 
            // keepCommentCheckBox
            // 
            keepCommentCheckBox.AutoSize = true;
            keepCommentCheckBox.Location = new Point(12, 116);
            keepCommentCheckBox.Name = "keepCommentCheckBox";
            keepCommentCheckBox.TabIndex = 4;
            keepCommentCheckBox.Text = "Keep comments when replacing";
            // 
            // findNextButton
            // 
            findNextButton.Location = new Point(310, 10);
            findNextButton.Name = "findNextButton";
            findNextButton.Size = new Size(90, 23);
            findNextButton.TabIndex = 5;
            findNextButton.Text = "Find Next";
            findNextButton.Click += findNextButton_Click;
            // 
            // replaceButton
            // 
            replaceButton.Location = new Point(310, 38);
            replaceButton.Name = "replaceButton";
            replaceButton.Size = new Size(90, 23);
            replaceButton.TabIndex = 6;
            replaceButton.Text = "Replace";
            replaceButton.Click += replaceButton_Click;
            // 
            // replaceAllButton
            // 
            replaceAllButton.Location = new Point(310, 66);
            replaceAllButton.Name = "replaceAllButton";
            replaceAllButton.Size = new Size(90, 23);
            replaceAllButton.TabIndex = 7;
            replaceAllButton.Text = "Replace All";
            replaceAllButton.Click += replaceAllButton_Click;
            // 
            // closeButton
            // 
            closeButton.DialogResult = DialogResult.Cancel;
            closeButton.Location = new Point(310, 112);
            closeButton.Name = "closeButton";
            closeButton.Size = new Size(90, 23);
            closeButton.TabIndex = 8;
            closeButton.Text = "Close";
            closeButton.Click += closeButton_Click;
            // 
            // FindDialog
            // 
            AcceptButton = findNextButton;
            CancelButton = closeButton;
            ClientSize = new Size(412, 147);
            Controls.Add(findLabel);
            Controls.Add(findComboBox);
            Controls.Add(replaceLabel);
            Controls.Add(replaceComboBox);
            Controls.Add(matchWholeWordCheckBox);
            Controls.Add(commentSearchCheckBox);
            Controls.Add(keepCommentCheckBox);
            Controls.Add(findNextButton);
            Controls.Add(replaceButton);
            Controls.Add(replaceAllButton);
            Controls.Add(closeButton);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FindDialog";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Find";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
