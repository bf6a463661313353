/*
 * Edits an IPv4 address in four text boxes, one per octet, with ip3Textbox holding the first octet
 * and ip0Textbox the last. Each text change re-parses all four boxes into the cached ipAddress,
 * which becomes null when they do not form a valid address. Text that is not a valid octet instead
 * rewrites the boxes from that cached address. The last box also accepts 'x' or 'X', read as 0 and
 * reported through ChangeDeviceIDCoefficient.
 */
using System.Net;

namespace MelsaVio
{
    public partial class IPAddressControl : UserControl
    {
        private IPAddress ipAddress = IPAddress.Parse("0.0.0.0");
        private TextBox? selectedIPTextbox;
        /// <summary>
        /// True when the latest edit of ip0Textbox contained 'x' or 'X'; edits to other boxes leave
        /// it unchanged.
        /// </summary>
        private bool changeDeviceIDCoefficient = false;

        public IPAddressControl()
        {
            InitializeComponent();

            // Runs the setter so all four boxes show the octets of 0.0.0.0.
            IPAddress = ipAddress;
        }


        public override Color BackColor
        {
            get => base.BackColor;
            set
            {
                base.BackColor = value;
                foreach (Control control in Controls)
                {
                    control.BackColor = value;
                }
            }
        }

        public override Color ForeColor
        {
            get => base.ForeColor;
            set
            {
                base.ForeColor = value;
                foreach (Control control in Controls)
                {
                    control.ForeColor = value;
                }
            }
        }


        public bool Readonly
        {
            // Reads only ip0Textbox; the setter keeps all four boxes equal.
            get => ip0Textbox.ReadOnly;
            set
            {
                ip0Textbox.ReadOnly = value;
                ip1Textbox.ReadOnly = value;
                ip2Textbox.ReadOnly = value;
                ip3Textbox.ReadOnly = value;
            }
        }

        public bool ChangeDeviceIDCoefficient => changeDeviceIDCoefficient;

        public IPAddress? IPAddress
        {
            get { return ipAddress; }
            set
            {
                // Each box whose text changes below raises OnIPTextboxTextChanged, which re-parses
                // the boxes and overwrites ipAddress again.
                ipAddress = value;

                // null?
                if (value is null)
                {
                    ip3Textbox.Text = "";
                    ip2Textbox.Text = "";
                    ip1Textbox.Text = "";
                    ip0Textbox.Text = "";
                    return;
                }

                byte[] ips = value.GetAddressBytes();

                ip3Textbox.Text = ips[0].ToString();
                ip2Textbox.Text = ips[1].ToString();
                ip1Textbox.Text = ips[2].ToString();
                ip0Textbox.Text = ips[3].ToString();
            }
        }

        public override string? Text
        {
            // Built from the raw box text, so it can hold empty parts or an 'x' that the parsed
            // address does not.
            get => $"{ip3Textbox.Text}.{ip2Textbox.Text}.{ip1Textbox.Text}.{ip0Textbox.Text}";
        }

        /// <summary>
        /// Handle IP textbox text change
        /// </summary>
        private void OnIPTextboxTextChanged(object sender, EventArgs e)
        {
            if (sender is not TextBox tb)
            {
                return;
            }

            string text = tb.Text.Trim();

            // Special handling for ip0 - check for 'x' (device ID coefficient)
            if (tb == ip0Textbox)
            {
                // Check for empty input
                if (string.IsNullOrEmpty(text))
                {
                    text = "0";
                }

                string originalText = text;
                // Example: "1x" becomes "10", so the octet is read as 10 and the flag turns on.
                text = text.Replace('x', '0').Replace('X', '0');
                changeDeviceIDCoefficient = (originalText != text);
            }

            // Try to parse as byte
            if (!byte.TryParse(text, out byte number))
            {
                // Invalid input - revert to previous valid IP
                IPAddress = ipAddress;
                // Text such as "300" or "ab" fails byte parsing; the boxes were just rewritten
                // from the cached address, or cleared if it is null, and focus now leaves the box.
                this.SelectNextControl((Control)tb, true, true, true, false);
                return;
            }

            // Validate IP address components
            string addressString = $"{(tb == ip3Textbox ? text : ip3Textbox.Text)}." +
                                  $"{(tb == ip2Textbox ? text : ip2Textbox.Text)}." +
                                  $"{(tb == ip1Textbox ? text : ip1Textbox.Text)}." +
                                  $"{(tb == ip0Textbox ? text : (string.IsNullOrEmpty(ip0Textbox.Text.Trim()) ? "0" : ip0Textbox.Text.Trim().Replace('x', '0').Replace('X', '0')))}";

            // An empty box other than ip0Textbox, as in "1..2.3", makes parsing fail and leaves
            // ipAddress null.
            if (!IPAddress.TryParse(addressString, out ipAddress))
            {
                ipAddress = null;
            }

            // Auto-advance to next field when 3 digits are entered
            if (tb.Text.Length == 3)
            {
                this.SelectNextControl((Control)tb, true, true, true, false);
            }
        }


        private void OnIPTextboxDeselect(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Handle IP textbox select event
        /// </summary>
        private void OnIPTextBoxSelected(object sender, EventArgs e)
        {
            if (sender is not TextBox tb)
            {
                return;
            }

            // Click and Enter both call this; the guard stops a later click in the same box from
            // selecting all again, so the caret can be placed.
            if (selectedIPTextbox == tb)
            {
                return;
            }

            tb.SelectAll();
            selectedIPTextbox = tb;
        }
    }
}
