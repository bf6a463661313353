/*
 * Shows an ECAT master's state and one child control per mapped slave. PopulateSlaves builds the
 * slave controls from the library, adds them to the flow panel and starts monitoring, after
 * ClearSlaves has stopped monitoring and removed the previous set. OnStatusUpdate and OnPLCUpdate
 * pass incoming data to every control in ecatSlaveControls, and status updates also drive the
 * master-state LEDs and the overlap warning. The Browse Network button follows
 * Session.ConnectionChanged, which is subscribed on load and unsubscribed on dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelsaVio.Device;

namespace MelsaVio
{
    public class ECATNetworkControl : UserControl
    {
        /// <summary>
        /// Keyed by slave id. PopulateSlaves and ClearSlaves replace it with a new dictionary
        /// rather than editing it in place.
        /// </summary>
        private Dictionary<byte, ECATSlaveControl> ecatSlaveControls = new Dictionary<byte, ECATSlaveControl>();
        /// <summary>
        /// Keeps OnLoad from subscribing to ConnectionChanged more than once.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// Last overlap flag seen, so the warning text is only rewritten when the flag changes.
        /// </summary>
        private bool overlap;

        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel flowPanel;
        private Button buttonBrowseNetwork;
        private Button button1;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel1;
        private Label label1;
        private TableLayoutPanel tableLayoutPanel3;
        private LEDGrid ledGridMasterStatus;
        private Label labelWarning;

        public ECATNetworkControl()
        {
            InitializeComponent();
        }

        protected override CreateParams CreateParams
        {
            get
            {
                var cp = base.CreateParams;
                // Composited painting double-buffers all child controls, which reduces flicker
                // when many slave controls are laid out.
                cp.ExStyle |= 0x02000000;  // Turn on WS_EX_COMPOSITED
                return cp;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            if (loaded)
                return;

            loaded = true;

            base.OnLoad(e);

            Session.ConnectionChanged += OnConnectionChanged;
            // Applies the current session at once, so the button is correct before the first
            // change event.
            OnConnectionChanged(Session.Instance);

            // The static event would otherwise keep calling into this control after it is
            // disposed.
            Disposed += OnDispose;
        }

        void OnDispose(object sender, EventArgs e)
        {
            Session.ConnectionChanged -= OnConnectionChanged;
        }

        void OnConnectionChanged(Session session)
        {
            // The event may be raised off the UI thread, so the button update is posted to the UI
            // thread.
            BeginInvoke(new Action(() =>
            {
                buttonBrowseNetwork.Enabled = session != null;
            }));
        }

        public void PopulateSlaves(ECATSlaveProtocolSpecs ecatSpecs, SlaveLibrary library)
        {
            // Stops monitoring and removes the old controls before the new set is built.
            ClearSlaves();

            Dictionary<byte, ECATSlaveControl> tempControls = new Dictionary<byte, ECATSlaveControl>();

            this.SafeInvoke(() =>
            {
                try
                {
                    SuspendLayout();
                    foreach (var slave in library.MappedECAT)
                    {
                        // Slaves are matched to profiles by name, using the first match. Slaves
                        // with no profile or no ECAT profile get no control.
                        var profile = library.Profiles.FirstOrDefault(x => x.Name == slave.Profile);
                        if (profile == null)
                            continue;

                        var ecatProfile = profile.ECATProfile;
                        if (ecatProfile == null)
                            continue;

                        ECATSlaveControl control = new ECATSlaveControl(ecatSpecs, slave, ecatProfile, profile);

                        // Slave ids must be unique, because Add throws on a repeated key.
                        tempControls.Add(slave.id, control);
                    }
                    // Adds controls in ascending id order, so ids 5, 2, 9 are shown as 2, 5, 9.
                    foreach (KeyValuePair<byte, ECATSlaveControl> slaveControl in tempControls.OrderBy(x => x.Key))
                    {
                        flowPanel.Controls.Add(slaveControl.Value);
                        // start monitoring again as we remove, and add and control, will stop quickly if already monitored
                        Monitor.ToggleSlave(slaveControl.Key, true);
                    }
                }
                catch (InvalidOperationException)
                {
                    // fail silently as this isn't necessarily a problem
                }
                finally
                {
                    ResumeLayout(false);
                }
            });

            // Stored only after building, so update handlers keep iterating the empty map until
            // the new set is complete.
            ecatSlaveControls = tempControls;
        }

        public void ClearSlaves()
        {
            try
            {
                this.SafeInvoke(new Action(() =>
                {
                    SuspendLayout();
                }));
                // For each slave, monitoring is stopped before its control is removed.
                foreach (var slaveControl in ecatSlaveControls)
                {
                    Monitor.ToggleSlave(slaveControl.Value.SlaveID, false);
                    this.SafeInvoke(new Action(() =>
                    {
                        flowPanel.Controls.Remove(slaveControl.Value);
                    }));
                }
                ecatSlaveControls = new Dictionary<byte, ECATSlaveControl>();
            }
            finally
            {
                // Runs in finally so layout is resumed even if a removal throws.
                this.SafeInvoke(new Action(() =>
                {
                    ResumeLayout(false);
                }));
            }
        }

        /// <summary>
        /// PLC data is tied to the PLC connection, once it's lost we need to clear all values
        /// </summary>
        public void ClearPLCData()
        {
            foreach (var slaveControl in ecatSlaveControls)
            {
                slaveControl.Value.ClearPLCData();
            }
            ledGridMasterStatus.SetValue(0, 0);
        }

        /// <summary>
        /// Example: val 5 and bit 2 give 5 &amp; 4 = 4, so the result is true.
        /// </summary>
        private bool GetBit(int val, int bit)
        {
            return (val & (1 << bit)) != 0;
        }

        public void OnStatusUpdate(MasterStatus status)
        {
            // Statuses with no ECAT part are ignored.
            if (status.ECATStatus == null)
                return;

            ECATStatus ecatStatus = (ECATStatus)status.ECATStatus;

            if (ecatStatus.OverlapDetected != overlap)
            {
                overlap = ecatStatus.OverlapDetected;
                this.SafeInvoke(new Action(() =>
                {
                    if (ecatStatus.OverlapDetected)
                        labelWarning.Text = "Warning: The current network has detected overlapping addresses. Unpredictable behaviour may occur as a result. This can also happen if an ECAT device is installed backwards. Use the Network Browser to diagnose the issue.";
                    else
                        labelWarning.Text = "";
                }));
            }

            foreach (var slaveControl in ecatSlaveControls)
            {
                slaveControl.Value.OnStatusUpdate(ecatStatus);
            }

            // At most one of the four LEDs is lit. None is lit if the mode is none of these four
            // states.
            ledGridMasterStatus.SetValue(0, (ecatStatus.ModeOfOperation == ECATState.INIT));
            ledGridMasterStatus.SetValue(1, (ecatStatus.ModeOfOperation == ECATState.PREOP));
            ledGridMasterStatus.SetValue(2, (ecatStatus.ModeOfOperation == ECATState.SAFEOP));
            ledGridMasterStatus.SetValue(3, (ecatStatus.ModeOfOperation == ECATState.OP));
        }

        public void OnPLCUpdate(PLCUpdate update)
        {
            foreach (var slaveControl in ecatSlaveControls)
            {
                slaveControl.Value.OnPLCUpdate(update);
            }
        }

        /// <summary>
        /// Left empty and base is not called, so the control draws nothing itself and no Paint
        /// handlers are raised.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
           
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);

        }

        private void button1_Click(object sender, EventArgs e)
        {
            IDE.GetSlaveEditor(null);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            Session session;
            // Does nothing when there is no session.
            if (!Session.Get(out session))
                return;
            IDE.GetNetworkBrowser(session);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The top table stacks the status panel, the button row and the warning label. Because
        /// tableLayoutPanel3 is added last and docked Top, it takes its height first and flowPanel
        /// fills the remaining space.
        /// </summary>
        private void InitializeComponent()
        {
            this.flowPanel = new FlowLayoutPanel();
            this.buttonBrowseNetwork = new Button();
            this.button1 = new Button();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.panel1 = new Panel();
            this.label1 = new Label();
            this.ledGridMasterStatus = new LEDGrid();
            this.tableLayoutPanel3 = new TableLayoutPanel();
            this.labelWarning = new Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowPanel
            // 
            this.flowPanel.AutoScroll = true;
            this.flowPanel.BackColor = Color.Black;
            this.flowPanel.BorderStyle = BorderStyle.Fixed3D;
            this.flowPanel.Dock = DockStyle.Fill;
            this.flowPanel.Location = new Point(0, 181);
            this.flowPanel.Margin = new Padding(4, 3, 4, 3);
            this.flowPanel.Name = "flowPanel";
            this.flowPanel.Size = new Size(798, 298);
            this.flowPanel.TabIndex = 0;
            // 
            // buttonBrowseNetwork
            // 
            this.buttonBrowseNetwork.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.buttonBrowseNetwork.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.buttonBrowseNetwork.Location = new Point(399, 4);
            this.buttonBrowseNetwork.Margin = new Padding(4, 3, 4, 3);
            this.buttonBrowseNetwork.Name = "buttonBrowseNetwork";
            this.buttonBrowseNetwork.Size = new Size(387, 27);
            this.buttonBrowseNetwork.TabIndex = 1;
            this.buttonBrowseNetwork.Text = "Browse Network";
            this.buttonBrowseNetwork.UseVisualStyleBackColor = true;
            this.buttonBrowseNetwork.Click += new EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.button1.Font = new Font("OCR A Extended", 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.button1.Location = new Point(4, 4);
            this.button1.Margin = new Padding(4, 3, 4, 3);
            this.button1.Name = "button1";
            this.button1.Size = new Size(387, 27);
            this.button1.TabIndex = 0;
            this.button1.Text = "Edit Device List";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.buttonBrowseNetwork, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.button1, 0, 0);
            this.tableLayoutPanel1.Location = new Point(4, 107);
            this.tableLayoutPanel1.Margin = new Padding(4, 3, 4, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 35F));
            this.tableLayoutPanel1.Size = new Size(790, 34);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.ledGridMasterStatus);
            this.panel1.Location = new Point(4, 3);
            this.panel1.Margin = new Padding(4, 3, 4, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(790, 98);
            this.panel1.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label1.Location = new Point(0, 1);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(108, 17);
            this.label1.TabIndex = 1;
            this.label1.Text = "Master Status";
            // 
            // ledGridMasterStatus
            // 
            this.ledGridMasterStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.ledGridMasterStatus.BackColor = SystemColors.ControlLight;
            this.ledGridMasterStatus.BorderStyle = BorderStyle.FixedSingle;
            this.ledGridMasterStatus.CellCount = 4;
            this.ledGridMasterStatus.ColumnCount = 4;
            this.ledGridMasterStatus.ColumnHeader = HeaderType.Text;
            this.ledGridMasterStatus.ColumnText = new string[] { "Init", "Pre-Op", "Safe-Op", "Op" };
            this.ledGridMasterStatus.GridPadding = new Size(0, 40);
            this.ledGridMasterStatus.LEDActiveColor = Color.Lime;
            this.ledGridMasterStatus.LEDInactiveColor = Color.DarkSlateGray;
            this.ledGridMasterStatus.LEDSize = new Size(13, 13);
            this.ledGridMasterStatus.Location = new Point(4, 24);
            this.ledGridMasterStatus.Margin = new Padding(4, 3, 4, 3);
            this.ledGridMasterStatus.Name = "ledGridMasterStatus";
            this.ledGridMasterStatus.ReverseOrder = true;
            this.ledGridMasterStatus.RowHeader = HeaderType.None;
            this.ledGridMasterStatus.Size = new Size(783, 69);
            this.ledGridMasterStatus.TabIndex = 0;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.AutoSize = true;
            this.tableLayoutPanel3.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.labelWarning, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel1, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel3.Dock = DockStyle.Top;
            this.tableLayoutPanel3.Location = new Point(0, 0);
            this.tableLayoutPanel3.Margin = new Padding(4, 3, 4, 3);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 3;
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            this.tableLayoutPanel3.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel3.Size = new Size(798, 181);
            this.tableLayoutPanel3.TabIndex = 1;
            // 
            // labelWarning
            // 
            this.labelWarning.AutoSize = true;
            this.labelWarning.BackColor = SystemColors.Control;
            this.labelWarning.BorderStyle = BorderStyle.Fixed3D;
            this.labelWarning.Dock = DockStyle.Fill;
            this.labelWarning.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            this.labelWarning.ForeColor = Color.Red;
            this.labelWarning.Location = new Point(3, 144);
            this.labelWarning.Name = "labelWarning";
            this.labelWarning.Padding = new Padding(10);
            this.labelWarning.Size = new Size(792, 37);
            this.labelWarning.TabIndex = 0;
            // 
            // ECATNetworkControl
            // 
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.flowPanel);
            this.Controls.Add(this.tableLayoutPanel3);
            this.Margin = new Padding(4, 3, 4, 3);
            this.Name = "ECATNetworkControl";
            this.Size = new Size(798, 479);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
