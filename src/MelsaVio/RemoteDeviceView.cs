/*
 * Seeds a modal dialog from a RemoteDevice: the constructor puts MacID into the up-down control,
 * whose range InitializeComponent sets to 0–255, and fills the combo box from ProtocolChoices. The
 * OK click handler runs before the button's DialogResult closes the form. It reads both controls
 * and assigns to the device only when one differs. Cancel leaves the device untouched.
 */
using System.Diagnostics.CodeAnalysis;
using MelsaVio.Ladder;

namespace MelsaVio.Views
{
    /// <summary>
    /// Dialog that edits a remote device's MacID and protocol. The values are written back to the
    /// device only when OK is pressed.
    /// </summary>
    public class RemoteDeviceView : Form
    {
        private Label macIDLabel;
        private NumericUpDown macIDUpDown;
        private Label protocolLabel;
        private ComboBox protocolComboBox;
        private Button okButton;
        private Button cancelButton;

        private readonly RemoteDevice remoteDevice;

        public RemoteDeviceView(RemoteDevice remoteDevice)
        {
            InitializeComponent();

            this.remoteDevice = remoteDevice;
            macIDUpDown.Value = remoteDevice.MacID;
            foreach (var protocol in remoteDevice.ProtocolChoices)
            {
                protocolComboBox.Items.Add(protocol);
            }
            // If Protocol is not among ProtocolChoices, no item is selected, and OK then keeps the
            // device's current protocol.
            protocolComboBox.SelectedItem = remoteDevice.Protocol;
        }

        private void okButton_Click(object? sender, EventArgs e)
        {
            // The typed text is read first: Mono's NumericUpDown does not commit a typed value to
            // Value when its text was last set to what it already showed (a MacID of 0).
            byte macID = byte.TryParse(macIDUpDown.Text, out var typed) ? typed : (byte)macIDUpDown.Value;
            // A selected item that is not an InterlockProtocol, or no selection at all, falls back
            // to the current protocol rather than failing.
            InterlockProtocol protocol = protocolComboBox.SelectedItem is InterlockProtocol selected ? selected : remoteDevice.Protocol;

            // Only a real change marks the project dirty.
            if (remoteDevice.MacID != macID || remoteDevice.Protocol != protocol)
            {
                remoteDevice.MacID = macID;
                remoteDevice.Protocol = protocol;
                FileManager.SaveRequired = true;
            }
        }

        [MemberNotNull(nameof(macIDLabel), nameof(macIDUpDown), nameof(protocolLabel), nameof(protocolComboBox), nameof(okButton), nameof(cancelButton))]
        private void InitializeComponent()
        {
            macIDLabel = new Label();
            macIDUpDown = new NumericUpDown();
            protocolLabel = new Label();
            protocolComboBox = new ComboBox();
            okButton = new Button();
            cancelButton = new Button();
            ((ISupportInitialize)macIDUpDown).BeginInit();
            SuspendLayout();
            // 
            // macIDLabel
            // 
            macIDLabel.AutoSize = true;
            macIDLabel.Location = new Point(12, 15);
            macIDLabel.Name = "macIDLabel";
            macIDLabel.Text = "MacID:";
            // 
            // macIDUpDown
            // 
            macIDUpDown.Location = new Point(90, 12);
            macIDUpDown.Maximum = byte.MaxValue;
            macIDUpDown.Minimum = byte.MinValue;
            macIDUpDown.Name = "macIDUpDown";
            macIDUpDown.Size = new Size(130, 20);
            macIDUpDown.TabIndex = 0;
            // 
            // protocolLabel
            // 
            protocolLabel.AutoSize = true;
            protocolLabel.Location = new Point(12, 44);
            protocolLabel.Name = "protocolLabel";
            protocolLabel.Text = "Protocol:";
            // 
            // protocolComboBox
            // 
            protocolComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            protocolComboBox.Location = new Point(90, 41);
            protocolComboBox.Name = "protocolComboBox";
            protocolComboBox.Size = new Size(130, 21);
            protocolComboBox.TabIndex = 1;
            // 
            // okButton
            // 
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(64, 76);
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 2;
            okButton.Text = "OK";
            okButton.Click += okButton_Click;
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(145, 76);
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 3;
            cancelButton.Text = "Cancel";
            // 
            // RemoteDeviceView
            // 
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new Size(232, 111);
            Controls.Add(macIDLabel);
            Controls.Add(macIDUpDown);
            Controls.Add(protocolLabel);
            Controls.Add(protocolComboBox);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RemoteDeviceView";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Remote Device";
            ((ISupportInitialize)macIDUpDown).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
