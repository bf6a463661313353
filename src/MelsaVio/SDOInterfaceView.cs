/*
 * Lists each SDO object of the profile as a grid row tagged with its SdoObject, then reads and
 * writes through the online Session. Read, Read All and the read-back after a write all go through
 * ReadRow, which fills the row's value and status cells. Write parses the cell text with
 * TryParseValue into a 32-bit int, can ask for confirmation, writes, then reads back. The session
 * is looked up again on every click through GetSession, so each action uses whatever connection
 * exists at that moment. A null profile gives an empty grid with Read All disabled.
 */
using System.Diagnostics.CodeAnalysis;
using MelsaVio.Device;

namespace MelsaVio.Views
{
    /// <summary>
    /// Window that reads and writes the SDO objects of one EtherCAT slave's profile on the connected
    /// device. Values are shown in each object's display format (decimal or hex); hex entries are
    /// accepted with a 0x prefix.
    /// </summary>
    public class SDOInterfaceView : Form
    {
        private DataGridView sdoGrid;
        private DataGridViewTextBoxColumn columnName;
        private DataGridViewTextBoxColumn columnIndex;
        private DataGridViewTextBoxColumn columnAccess;
        private DataGridViewTextBoxColumn columnValue;
        private DataGridViewTextBoxColumn columnStatus;
        private Panel buttonPanel;
        private Button readButton;
        private Button writeButton;
        private Button readAllButton;
        private Button closeButton;

        private readonly byte slaveAddress;
        private readonly SdoObject[] sdoObjects;

        public SDOInterfaceView(byte slaveAddress, ECATProfile? profile)
        {
            InitializeComponent();

            this.slaveAddress = slaveAddress;
            sdoObjects = profile?.SdoObjects ?? [];
            Text = $"Read/Write SDO : Slave {slaveAddress}";

            foreach (var sdo in sdoObjects)
            {
                // Index is shown as four hex digits and subindex as two, e.g. index 0x6040 sub 0
                // becomes "0x6040:00"; Value and Status start empty.
                int row = sdoGrid.Rows.Add(sdo.Name, $"0x{sdo.Index:X4}:{sdo.SubIndex:X2}", sdo.Access, "", "");
                sdoGrid.Rows[row].Tag = sdo;
                // Only writable objects take a typed value.
                sdoGrid.Rows[row].Cells[columnValue.Index].ReadOnly = sdo.Access == AccessType.Read;
            }
            sdoGrid.SelectionChanged += (s, e) => UpdateButtons();
            UpdateButtons();
        }

        private SdoObject? SelectedSdo => sdoGrid.CurrentRow?.Tag as SdoObject;

        /// <summary>
        /// With no current row both Read and Write are off; an object with both read and write
        /// access enables both.
        /// </summary>
        private void UpdateButtons()
        {
            var sdo = SelectedSdo;
            readButton.Enabled = sdo != null && sdo.Access != AccessType.Write;
            writeButton.Enabled = sdo != null && sdo.Access != AccessType.Read;
            readAllButton.Enabled = sdoObjects.Length > 0;
        }

        /// <summary>
        /// NotNullWhen lets callers use session without a null check after true; on false the user
        /// has already been told, so callers simply return.
        /// </summary>
        private bool GetSession([NotNullWhen(true)] out Session? session)
        {
            if (Session.Get(out session))
                return true;

            IDE.NotifyUser(NotifyType.ERROR_MISC, "No online connection with a device.");
            return false;
        }

        /// <summary>
        /// Addressing follows the project on the device, as the automatic SDO reads do; physical
        /// when the device has no project.
        /// </summary>
        private static bool PhysicalAddressing(Session session) => session.Device.Project?.ProjectSettings.PhysicalAddressing ?? true;

        private async Task ReadRow(Session session, DataGridViewRow row)
        {
            // Read All passes every row here, so write-only rows and rows without an SdoObject tag
            // are skipped and keep their cells.
            if (row.Tag is not SdoObject sdo || sdo.Access == AccessType.Write)
                return;

            var (code, value) = await session.ReadSdo(slaveAddress, PhysicalAddressing(session), sdo);
            if (code == 0)
            {
                row.Cells[columnValue.Index].Value = FormatValue(sdo, value);
                row.Cells[columnStatus.Index].Value = "OK";
            }
            else
            {
                // On an error only the status changes; the value cell keeps whatever it held, so
                // an older value can sit beside the error.
                row.Cells[columnStatus.Index].Value = $"Error {code}";
            }
        }

