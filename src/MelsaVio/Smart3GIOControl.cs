/*
 * A WinForms panel that shows one Smart 3G I/O device in a chassis slot, with two eight-LED grids
 * for its output and input files, network and I/O power LEDs, and the device ID. The constructor
 * resolves the slot's IN and OUT files to physical addresses through the profile. OnPLCUpdate
 * looks up those addresses in each update and shows their values. OnStatusUpdate moves the slot's
 * detected and powered flags onto the UI thread. Clicking an output LED writes that bit through
 * the active session.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MelsaVio.Device;
using MelsaVio.Ladder;

namespace MelsaVio;

public class Smart3GIOControl : UserControl
{
    #region Properties ...

    public Project Project { get;  }
    public JALDANIXProfile Profile{ get;  }
    public byte ID {  get; }
    public byte Slot { get; }

    /// <summary>
    /// Lets OnLoad hook the LED handler and push the first status only once, even if load is raised
    /// again.
    /// </summary>
    bool loaded = false;

    /// <summary>
    /// When either address is null, OnPLCUpdate and OnOutputLEDChanged skip that side.
    /// </summary>
    PhysicalAddress? InputAddress { get; }

    PhysicalAddress? OutputAddress { get; }


    #endregion

    #region Ctor / Dtor / Form Event Handlers ...
    
    /// <summary>
    /// Uses a fresh project and profile and leaves ID, Slot and both addresses at their defaults,
    /// so no PLC values are ever shown.
    /// </summary>
    public Smart3GIOControl()
    {
        InitializeComponent();
        Project = Project.Create();
        Profile = new JALDANIXProfile();
    }

    public Smart3GIOControl(Project project, JALDANIXProfile profile, byte id, byte slot)
    {
        InitializeComponent();
        Project = project;
        Profile = profile;
        ID = id;
        Slot = slot;

        FileScope fileScope = new FileScope(ScopeType.JALDANIX, ScopeSubType.FirmwareSlot, Slot);
        InputAddress = profile.LogicalToPhysical(project, fileScope, FileType.IN, 1, FileAttribute.FULL, 0);

        OutputAddress = profile.LogicalToPhysical(project, fileScope, FileType.OUT, 1, FileAttribute.FULL,0);
    }

    protected override void OnLoad(EventArgs e)
    {
        if (loaded)
            return;

        loaded = true;

        deviceIDLabel.Text = ID.ToString();


        ledGridOutputs.ViewValueChanged += OnOutputLEDChanged;

        // The current status is pushed once here, because the update events only fire on later
        // changes.
        if (Session.Get(out var session) && session.Device.Status is MasterStatus status)
            OnStatusUpdate(status);
    }

    #endregion

    #region Runtime Methods ...

    /// <summary>
    /// Updates the LED element based on the Smart 3G device located in the selected slot of the chassis unit.
    /// </summary>
    public void OnStatusUpdate(MasterStatus status)
    {
        // Leaves the LEDs untouched when the status carries no JALDANIX part.
        if (status.JALDANIXStatus is not JALDANIXStatus jaldanixStatus)
            return;

        // BeginInvoke queues the LED changes onto the control's UI thread without blocking the
        // caller.
        BeginInvoke(() =>
        {
            LEDNetwork.State = jaldanixStatus.IsJALDANIXDetected(Slot);
            LEDIOPower.State = jaldanixStatus.IsJALDANIXPowered(Slot);
        });
    }

    public void OnPLCUpdate(PLCUpdate update)
    {
        if (InputAddress is not null && update.Files.TryGetValue(new MonitorAddress(InputAddress), out int inputVal))
        {
            // Only the low eight bits are shown, one per LED, so 0x1A5 displays as 0xA5.
            ledGridInputs.SetValue(0, inputVal & 0xFF);
        }

        if (OutputAddress is not null && update.Files.TryGetValue(new MonitorAddress(OutputAddress), out int outputVal))
        {
            ledGridOutputs.SetValue(0, outputVal & 0xFF);
        }
    }

    protected override CreateParams CreateParams
    {
        get
        {
            var cp = base.CreateParams;
            // Double-buffers the control and its children so frequent LED updates don't flicker.
            cp.ExStyle |= 0x02000000; // WS_EX_COMPOSITED
            return cp;
        }
    }


    #endregion

    #region Programming ...


    
    void OnOutputLEDChanged(int index, LED led)
    {
        if (Session.Get(out var session) && OutputAddress is not null)
        {
            // The LED index modulo 8 picks bit 0–7 of output word 0, so index 10 would map to bit
            // 2.
            BoolAddress address = new BoolAddress()
            {
                Scope = OutputAddress.Scope,
                Type = FileType.OUT,
                Index = 0,
                BitIndex = (byte)(index % 8)
            };

            // Writes the inverse of the LED's state: 0 when lit, 1 when dark.
            session.SetFile(address, led.State ? 0 : 1);
        }
    }

    #endregion

    #region Components ...

    private void addOverrideToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // The first argument is the slot plus 64, so slot 3 gives 67.
        SlaveOverrideWindow.AddOverride((byte)(64 + Slot), ID);
    }

    #endregion

    #region Designer ...

    private IContainer components = null;
    private Label label1;
    private Label ioIndexLabel;
    private Label deviceIDLabel;
    private LEDControl LEDNetwork;
    private Label label3;
    private LEDControl LEDIOPower;
    private LEDGrid ledGridInputs;
    private LEDGrid ledGridOutputs;
    private ContextMenuStrip contextMenuStrip1;
    private ToolStripMenuItem addOverrideToolStripMenuItem;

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
        components = new Container();
        label1 = new Label();
        ioIndexLabel = new Label();
        deviceIDLabel = new Label();
        label3 = new Label();
        ledGridOutputs = new LEDGrid();
        ledGridInputs = new LEDGrid();
        LEDIOPower = new LEDControl();
        LEDNetwork = new LEDControl();
        contextMenuStrip1 = new ContextMenuStrip(components);
        addOverrideToolStripMenuItem = new ToolStripMenuItem();
        contextMenuStrip1.SuspendLayout();
        SuspendLayout();
        // 
        // label1
        // 
        label1.Font = new Font("OCR A Extended", 10F);
        label1.ForeColor = Color.Yellow;
        label1.Location = new Point(6, 6);
        label1.Name = "label1";
        label1.Size = new Size(63, 47);
        label1.TabIndex = 0;
        label1.Text = "OUTPUTS\r\n\r\nINPUTS";
        // 
        // ioIndexLabel
        // 
        ioIndexLabel.AutoSize = true;
        ioIndexLabel.Font = new Font("OCR A Extended", 11.5F, FontStyle.Regular, GraphicsUnit.Point, 0);
        ioIndexLabel.ForeColor = Color.Yellow;
        ioIndexLabel.Location = new Point(70, 20);
        ioIndexLabel.Name = "ioIndexLabel";
        ioIndexLabel.Size = new Size(158, 17);
        ioIndexLabel.TabIndex = 2;
        ioIndexLabel.Text = "8 7 6 5 4 3 2 1";
        // 
        // deviceIDLabel
        // 
        deviceIDLabel.BackColor = Color.Navy;
        deviceIDLabel.BorderStyle = BorderStyle.Fixed3D;
        deviceIDLabel.Font = new Font("Quartz MS", 18F, FontStyle.Regular, GraphicsUnit.Point, 0);
        deviceIDLabel.ForeColor = Color.White;
        deviceIDLabel.Location = new Point(231, 13);
        deviceIDLabel.Margin = new Padding(0);
        deviceIDLabel.Name = "deviceIDLabel";
        deviceIDLabel.Size = new Size(62, 31);
        deviceIDLabel.TabIndex = 5;
        deviceIDLabel.Text = "0";
        deviceIDLabel.TextAlign = ContentAlignment.TopRight;
        // 
        // label3
        // 
        label3.Font = new Font("OCR A Extended", 10F);
        label3.ForeColor = Color.Yellow;
        label3.Location = new Point(318, 6);
        label3.Name = "label3";
        label3.Size = new Size(49, 47);
        label3.TabIndex = 6;
        label3.Text = "NET\r\n\r\nIOPWR";
        // 
        // ledGridOutputs
        // 
        ledGridOutputs.BackColor = Color.FromArgb(10, 64, 84);
        ledGridOutputs.CellCount = 8;
        ledGridOutputs.ColumnCount = 8;
        ledGridOutputs.ColumnHeader = HeaderType.None;
        ledGridOutputs.ForeColor = Color.Lime;
        ledGridOutputs.GridPadding = new Size(0, 0);
        ledGridOutputs.LEDActiveColor = Color.Lime;
        ledGridOutputs.LEDInactiveColor = Color.DarkSlateGray;
        ledGridOutputs.LEDSize = new Size(14, 14);
        ledGridOutputs.Location = new Point(72, 0);
        ledGridOutputs.Margin = new Padding(0);
        ledGridOutputs.Name = "ledGridOutputs";
        ledGridOutputs.ReverseOrder = true;
        ledGridOutputs.RowHeader = HeaderType.None;
        ledGridOutputs.Size = new Size(160, 20);
        ledGridOutputs.TabIndex = 12;
        // 
        // ledGridInputs
        // 
        ledGridInputs.BackColor = Color.FromArgb(10, 64, 84);
        ledGridInputs.CellCount = 8;
        ledGridInputs.ColumnCount = 8;
        ledGridInputs.ColumnHeader = HeaderType.None;
        ledGridInputs.ForeColor = Color.Lime;
        ledGridInputs.GridPadding = new Size(0, 0);
        ledGridInputs.LEDActiveColor = Color.Lime;
        ledGridInputs.LEDInactiveColor = Color.DarkSlateGray;
        ledGridInputs.LEDSize = new Size(14, 14);
        ledGridInputs.Location = new Point(72, 37);
        ledGridInputs.Margin = new Padding(0);
        ledGridInputs.Name = "ledGridInputs";
        ledGridInputs.ReverseOrder = true;
        ledGridInputs.RowHeader = HeaderType.None;
        ledGridInputs.Size = new Size(160, 20);
        ledGridInputs.TabIndex = 11;
        // 
        // LEDIOPower
        // 
        LEDIOPower.ActiveColor = Color.Lime;
        LEDIOPower.ForeColor = Color.Yellow;
        LEDIOPower.InactiveColor = Color.DarkSlateGray;
        LEDIOPower.Location = new Point(300, 37);
        LEDIOPower.Name = "LEDIOPower";
        LEDIOPower.Shape = LED.DrawShape.Square;
        LEDIOPower.Size = new Size(16, 16);
        LEDIOPower.State = false;
        LEDIOPower.TabIndex = 7;
        // 
        // LEDNetwork
        // 
        LEDNetwork.ActiveColor = Color.Lime;
        LEDNetwork.ForeColor = Color.Yellow;
        LEDNetwork.InactiveColor = Color.DarkSlateGray;
        LEDNetwork.Location = new Point(300, 6);
        LEDNetwork.Name = "LEDNetwork";
        LEDNetwork.Shape = LED.DrawShape.Square;
        LEDNetwork.Size = new Size(16, 16);
        LEDNetwork.State = false;
        LEDNetwork.TabIndex = 5;
        // 
        // contextMenuStrip1
        // 
        contextMenuStrip1.Items.AddRange(new ToolStripItem[] { addOverrideToolStripMenuItem });
        contextMenuStrip1.Name = "contextMenuStrip1";
        contextMenuStrip1.Size = new Size(145, 26);
        // 
        // addOverrideToolStripMenuItem
        // 
        addOverrideToolStripMenuItem.Name = "addOverrideToolStripMenuItem";
        addOverrideToolStripMenuItem.Size = new Size(144, 22);
        addOverrideToolStripMenuItem.Text = "Add Override";
        addOverrideToolStripMenuItem.Click += addOverrideToolStripMenuItem_Click;
        // 
        // Smart3GIOControl
        // 
        BackColor = Color.FromArgb(10, 64, 84);
        BorderStyle = BorderStyle.Fixed3D;
        ContextMenuStrip = contextMenuStrip1;
        Controls.Add(deviceIDLabel);
        Controls.Add(ledGridOutputs);
        Controls.Add(ledGridInputs);
        Controls.Add(LEDIOPower);
        Controls.Add(label3);
        Controls.Add(LEDNetwork);
        Controls.Add(ioIndexLabel);
        Controls.Add(label1);
        MinimumSize = new Size(365, 60);
        Name = "Smart3GIOControl";
        Size = new Size(370, 65);
        contextMenuStrip1.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
