/*
 * Shows a fixed-size modal prompt with one text box, OK and Cancel, centred on the IDE's main
 * form, and returns the typed text only when OK closes it.
 */
namespace MelsaVio
{
    /// <summary>
    /// Small modal dialog that asks for one line of text.
    /// </summary>
    public class TextDialog : Form
    {
        private Label promptLabel;
        private TextBox textBox;
        private Button okButton;
        private Button cancelButton;

        public TextDialog(string title, string prompt, string defaultText)
        {
            InitializeComponent();

            Text = title;
            promptLabel.Text = prompt;
            textBox.Text = defaultText;
        }

        /// <summary>
        /// Returns the entered text, or null when the dialog is cancelled.
        /// </summary>
        public static string? Show(string title, string prompt, string defaultText)
        {
            using (TextDialog dialog = new TextDialog(title, prompt, defaultText))
            {
                // Both buttons set DialogResult and are the form's Accept and Cancel buttons, so
                // Enter returns the text, while Escape or closing the window returns null.
                return dialog.ShowDialog(IDE.ApplicationForm) == DialogResult.OK ? dialog.textBox.Text : null;
            }
        }

        /// <summary>
        /// Tells nullable analysis that the constructor's call here assigns all four control
        /// fields.
        /// </summary>
        [MemberNotNull(nameof(promptLabel), nameof(textBox), nameof(okButton), nameof(cancelButton))]
        private void InitializeComponent()
        {
            promptLabel = new Label();
            textBox = new TextBox();
            okButton = new Button();
            cancelButton = new Button();
            SuspendLayout();
            // 
            // promptLabel
            // 
            promptLabel.AutoSize = true;
            promptLabel.Location = new Point(12, 12);
            promptLabel.Name = "promptLabel";
            // 
            // textBox
            // 
            textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBox.Location = new Point(12, 32);
            textBox.Name = "textBox";
            textBox.Size = new Size(296, 20);
            textBox.TabIndex = 0;
            // 
            // okButton
            // 
            okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(152, 64);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 1;
            okButton.Text = "OK";
            // 
            // cancelButton
            // 
            cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(233, 64);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 2;
            cancelButton.Text = "Cancel";
            // 
            // TextDialog
            // 
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(320, 99);
            Controls.Add(promptLabel);
            Controls.Add(textBox);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "TextDialog";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