        private async void readButton_Click(object? sender, EventArgs e)
        {
            if (sdoGrid.CurrentRow is not DataGridViewRow row || !GetSession(out var session))
                return;

            await ReadRow(session, row);
        }

        private async void readAllButton_Click(object? sender, EventArgs e)
        {
            if (!GetSession(out var session))
                return;

            // Each read is awaited before the next starts, so requests go one at a time; a nonzero
            // code lands in that row's status and the loop carries on.
            foreach (DataGridViewRow row in sdoGrid.Rows)
            {
                await ReadRow(session, row);
            }
        }

        private async void writeButton_Click(object? sender, EventArgs e)
        {
            if (sdoGrid.CurrentRow is not DataGridViewRow row || row.Tag is not SdoObject sdo || sdo.Access == AccessType.Read)
                return;

            // EndEdit commits a cell still in edit mode, so its Value holds the typed text rather
            // than the previous content.
            sdoGrid.EndEdit();
            if (!TryParseValue(sdo, row.Cells[columnValue.Index].Value as string, out int value))
            {
                IDE.NotifyUser(NotifyType.ERROR_MISC, $"\"{row.Cells[columnValue.Index].Value}\" is not a valid value for {sdo.Name}.");
                return;
            }

            // The warning comes after parsing and before the session lookup, so an invalid entry
            // never shows it and Cancel returns without contacting the device.
            if (sdo.WarningMessage != null && MessageBox.Show(this, sdo.WarningMessage, sdo.Name, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                return;

            if (!GetSession(out var session))
                return;

            int code = await session.WriteSdo(slaveAddress, PhysicalAddressing(session), sdo, value);
            if (code != 0)
            {
                row.Cells[columnStatus.Index].Value = $"Error {code}";
                return;
            }
            row.Cells[columnStatus.Index].Value = "Written";

            if (sdo.ConfirmationMessage != null)
                MessageBox.Show(this, sdo.ConfirmationMessage, sdo.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);

            // Read back, so the grid shows what the slave now holds.
            await ReadRow(session, row);
        }

        /// <summary>
        /// Only the INTEGER types count as signed; every other type is shown as an unsigned number
        /// unless it is REAL32.
        /// </summary>
        private static bool IsSigned(ECATDataType type) => type is ECATDataType.INTEGER8 or ECATDataType.INTEGER16 or ECATDataType.INTEGER24 or ECATDataType.INTEGER32 or ECATDataType.INTEGER64;

        /// <summary>
        /// The raw value holds BitCount bits. Signed types are sign-extended from that width and
        /// REAL32 is read as float bits.
        /// </summary>
        private static string FormatValue(SdoObject sdo, ulong raw)
        {
            // Hex display takes precedence over the data type, so a REAL32 shown in hex gives its
            // raw bits.
            if (sdo.Display == SDODisplay.Hex)
                return $"0x{raw:X}";

            // Only the low 32 bits are used, e.g. raw 0x3F800000 shows as 1.
            if (sdo.DataType == ECATDataType.REAL32)
                return BitConverter.ToSingle(BitConverter.GetBytes((uint)raw), 0).ToString();

            // Example: INTEGER16 with BitCount 16 and raw 0xFFFE gives shift 48; raw << 48 as a
            // long is negative, and the arithmetic >> 48 yields -2. Only widths 1 to 63 are
            // extended.
            if (IsSigned(sdo.DataType) && sdo.BitCount > 0 && sdo.BitCount < 64)
            {
                int shift = 64 - sdo.BitCount;
                return (((long)(raw << shift)) >> shift).ToString();
            }

            return raw.ToString();
        }

        private static bool TryParseValue(SdoObject sdo, string? text, out int value)
        {
            value = 0;
            text = text?.Trim();
            if (string.IsNullOrEmpty(text))
                return false;

            // The 0x prefix works for any data type and bypasses float parsing, so "0x3F800000" on
            // a REAL32 writes those raw bits. Hex above int.MaxValue, e.g. 0xFFFFFFFF, is carried
            // as its 32-bit pattern (-1 in an unchecked context).
            if (text!.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                if (!uint.TryParse(text.Substring(2), System.Globalization.NumberStyles.HexNumber, null, out uint hex))
                    return false;
                value = (int)hex;
                return true;
            }

            if (sdo.DataType == ECATDataType.REAL32)
            {
                if (!float.TryParse(text, out float real))
                    return false;
                // The float's bit pattern is sent, e.g. 1.5 becomes 0x3FC00000. Parsing uses the
                // current culture.
                value = BitConverter.ToInt32(BitConverter.GetBytes(real), 0);
                return true;
            }

            // int is tried first; uint then accepts 2147483648 to 4294967295 as their bit pattern.
            // Anything needing more than 32 bits is rejected.
            if (int.TryParse(text, out value))
                return true;
            if (uint.TryParse(text, out uint unsigned))
            {
                value = (int)unsigned;
                return true;
            }
            return false;
        }

        private void closeButton_Click(object? sender, EventArgs e)
        {
            Close();
        }

        [MemberNotNull(nameof(sdoGrid), nameof(columnName), nameof(columnIndex), nameof(columnAccess), nameof(columnValue), nameof(columnStatus), nameof(buttonPanel), nameof(readButton), nameof(writeButton), nameof(readAllButton), nameof(closeButton))]
        private void InitializeComponent()
        {
            sdoGrid = new DataGridView();
            columnName = new DataGridViewTextBoxColumn();
            columnIndex = new DataGridViewTextBoxColumn();
            columnAccess = new DataGridViewTextBoxColumn();
            columnValue = new DataGridViewTextBoxColumn();
            columnStatus = new DataGridViewTextBoxColumn();
            buttonPanel = new Panel();
            readButton = new Button();
            writeButton = new Button();
            readAllButton = new Button();
            closeButton = new Button();
            ((ISupportInitialize)sdoGrid).BeginInit();
            buttonPanel.SuspendLayout();
            SuspendLayout();
            // 
            // sdoGrid
            // 
            sdoGrid.AllowUserToAddRows = false;
            sdoGrid.AllowUserToDeleteRows = false;
            sdoGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            sdoGrid.Columns.AddRange(new DataGridViewColumn[] { columnName, columnIndex, columnAccess, columnValue, columnStatus });
            sdoGrid.Dock = DockStyle.Fill;
            sdoGrid.MultiSelect = false;
            sdoGrid.Name = "sdoGrid";
            sdoGrid.RowHeadersVisible = false;
            sdoGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            sdoGrid.TabIndex = 0;
            // 
            // columns
            // 
            columnName.HeaderText = "Name";
            columnName.Name = "columnName";
            columnName.ReadOnly = true;
            columnName.FillWeight = 200;
            columnIndex.HeaderText = "Index";
            columnIndex.Name = "columnIndex";
            columnIndex.ReadOnly = true;
            columnAccess.HeaderText = "Access";
            columnAccess.Name = "columnAccess";
            columnAccess.ReadOnly = true;
            columnValue.HeaderText = "Value";
            columnValue.Name = "columnValue";
            columnStatus.HeaderText = "Status";
            columnStatus.Name = "columnStatus";
            columnStatus.ReadOnly = true;
            // 
            // buttonPanel
            // 
            buttonPanel.Controls.Add(readButton);
            buttonPanel.Controls.Add(writeButton);
            buttonPanel.Controls.Add(readAllButton);
            buttonPanel.Controls.Add(closeButton);
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Name = "buttonPanel";
            buttonPanel.Size = new Size(520, 40);
            // 
            // readButton
            // 
            readButton.Location = new Point(8, 8);
            readButton.Name = "readButton";
            readButton.Size = new Size(75, 23);
            readButton.TabIndex = 1;
            readButton.Text = "Read";
            readButton.Click += readButton_Click;
            // 
            // writeButton
            // 
            writeButton.Location = new Point(89, 8);
            writeButton.Name = "writeButton";
            writeButton.Size = new Size(75, 23);
            writeButton.TabIndex = 2;
            writeButton.Text = "Write";
            writeButton.Click += writeButton_Click;
            // 
            // readAllButton
            // 
            readAllButton.Location = new Point(170, 8);
            readAllButton.Name = "readAllButton";
            readAllButton.Size = new Size(75, 23);
            readAllButton.TabIndex = 3;
            readAllButton.Text = "Read All";
            readAllButton.Click += readAllButton_Click;
            // 
            // closeButton
            // 
            closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            closeButton.Location = new Point(437, 8);
            closeButton.Name = "closeButton";
            closeButton.Size = new Size(75, 23);
            closeButton.TabIndex = 4;
            closeButton.Text = "Close";
            closeButton.Click += closeButton_Click;
            // 
            // SDOInterfaceView
            // 
            ClientSize = new Size(520, 320);
            Controls.Add(sdoGrid);
            Controls.Add(buttonPanel);
            MinimizeBox = false;
            Name = "SDOInterfaceView";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Read/Write SDO";
            ((ISupportInitialize)sdoGrid).EndInit();
            buttonPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
