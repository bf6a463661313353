/*
 * A WinForms user control that shows one ECAT slave: its channel address, device name, bus state,
 * firmware version, input and output LED grids, and a button whose text can expand into a list of
 * PDO values. Two entry points feed it, and both run their work on the UI thread. OnStatusUpdate
 * supplies the online flag and bus state. OnPLCUpdate supplies the slave status dictionary and
 * process data files. Change-tracking setters raise Updated, which tells OnPLCUpdate to redraw the
 * status area through UpdateStatusText. Clicking an output LED writes a bit back through the
 * session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelsaVio.Device;
using MelsaVio.Ladder;
using MelsaVio.Views;

namespace MelsaVio;

public partial class ECATSlaveControl : UserControl
{
	/// <summary>
	/// One slot per TxPDO object of the current profile, sized in SetProfile; an IN file's index
	/// selects the slot it fills.
	/// </summary>
	private int[] extendedInputs = [];
	/// <summary>
	/// One slot per RxPDO object, filled from OUT files the same way as the inputs.
	/// </summary>
	private int[] extendedOutputs = [];
	private bool rangeException, expanded;
	private byte slaveAddress;
	private bool mismatch;
	private ushort firmwareVersion;
	private ushort productID;
	public ECATSlaveProtocolSpecs? ECATSpecs { get; private set; }
	public XMLSlaveConfig? Config { get; private set; }
	public ECATProfile? ECATProfile { get; private set; }
	public SlaveProfile? SlaveProfile { get; private set; }

	/// <summary>
	/// Does nothing while the button is hidden. Opening also requires the status not to read
	/// OFFLINE; it shows a placeholder and sets updateExt so the next OnPLCUpdate writes the full
	/// list. Closing restores the caption, with the range suffix right-aligned in 22 characters.
	/// </summary>
	public bool Expanded
	{
		get => expanded;
		set
		{
			if (!buttonExtData.Visible)
				return;

			if (!expanded && value && labelStatus.Text != "OFFLINE")
			{
				this.SafeInvoke(() => { buttonExtData.Text = "--"; });
				expanded = true;
				updateExt = true;
			}
			else if (expanded)
			{
				this.SafeInvoke(() => { buttonExtData.Text = $"Display Extended Data {(rangeException ? "-Out Of Range!" : ""),22}"; });
				expanded = false;
			}
		}
	}
	public byte SlaveID { get; }
	/// <summary>
	/// Values above MaxSlaves are ignored. Worked example with SlavesPerChannel 16: address 20
	/// gives port 1 + 19/16 = 2 and channel 19 % 16 + 1 = 4, so the label shows "2-4". Address 5
	/// shows "5", and address 0 shows "0", because integer division truncates -1/16 to 0.
	/// </summary>
	public byte SlaveAddress
	{
		get => slaveAddress;
		set
		{
			if (value > ECATSpecs.MaxSlaves)
				return;
			slaveAddress = value;
			var portNum = 1 + (value - 1) / ECATSpecs.SlavesPerChannel;
			var chName = portNum > 1 ? portNum.ToString() + "-" : "";
			var channelAddress = value == 0 ? 0 : (value - 1) % ECATSpecs.SlavesPerChannel + 1;
			labelAddress.Text = $"{chName}{channelAddress}";
		}
	}
	/// <summary>
	/// Raises Updated only when the assigned value differs from the current one, like the setters
	/// below.
	/// </summary>
	private SlaveStatus SlaveStatus
	{
		get => slaveStatus;
		set
		{
			if (value == slaveStatus)
				return;
			slaveStatus = value;
			Updated = true;
		}
	}
	public bool Online { get; set; } = false;
	public ECATState State { get; set; }
	public bool Mismatch
	{
		get => mismatch;
		set
		{
			if (value == mismatch)
				return;
			mismatch = value;
			Updated = true;
		}
	}
	/// <summary>
	/// Dirty flag that tells OnPLCUpdate to redraw the status area.
	/// </summary>
	public bool Updated { get; set; } = false;
	public bool FirmwareMode
	{
		get => firmwareMode;
		set
		{
			if (value == firmwareMode)
				return;
			firmwareMode = value;
			Updated = true;
		}
	}
	public ushort FirmwareVersion
	{
		get => firmwareVersion;
		set
		{
			if (value == firmwareVersion)
				return;
			firmwareVersion = value;
			Updated = true;
		}
	}
	public ushort ProductID
	{
		get => productID;
		set
		{
			if (value == productID)
				return;
			productID = value;
			Updated = true;
		}
	}
	/// <summary>
	/// Picks one of three displays: offline or mismatch, boot mode, or running in firmware.
	/// </summary>
	private void UpdateStatusText()
	{
		// VERSION DISPLAY DUTY
		byte revision = (byte)FirmwareVersion;
		// The high byte is the version and the low byte the revision, so 0x0103 renders as "V1.03"
		// and 0 renders as empty.
		byte version = (byte)(FirmwareVersion >> 8);
		var text = FirmwareVersion == 0 ? "" : $"V{version}.{revision:D2}";

		// MISMATCH CHECK
		var mismatch = ProductID != 0 && ProductID != ECATProfile.Eep_id;

		// CHECK FOR CONNECTION LOSS
		if ((!Online || (State == ECATState.NONE)) || mismatch)
		{
			// Reached when the slave is offline, in state NONE, or reports a product ID that
			// differs from the profile's Eep_id; the control collapses the list and blanks the
			// LEDs.
			labelVersion.Text = "";
			buttonExtData.Enabled = false;
			Expanded = false;
			labelStatus.Text = mismatch ? "MISMATCH" : "OFFLINE";
			labelStatus.BackColor = Color.FromArgb(100, 0, 0);
			BackColor = Color.FromArgb(45, 45, 45);
			ClearPLCData();
			return;
		}

		// BOOT MODE
		if (!FirmwareMode)
		{
			// FirmwareMode false means the slave is in boot mode; the state name is shown with the
			// BOOT prefix.
			labelVersion.Text = text;
			buttonExtData.Enabled = true;
			labelStatus.Text = $"BOOT {State}";
			labelStatus.BackColor = Color.FromArgb(130, 100, 0);
			BackColor = Color.FromArgb(80, 80, 80);
			return;
		}

		// ONLINE WITH DEVICE
		labelVersion.Text = text;
		buttonExtData.Enabled = true;
		// States below OP are shown amber with their name; OP and above are shown green.
		labelStatus.Text = State == ECATState.OP ? "ONLINE" : State.ToString();
		labelStatus.BackColor = State < ECATState.OP ? Color.FromArgb(130, 100, 0) : Color.FromArgb(0, 100, 0);
		BackColor = Color.FromArgb(80, 80, 80);
	}

	private SlaveStatus slaveStatus = new();
	/// <summary>
	/// Starts true, so a slave whose dictionary lacks the key is treated as running firmware.
	/// </summary>
	private bool firmwareMode = true;
	#region Init
	/// <summary>
	/// Fills in a sample profile and the default specs so the control can be built with no
	/// arguments.
	/// </summary>
	public ECATSlaveControl()
	{
		InitializeComponent();
		Config = new XMLECATConfig();
		ECATProfile = MelsaVio.Device.ECATProfile.DesignSample;
		SlaveProfile = MelsaVio.Device.SlaveProfile.ProfGX20;
		ECATSpecs = MelsaVio.Device.ECATSlaveProtocolSpecs.Default;
	}
	public ECATSlaveControl(ECATSlaveProtocolSpecs ecatSpecs, XMLSlaveConfig config, ECATProfile profile, SlaveProfile slaveProfile)
	{
		InitializeComponent();
		// ECATSpecs must be assigned before SlaveAddress, because that setter reads MaxSlaves and
		// SlavesPerChannel from it.
		ECATSpecs = ecatSpecs;
		Config = config;
		ECATProfile = profile;
		SlaveProfile = slaveProfile;
		SlaveAddress = config.address;
		SlaveID = config.id;
	}
	private bool loaded;
	private bool updateExt;

	/// <summary>
	/// The loaded flag makes this body run only once. It pushes the current session status and PLC
	/// state at once rather than waiting for the next update.
	/// </summary>
	protected override void OnLoad(EventArgs e)
	{
		if (loaded)
			return;

		loaded = true;
		backgroundBrush = new SolidBrush(BackColor);

		DataBindings.Add(new Binding(nameof(Font), UIViewModel.Instance, nameof(UIViewModel.DefaultFont)));
		SetProfile(SlaveProfile, ECATProfile);
		ledGridOutputs.ViewValueChanged += OnOutputLEDChanged;
		if (Session.Get(out var session))
		{
			if (session.Device.Status?.ECATStatus is { } ecatStatus)
			{
				OnStatusUpdate(ecatStatus);
			}
		}

		OnPLCUpdate(Monitor.CurrentState);
		base.OnLoad(e);
	}

	/// <summary>
	/// Sizes the LED grids and extended arrays from the profile; reallocating the arrays discards
	/// stored values. The extended data button is hidden when both PDO maps are empty.
	/// </summary>
	private void SetProfile(SlaveProfile slaveProfile, ECATProfile ecatProfile)
	{
		SlaveProfile = slaveProfile;
		ECATProfile = ecatProfile;
		labelDevice.Text = slaveProfile.Name;
		ledGridInputs.CellCount = ECATProfile.InputCount;
		ledGridOutputs.CellCount = ECATProfile.OutputCount;
		extendedOutputs = new int[ECATProfile.RxPDOMap.PdoOBJ.Length];
		extendedInputs = new int[ECATProfile.TxPDOMap.PdoOBJ.Length];
		if (extendedInputs.Length == 0 && extendedOutputs.Length == 0)
			buttonExtData.Visible = false;
	}
	protected override CreateParams CreateParams
	{
		get
		{
			var cp = base.CreateParams;
			cp.ExStyle |= 0x02000000;  // WS_EX_COMPOSITED
			return cp;
		}
	}
	#endregion

	#region Event Handling
	/// <summary>
	/// A missing FirmwareMode entry counts as firmware mode, and a missing Version or ProductID
	/// counts as 0. An InvalidOperationException from marshalling is swallowed.
	/// </summary>
	public void OnPLCUpdate(PLCUpdate update)
	{
		try
		{
			this.SafeInvoke(() =>
			{
				if (ECATProfile is null)
					return;
				// REPORT DISCONNECTED STATUS HERE
				FirmwareMode = SlaveStatus.Dictionary.TryGetValue(nameof(FirmwareMode), out var fMode) ? fMode == 1 : true;
				FirmwareVersion = SlaveStatus.Dictionary.TryGetValue("Version", out var version) ? (ushort)version : (ushort)0;
				ProductID = SlaveStatus.Dictionary.TryGetValue(nameof(ProductID), out var productID) ? (ushort)productID : (ushort)0;


				// On a product mismatch, the library profile whose Eep_id matches the reported ID
				// is swapped in. Mismatch stays true for this pass and clears on the next pass,
				// when the IDs agree.
				if (ProductID != 0 && ECATProfile.Eep_id != ProductID)
				{
					Mismatch = true;
					var profile = SlaveLibrary.SlaveProfiles.Select(x => x.Value).FirstOrDefault(profile => profile.ECATProfile?.Eep_id == ProductID);
					if (profile is not null && profile.ECATProfile is { } eCATProfile)
						SetProfile(profile, eCATProfile);
				}
				else
				{
					Mismatch = false;
				}


				if (Updated)
				{
					UpdateStatusText();
				}

				// Only files scoped to this slave's firmware slot are read. The file at InputIndex
				// or OutputIndex drives the LEDs through its low byte, and any index within the
				// array is also stored for the extended list.
				if (update.Files[new FileScope(ScopeType.ECAT, ScopeSubType.FirmwareSlot, SlaveID)] is { } files)
				{
					foreach (var file in files)
					{
						switch (file.Key.Type)
						{
							case FileType.IN:
								if (file.Key.Index == ECATProfile.InputIndex)
									SetInputs((byte)file.Value);
								if (extendedInputs is not null and { Length: > 0 })
								{
									if (file.Key.Index < extendedInputs.Length)
									{
										updateExt = true;
										extendedInputs[file.Key.Index] = file.Value;
									}
								}
								break;
							case FileType.OUT:
								if (file.Key.Index == ECATProfile.OutputIndex)
									SetOutputs((byte)file.Value);
								if (extendedOutputs is not null and { Length: > 0 })
								{
									if (file.Key.Index < extendedOutputs.Length)
									{
										updateExt = true;
										extendedOutputs[file.Key.Index] = file.Value;
									}
								}
								break;
						}
					}
				}

				// The text is rebuilt only when flagged; when collapsed, it reverts to the plain
				// caption.
				if (updateExt)
				{
					string exData = expanded ? "Extended Data\n" : "Display Extended Data";
					updateExt = false;
					bool rangeEx = false;

					var rxPDOs = ECATProfile.RxPDOMap.PdoOBJ;
					var txPDOs = ECATProfile.TxPDOMap.PdoOBJ;

					if (expanded)
					{
						if (extendedOutputs is not null)
						{
							exData += "OUTPUTS\n";
							for (int i = 0; i < extendedOutputs.Length; i++)
							{
								if (extendedOutputs.Length == 0)
									continue;

								var val = extendedOutputs[i];
								var bits = rxPDOs[i].UtilizedBits;
								if (bits > 0)
								{
									// A value is masked to its utilized bits. For example, 12 bits
									// gives mask 0xFFF, so 0x1234 becomes 0x234. 32 or more bits
									// keeps every bit, and 0 bits leaves the value unmasked.
									int mask = bits >= 32 ? -1 : (1 << bits) - 1;
									val &= mask;
								}
								// Binary output is zero-padded to the bit width; hex output is
								// lowercase and unpadded.
								string str = rxPDOs[i].Format switch
								{
									PDOFormat.Binary => Convert.ToString(val, 2).PadLeft(bits, '0'),
									PDOFormat.Hex => "0x" + Convert.ToString(val, 16),
									_ => val.ToString()
								};
								// Row layout: the index right-aligned in 2 characters, the name
								// left-aligned in 20, then the value and units.
								exData += $"{i,2}:{rxPDOs[i].Name,-20} = {str} {rxPDOs[i].Units,-3}\n";
							}
						}

						if (extendedInputs is not null)
						{
							exData += "INPUTS\n";
							for (int i = 0; i < extendedInputs.Length; i++)
							{
								if (extendedInputs.Length == 0)
									continue;

								var val = extendedInputs[i];
								var bits = txPDOs[i].UtilizedBits;
								if (bits > 0)
								{
									int mask = bits >= 32 ? -1 : (1 << bits) - 1;
									val &= mask;
								}
								string str = txPDOs[i].Format switch
								{
									PDOFormat.Binary => Convert.ToString(val, 2).PadLeft(bits, '0'),
									PDOFormat.Hex => "0x" + Convert.ToString(val, 16),
									_ => val.ToString()
								};
								exData += $"{i,2}:{txPDOs[i].Name,-20} = {str} {txPDOs[i].Units,-3}\n";
							}
						}
					}

					rangeException = rangeEx;
					buttonExtData.Text = exData;
				}

			});
		}
		catch (InvalidOperationException)
		{
		}
	}

	/// <summary>
	/// Queued onto the UI thread with BeginInvoke. If SlaveID lies beyond the state array, the
	/// current state is kept.
	/// </summary>
	public void OnStatusUpdate(ECATStatus status)
	{
		try
		{
			BeginInvoke(new Action(() =>
			{
				var update = false;

				var online = status.IsECATOnline(SlaveID);
				var state = SlaveID < status.ECATSlaveState.Length ? status.ECATSlaveState[SlaveID] : State;
				if (Online != online)
				{
					update = true;
					Online = online;
				}
				if (SlaveID < status.ECATSlaveState.Length && State != status.ECATSlaveState[SlaveID])
				{
					update = true;
					// On a rise from below OP to OP or above, the session slave is matched by
					// physical or alias address, following the project setting. Its status is
					// stored, and every profile data event with a Connect trigger is queued.
					if (state >= ECATState.OP && State < ECATState.OP)
					{
						if (Session.Get(out var session))
						{
							if (session.Device.Project is { } project)
							{
								if (session.Device.Slaves.Values.FirstOrDefault(x => project.ProjectSettings.PhysicalAddressing ? SlaveID == x.PhysicalAddress : SlaveAddress == x.AliasAddress) is { } statusMatch)
								{
									SlaveStatus = statusMatch;
									foreach (var dataEvent in SlaveProfile.DataEvents.Where(x => x.Triggers.Contains(SlaveDataTrigger.Connect)))
									{
										var evt = new QueuedSlaveEvent()
										{
											DataEvent = dataEvent,
											Status = statusMatch,
											Profile = SlaveProfile,
											Session = session,
											SlaveAddress = SlaveAddress
										};
										session.QueueEvent(evt);
									}
								}
							}
						}
					}

					State = status.ECATSlaveState[SlaveID];
				}
				if (update)
				{
					UpdateStatusText();
				}
			}));
		}
		catch (InvalidOperationException)
		{
		}
	}
	#endregion
	public void ClearPLCData()
	{
		this.SafeInvoke(() =>
		   {
			   SetInputs(0);
			   SetOutputs(0);
		   });
	}

	/// <summary>
	/// Bit i lights LED i for each of InputCount LEDs; 0b101 lights LEDs 0 and 2. Indices of 8 or
	/// more always read off, since the source is a byte.
	/// </summary>
	public void SetInputs(byte pinStates)
	{
		for (int i = 0; i < ECATProfile.InputCount; i++)
			SetInput(i, (pinStates & (1 << i)) != 0);
	}
	public void SetInput(int pin, bool state)
	{
		ledGridInputs.SetValue(pin, state);
	}
	public bool GetInput(int pin)
	{
		return ledGridInputs[pin]?.State ?? false;
	}

	public void SetOutputs(byte pinStates)
	{
		for (int i = 0; i < ECATProfile.OutputCount; i++)
			SetOutput(i, (pinStates & (1 << i)) != 0);
	}

	/// <summary>
	/// Pins beyond the grid are ignored.
	/// </summary>
	public void SetOutput(int pin, bool state)
	{
		if (pin >= ledGridOutputs.CellCount)
			return;
		ledGridOutputs.SetValue(pin, state);
	}

	/// <summary>
	/// Writes the opposite of the LED's State into bit index of the output word at OutputIndex, so
	/// a lit LED writes 0.
	/// </summary>
	private void OnOutputLEDChanged(int index, LED led)
	{
		if (index >= ECATProfile.OutputCount)
			return;

		if (Session.Get(out var session))
		{
			FileScope scope = new(ScopeType.ECAT, ScopeSubType.FirmwareSlot, SlaveID);
			BoolAddress address = new()
			{
				Scope = scope,
				Type = FileType.OUT,
				Index = ECATProfile.OutputIndex,
				BitIndex = (byte)index,
			};
			session.SetFile(address, led.State ? 0 : 1);
		}
	}
	/// <summary>
	/// Painting is skipped for empty clip rectangles, here and in the background override.
	/// </summary>
	protected override void OnPaint(PaintEventArgs e)
	{
		if (!e.ClipRectangle.IsEmpty)
			base.OnPaint(e);
	}
	protected override void OnPaintBackground(PaintEventArgs e)
	{
		if (!e.ClipRectangle.IsEmpty)
			base.OnPaintBackground(e);

	}
	private static Brush backgroundBrush = new SolidBrush(Color.Gray);

	private void toolStripMenuItem1_Click(object sender, EventArgs e)
	{
		SlaveOverrideWindow.AddOverride(SlaveID, 0);
	}

	private void buttonExtData_Click(object sender, EventArgs e)
	{
		Expanded = !Expanded;
	}

	/// <summary>
	/// Clicking the control body moves focus to the address label.
	/// </summary>
	private void ASISlaveControl_Click(object sender, EventArgs e)
	{
		labelAddress.Focus();
	}

	/// <summary>
	/// Opens an SDO window for the configured address and the current profile.
	/// </summary>
	private void readWriteSDOToolStripMenuItem_Click(object sender, EventArgs e)
	{
		new SDOInterfaceView(Config.address, ECATProfile).Show();
	}
}
