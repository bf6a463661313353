/*
 * Shows one ECAT slave as a panel with its address, profile name, online status, four input and
 * four output LEDs, and a button that can expand into a listing of every PDO value. PLC data comes
 * in through OnPLCUpdate and status through OnStatusUpdate; both marshal onto the UI thread. They
 * share the updateExt flag with the Expanded setter, and the listing is rebuilt only on the next
 * PLC update after that flag is set. OnLoad must run before updates can fill the extended arrays,
 * because it sizes them from the PDO maps. Clicking an output LED writes that output back through
 * the current session.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using Device;
using Ladder;


namespace Studio
{
    public class ECATSlaveControl : UserControl
    {
        /// <summary>
        /// Shared by every instance; each control's OnLoad replaces it with a brush of that
        /// control's BackColor.
        /// </summary>
        private static Brush backgroundBrush = new SolidBrush(Color.Gray);
        /// <summary>
        /// Copied from each listing rebuild and read when collapsing, to add the out-of-range note
        /// to the button text.
        /// </summary>
        bool rangeException;

        public XMLSlaveConfig Config { get; private set; }

        public SlaveProfile Profile { get; private set; }

        public ECATProfile ECATProfile { get; private set; }


        bool expanded;
        /// <summary>
        /// Does nothing while the button is hidden. Expanding needs a non-OFFLINE status and a
        /// profile, and shows "--" until the next PLC update rebuilds the text.
        /// </summary>
        public bool Expanded
        {
            get { return expanded; }
            set
            {
                if (!buttonExtData.Visible)
                {
                    return;
                }
                if (!expanded && value && (labelStatus.Text != "OFFLINE") && Profile != null)
                {
                    this.SafeInvoke(() => { buttonExtData.Text = "--"; });
                    expanded = true;
                    updateExt = true;
                }
                else if (expanded)
                {
                    // The note is right-aligned in 22 characters, so with no range error the text
                    // ends in 22 spaces.
                    this.SafeInvoke(() => { buttonExtData.Text = $"Display Extended Data {(rangeException ? "-Out Of Range!" : ""),22}"; });
                    expanded = false;
                }
            }
        }

        byte slaveAddress;
        public byte SlaveAddress
        {
            get { return slaveAddress; }
            set
            {
                // Addresses above 63 are ignored, so the old value and label stay; setting 64 on a
                // new control leaves "--".
                if (value > 63)
                {
                    return;
                }
                slaveAddress = value;
                labelAddress.Text = value.ToString();
            }
        }

        public string SlaveAddressText => labelAddress.Text;


        /// <summary>
        /// Empty until OnLoad sizes it to the TxPDO map, so the index checks in OnPLCUpdate drop
        /// every input value before load.
        /// </summary>
        int[] extendedInputs = [];

        int[] extendedOutputs = [];

        bool paramOutputInputFocus;

        string paramOutputText = "";

        /// <summary>
        /// Lets OnLoad run only once, so the font binding and LED handler are not added twice.
        /// </summary>
        bool loaded;

        /// <summary>
        /// Set when an extended value arrives or on expanding, and cleared once the button text is
        /// rebuilt.
        /// </summary>
        bool updateExt;

        /// <summary>
        /// Last known state, so OnStatusUpdate changes the UI only on a transition.
        /// </summary>
        bool online;

        /// <summary>
        /// Builds an empty config and profile and registers the ECAT profile under
        /// SlaveProtocol.ECAT; the address stays 0.
        /// </summary>
        public ECATSlaveControl()
        {
            InitializeComponent();
            Config = new XMLECATConfig();
            ECATProfile = new ECATProfile();
            Profile = new SlaveProfile();
            Profile.ProtocolProfiles[SlaveProtocol.ECAT] = ECATProfile;
        }

        public ECATSlaveControl(XMLSlaveConfig config, SlaveProfile profile, ECATProfile ecatProfile)
        {
            InitializeComponent();
            Config = config;
            Profile = profile;
            ECATProfile = ecatProfile;
            // Goes through the setter, so a config id above 63 leaves the address at 0 and the
            // label at "--".
            SlaveAddress = config.id;
        }

        /// <summary>
        /// The arrays are sized before the first OnPLCUpdate call. The button is hidden when both
        /// PDO maps are empty, which turns the Expanded setter into a no-op.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (loaded) return;
            loaded = true;
            backgroundBrush = new SolidBrush(BackColor);
            DataBindings.Add(new Binding("Font", UIViewModel.Instance, nameof(UIViewModel.Instance.DefaultFont)));
            labelDevice.Text = Config.Profile;
            ledGridInputs.CellCount = ECATProfile.InputCount;
            ledGridOutputs.CellCount = ECATProfile.OutputCount;
            extendedOutputs = new int[ECATProfile.RxPDOMap.PdoOBJ.Length];
            extendedInputs = new int[ECATProfile.TxPDOMap.PdoOBJ.Length];

            if (extendedInputs.Length == 0 && extendedOutputs.Length == 0)
                buttonExtData.Visible = false;

            ledGridOutputs.ViewValueChanged += OnOutputLEDChanged;

            if (Session.Get(out var session))
                OnStatusUpdate(session.Status);
            OnPLCUpdate(Monitor.CurrentState);
            base.OnLoad(e);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Sets WS_EX_COMPOSITED, so Windows paints the control and its children
                // double-buffered to reduce flicker.
                cp.ExStyle |= 0x02000000;
                return cp;
            }
        }

        /// <summary>
        /// Stores each IN or OUT value whose index fits the extended arrays, and drives the LEDs
        /// from the low byte of the entry at InputIndex or OutputIndex. For example, IN value 300
        /// at index 2 becomes (byte)44, binary 101100, which lights input LEDs 2 and 3; bit 5 is
        /// beyond the four LEDs.
        /// </summary>
        public void OnPLCUpdate(PLCUpdate update)
        {
            try
            {
                this.SafeInvoke(() =>
                {
                    if (ECATProfile == null) return;

                    var plcData = update.Files[new FileScope(ScopeType.SLAVE, SlaveAddress)];
                    if (plcData != null)
                    {
                        foreach (var data in plcData)
                        {
                            switch (data.Key.Type)
                            {
                                case FileType.IN:
                                    if (data.Key.Index == ECATProfile.InputIndex) SetInputs((byte)data.Value);
                                    if (data.Key.Index < extendedInputs.Length)
                                    {
                                        extendedInputs[data.Key.Index] = data.Value;
                                        updateExt = true;
                                    }
                                    break;

                                case FileType.OUT:
                                    if (data.Key.Index == ECATProfile.OutputIndex) SetOutputs((byte)data.Value);
                                    if (data.Key.Index < extendedOutputs.Length)
                                    {
                                        extendedOutputs[data.Key.Index] = data.Value;
                                        updateExt = true;
                                    }
                                    break;
                            }
                        }
                    }

                    // When collapsed, the text goes back to "Display Extended Data". When
                    // expanded, each line shows the index right-aligned in 2, the name
                    // left-aligned in 20, the value right-aligned in 6, and the units left-aligned
                    // in 3.
                    if (updateExt)
                    {
                        string temp = expanded ? $"Extended Data\n" : "Display Extended Data";
                        updateExt = false;
                        bool outOfRange = false;
                        var outputProf = ECATProfile.RxPDOMap.PdoOBJ;
                        var inputProf = ECATProfile.TxPDOMap.PdoOBJ;
                        if (expanded)
                        {
                            temp += $"OUTPUTS\n";
                            for (int i = 0; i < extendedOutputs.Length; i++)
                            {
                                if (extendedOutputs.Length != 0)
                                    temp += $"{i,2}:{outputProf[i].Name,-20} = {extendedOutputs[i],6} {outputProf[i].Units,-3}\n";
                            }
                            temp += $"INPUTS\n";
                            for (int i = 0; i < extendedInputs.Length; i++)
                            {
                                if (extendedInputs.Length != 0)
                                    temp += $"{i,2}:{inputProf[i].Name,-20} = {extendedInputs[i],6} {inputProf[i].Units,-3}\n";
                            }
                        }
                        rangeException = outOfRange;
                        buttonExtData.Text = temp;
                    }
                });
            }
            catch (System.InvalidOperationException) { }                
        }

        /// <summary>
        /// Queued with BeginInvoke, which throws InvalidOperationException when the handle does not
        /// exist yet; the exception is swallowed. Going offline collapses the listing even though
        /// the button was just disabled, because the setter checks Visible, not Enabled.
        /// </summary>
        public void OnStatusUpdate(MasterStatus status)
        {
            try
            {
                BeginInvoke(new Action(() =>
                {
                    var keepData = false;
                    bool tempOnline = status.IsECATOnline(slaveAddress);
                    if (online != tempOnline)
                    {
                        keepData = true;
                        online = tempOnline;
                    }
                    if (keepData)
                    {
                        if (online)
                        {
                            labelStatus.Text = "ONLINE";
                            buttonExtData.Enabled = true;
                            labelStatus.BackColor = Color.FromArgb(0, 100, 0);
                            BackColor = Color.FromArgb(80, 80, 80);
                        }
                        else
                        {
                            buttonExtData.Enabled = false;
                            Expanded = false;
                            labelStatus.Text = "OFFLINE";
                            labelStatus.BackColor = Color.FromArgb(100, 0, 0);
                            BackColor = Color.FromArgb(45, 45, 45);
                            // Resets all eight LEDs; the extended arrays keep their last values.
                            ClearPLCData();
                        }
                    }
                }));
            }
            catch (System.InvalidOperationException) { }
        }

        public void ClearPLCData()
        {
            this.SafeInvoke(() =>
            {
                SetInputs(0);
                SetOutputs(0);
            });
        }

        /// <summary>
        /// Only bits 0 to 3 are used, bit i for pin i; 0x05 lights pins 0 and 2.
        /// </summary>
        public void SetInputs(byte pinStates)
        {
            for (int i = 0; i < 4; i++)
                SetInput(i, (pinStates & (1 << i)) != 0);
        }

        public void SetInput(int pin, bool state)
        {            
            ledGridInputs.SetValue(pin, state);
        }

        public bool GetInput(int pin)
        {
            // Gives false when the grid has no cell at that pin.
            return ledGridInputs[pin]?.State ?? false;
        }

        public void SetOutputs(byte pinStates)
        {
            for (int i = 0; i < 4; i++)
                SetOutput(i, (pinStates & (1 << i)) != 0);
        }

        public void SetOutput(int pin, bool state)
        {
            // Unlike SetInput, this checks the pin against the grid's cell count first.
            if (pin < ledGridOutputs.CellCount)
                ledGridOutputs.SetValue(pin, state);
        }

        /// <summary>
        /// Cells map to outputs modulo 4, so cell 5 writes output 1. The value written is 0 when
        /// the LED's State is true and 1 when it is false, and nothing is written without a
        /// session.
        /// </summary>
        void OnOutputLEDChanged(int index, LED led)
        {
            if (Session.Get(out var session))
            {
                if (FileAddress.DoTypeMapping(new FileScope(ScopeType.SLAVE, slaveAddress), FileType.OUT, (byte)(index % 4), FileAttribute.None, out var address))
                    session.SetFile(address, led.State ? 0 : 1);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Painting is skipped when the clip rectangle is empty.
            if (!e.ClipRectangle.IsEmpty)
                base.OnPaint(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (!e.ClipRectangle.IsEmpty)
                base.OnPaintBackground(e);
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Opens an override for this slave with a starting value of 0.
            SlaveOverrideWindow.AddOverride(SlaveAddress, 0);
        }

        private void buttonExtData_Click(object sender, EventArgs e)
        {
            Expanded = !Expanded;
        }

        void ASISlaveControl_Click(object sender, EventArgs e)
        {
            // A click on the panel background moves focus to the address label.
            labelAddress.Focus();
        }
    }
}
