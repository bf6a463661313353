/*
 * Runs a network stress test against one device and shows the results in a small always-on-top
 * window. A background loop started from OnLoad repeatedly sends batches of random-payload UDP and
 * EIP test messages, then requests a diagnostic report and parses the replies into
 * msgDiagnosticReport objects. From the last report it formats sent and dropped counts and
 * frequencies into a shared string, which a 50 ms timer copies into StatsLabel. The Start and Stop
 * buttons toggle Running, and closing the form cancels the loop and disposes the socket.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using MelsaVio.Device;


namespace MelsaVio;


public partial class Diagnostics : Form
{
    #region MessageDefs

    /// <summary>
    /// Sequential layout keeps the fields in declared order, and ByValArray places upgBfr inline as
    /// exactly 1000 bytes, matching the 1000-byte data buffer copied in by Send.
    /// </summary>
    [StructLayout( LayoutKind.Sequential )]
    public class msgNetTest
    {
        public uint MsgSign = 0xAA43_21BB;
        public uint MsgType = 0x9118;
        public uint MsgCntr;
        public uint BfrWordSize;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 1000 )] public byte[] upgBfr = new byte[1000];
    }

    [StructLayout( LayoutKind.Sequential )]
    public class msgEIPNetTest
    {
        public ushort MsgType = 0xBADD;
        public ushort Length= 0x22;
        public uint Key = 0x9A8A_7B6B;
        public uint MsgCntr;
        public uint BfrWordSize;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 1000 )] public byte[] upgBfr = new byte[1000];
    }

    /// <summary>
    /// Parsed from report replies by Create and read by DoTaskAsync. Create reads 22 uints in field
    /// order (5 + 5 + 1 + 1 + 10).
    /// </summary>
    [StructLayout( LayoutKind.Sequential )]
    class msgDiagnosticReport : ISpanObject<msgDiagnosticReport>
    {
        #region Properties

        /// <summary>
        /// TryCopyTo copies nothing and returns false if the source is longer than the array, and
        /// that result is ignored here, so an oversized span leaves the array zeroed.
        /// </summary>
        public ReadOnlySpan<uint> TestCounters { set => value.TryCopyTo( testCounters ); }

        public ReadOnlySpan<uint> TaskFrequency { set => value.TryCopyTo( taskFrequency ); }

        public ReadOnlySpan<uint> Reserved { set => value.TryCopyTo( reserved ); }

        #endregion

        #region ISpanObject

        /// <summary>
        /// Gets the size of the packet.
        /// </summary>
        public int Size => Marshal.SizeOf( typeof( msgDiagnosticReport ) );


        /// <summary>
        /// Construct a message from a span.
        /// </summary>
        public static bool Create( ReadOnlySpan<byte> span, [NotNullWhen( true )] out msgDiagnosticReport? obj )
        {
            // Any read past the end of a short span throws, and the catch turns that into a false
            // return with obj set to null.
            SpanReader Span = new SpanReader( span );

            try
            {
                obj = new msgDiagnosticReport()
                {
                    TestCounters = Span.ReadUInts( 5 ),
                    TaskFrequency = Span.ReadUInts( 5 ),
                    asiCycleLongest = Span.ReadUInt(),
                    asiCycleDiff = Span.ReadUInt(),
                    Reserved = Span.ReadUInts( 10 )
                };

                return true;
            }
            catch { obj = null; return false; }
        }

        #endregion

        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 5 )]
        public uint[] testCounters = new uint[5];

        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 5 )]
        public uint[] taskFrequency = new uint[5];

        public uint asiCycleLongest;

        public uint asiCycleDiff;

        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 10 )]
        public uint[] reserved = new uint[10];
    };


    [StructLayout( LayoutKind.Sequential )]
    class msgReportRequest
    {
        public uint MsgSign = 0xAA43_21BB;
        public uint MsgType = 0x9119;
        public uint MagicKey1 = 0x1234_5678;
        public uint MagicKey2 = 0x8765_4321;
        public uint LadderTestRungCount;
    };

    #endregion

    #region Fields & Properties

    /// <summary>
    /// Number of Send calls made before each report request.
    /// </summary>
    const int netTestsPerReport = 20;


    /// <summary>
    /// The attribute only informs the compiler's null analysis; the setter does not check the
    /// socket or endpoints.
    /// </summary>
    [MemberNotNullWhen( true, nameof( socket ), nameof( udpEndPoint ), nameof( eipEndPoint ) )]
    bool Running { get => running; set => running = value; }

    readonly byte[] socketBuffer = new byte[1500];
    uint asiCycleDiff, asiCycleLongest;

    Socket? socket;
    IPEndPoint? eipEndPoint;
    IPEndPoint? udpEndPoint;
    bool running;


    /// <summary>
    /// Copied from the latest report. DoTaskAsync uses counters[0] and [1] as the device's received
    /// UDP and EIP counts, and frequency[0..2] as the ladder, comms and ASI frequencies.
    /// </summary>
    readonly uint[] counters = new uint[5];
    readonly uint[] frequency = new uint[5];

    readonly msgEIPNetTest eipMsg = new();
    readonly msgNetTest udpMsg = new();

    readonly msgReportRequest reportRequest = new();
    readonly Random rand = new();
    int usPeriod = 500;

    readonly IPAddress adapterIP;
    readonly IPAddress deviceIP;

    int udpSent;
    int eipSent;
    /// <summary>
    /// Cancelled in OnClosed to end DoTaskAsync.
    /// </summary>
    readonly CancellationTokenSource cancelSource = new();

    // Buffers

    const int MaxWords = 500;

    /// <summary>
    /// Guards OnLoad so the task loop starts at most once.
    /// </summary>
    bool loaded;
    /// <summary>
    /// Written by DoTaskAsync and read by timer1_Tick.
    /// </summary>
    string text = "";
    /// <summary>
    /// 500 words of 2 bytes each, so 1000 bytes, the same as each message's upgBfr.
    /// </summary>
    readonly byte[] data = new byte[ MaxWords * 2];
    #endregion

    #region Construction

    /// <summary>
    /// Construct for designer use only.
    /// </summary>
    public Diagnostics()
    {
        InitializeComponent();

        // Readonly fields must be assigned in every constructor; no socket is created here.
        deviceIP = new IPAddress( 0 );
        adapterIP = new IPAddress( 0 );
    }


    /// <summary>
    /// Construct a diagnostics window for a device.
    /// </summary>
    /// <param name="adapterIP">IP Address of the local network interface card.</param>
    /// <param name="deviceIP">IP Address of the device to test.</param>
    public Diagnostics( IPAddress adapterIP, IPAddress deviceIP )
    {
        InitializeComponent();
        this.adapterIP = adapterIP;
        this.deviceIP = deviceIP;

        // If this fails, socket stays null and Start retries CreateSocket on each click.
        CreateSocket();
    }


    [MemberNotNullWhen( true, nameof( socket ), nameof( udpEndPoint ), nameof( eipEndPoint ) )]
    bool CreateSocket()
    {
        // Reuses an existing socket, so repeated Start clicks do not open new ones.
        if (socket != null && udpEndPoint != null && eipEndPoint != null)
            return true;

        socket = Comms.CreateSocket( adapterIP, 0 );

        if (socket != null)
        {
            udpEndPoint = new IPEndPoint( deviceIP, 0xF294 );
            eipEndPoint = new IPEndPoint( deviceIP, 0xAF12 );
            return true;
        }

        return false;
    }

    #endregion

    #region Form


    /// <summary>
    /// Start the test task.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        // The flag is set before starting the task, so a repeated OnLoad cannot start a second
        // loop.
        if( loaded) return;
        loaded = true;

        if ( !DesignMode)
            _ = DoTaskAsync( cancelSource.Token ).ConfigureAwait( false );
    }


    /// <summary>
    /// Stop the task when form closes.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
        // Only signals the token; DoTaskAsync disposes the socket after its pending delay throws.
        cancelSource.Cancel();
    }

    #endregion

    #region User Methods

    /// <summary>
    /// Function to send a test request to clear the values on the device being
    /// tested.
    /// </summary>
    public void Clear( Socket socket, IPEndPoint udpEndPoint, IPEndPoint eipEndPoint)
    {
        // A word size of zero marks these as clear messages, and both are sent whatever the check
        // boxes say.
        udpMsg.BfrWordSize = 0;
        eipMsg.BfrWordSize = 0;

        Comms.SendMessage( socket, udpMsg, udpEndPoint );

        // Busy-waits 1000 Stopwatch ticks to space out the two sends.
        Stopwatch sw = Stopwatch.StartNew();
        while (sw.ElapsedTicks < 1000);
        sw.Stop();

        Comms.SendMessage( socket, eipMsg, eipEndPoint );

        sw = Stopwatch.StartNew();
        while (sw.ElapsedTicks < 1000);
        sw.Stop();

        // Local sent counts are reset together with the device, so Dropped starts from zero.
        udpSent = eipSent = 0;
    }


    /// <summary>
    /// Generate and send a new pair of test messages.
    /// </summary>
    public void Send( Socket socket, IPEndPoint udpEndPoint, IPEndPoint eipEndPoint )
    {
        // Update & send UDP test request.
        const int MaxWords = 500;

        // The local MaxWords shadows the field constant with the same value, so the 500 words
        // describe the whole 1000-byte data buffer.
        udpMsg.BfrWordSize = MaxWords;
        eipMsg.BfrWordSize = MaxWords;

        rand.NextBytes( data);
        // The checksum goes into MsgCntr of both messages, so each pair carries the same value.
        uint checksum = FileManager.GetChecksum( data );

        Stopwatch sw;
        // When both tests run the period is split between them, e.g. 500 becomes 250 for each
        // message. Zero or negative periods make the waits end at once.
        int delay = (checkBoxEIP.Checked && checkBoxUDP.Checked) ? usPeriod / 2 : usPeriod;

        if ( checkBoxUDP.Checked)
        {
            udpMsg.MsgCntr = checksum;

            Buffer.BlockCopy( data, 0, udpMsg.upgBfr, 0, data.Length );

            Comms.SendMessage( socket, udpMsg, udpEndPoint );
            udpSent++;

            sw = Stopwatch.StartNew();
            while ( sw.ElapsedTicks < Math.Min(delay* 10, 10000));
            sw.Stop();
        }

        if( checkBoxEIP.Checked)
        {
            eipMsg.MsgCntr = checksum;

            Buffer.BlockCopy( data, 0, eipMsg.upgBfr, 0, data.Length );

            Comms.SendMessage( socket, eipMsg, eipEndPoint );
            eipSent++;

            sw = Stopwatch.StartNew();
            while (sw.ElapsedTicks < Math.Min( delay *10, 10000 ));
            sw.Stop();
        }
    }


    /// <summary>
    /// Execute a command to begin or resume sending requests for a test.
    /// </summary>
    void Start()
    {
        if ( !CreateSocket())
            return;

        // Running stays false during Clear, so the loop only resumes sending after the device and
        // local counts have been reset.
        Running = false;
        Clear( socket, udpEndPoint, eipEndPoint );

        Running = true;
    }


    /// <summary>
    /// Execute a command to stop sending requests for a test.
    /// </summary>
    public void Stop()
    {
        Running = false;
    }

    #endregion

    #region Task Execution

    async Task DoTaskAsync( CancellationToken cancel )
    {
        List<msgDiagnosticReport> list = [];

        try
        {
            while (true)
            {
                if (cancel.IsCancellationRequested)
                    break;

                if( Running)
                {
                    // Task.Delay(0) yields between sends without adding a timed wait.
                    for(int i = 0 ; i < netTestsPerReport; ++i)
                    {
                        Send( socket, udpEndPoint, eipEndPoint);
                        await Task.Delay( 0, cancel);
                    }

                    // The report request carries LadderTestRungCount as set by the ladder-test
                    // controls.
                    Comms.SendMessage( socket, reportRequest, udpEndPoint );
                    // Gives the device 30 ms to answer before replies are collected.
                    await Task.Delay( 30, cancel );

                    // Collects replies whose type matches the report request's MsgType and parses
                    // them into the list.
                    Comms.GetAllResponses( socket, socketBuffer, out list,
                        0x9119u, 0, out _ );

                    // Get all diag report responses and keep the last one available.
                    foreach( var entry in list)
                    {
                        // Each entry overwrites the previous one, so the last reply wins. An empty
                        // list leaves the earlier values unchanged.
                        Array.Copy( entry.testCounters, counters, counters.Length );
                        Array.Copy( entry.taskFrequency, frequency, frequency.Length );
                        asiCycleDiff = entry.asiCycleDiff;
                        asiCycleLongest = entry.asiCycleLongest;
                    }

                    // Dropped is sent minus the device count. The int-minus-uint arithmetic is
                    // done as long, so a device count above the sent count shows as a negative
                    // number.
                    string str = $"{"Sent",14}{"Dropped",10}\n" +
                        $"UDP:{udpSent,10}{udpSent-counters[0],10}\n" +
                        $"EIP:{eipSent,10}{eipSent-counters[1],10}\n" +
                        $"Ladder Freq: {frequency[0]}\nComms Freq: {frequency[1]}\nASI Freq: {frequency[2]}\n" +
                        $"ASICycleLongest: {asiCycleLongest}\nASICycleDiff: {asiCycleDiff}\n";

                    text = str;
                }

                // The 1 ms delay keeps the loop from spinning while Running is false, and it
                // throws on cancellation.
                await Task.Delay( 1, cancel);
            }
        }
        catch (OperationCanceledException) { }

        // Reached after a normal break or after a cancellation is caught.
        socket?.Dispose();
    }
    #endregion

    #region Event Handlers

    private void timer1_Tick( object sender, EventArgs e )
    {
        // The timer only publishes the latest string, so the label lags the loop by up to one 50
        // ms interval.
        StatsLabel.Text = text;
    }


    private void StartButton_Click( object sender, EventArgs e )
    {
        Start();
    }


    private void button1_Click( object sender, EventArgs e )
    {
        Stop();
    }


    private void textBox1_Validating( object sender, CancelEventArgs e )
    {
        var textbox = sender as TextBox;
        if(textbox == null) return;

        // Any int is accepted, including zero or negative values.
        if( int.TryParse( textbox.Text, out int val ))
        {
            usPeriod = val;
            return;
        }

        // Cancelling validation keeps focus in the box until it holds a valid integer.
        e.Cancel = true;
    }

    private void textBox1_KeyDown( object sender, KeyEventArgs e )
    {
        if (e.KeyCode == Keys.Enter)
            label1.Focus();
    }


    private void checkBoxLadderTest_CheckedChanged( object sender, EventArgs e )
    {
        textBoxRungCount.Enabled = checkBoxLadderTest.Checked;

        if ( checkBoxLadderTest.Checked)
        {
            // Unparseable text leaves the previous rung count in place when the box is checked.
            if (uint.TryParse( textBoxRungCount.Text, out uint val ))
            {
                reportRequest.LadderTestRungCount = val;
            }
        }
        else reportRequest.LadderTestRungCount = 0;
    }


    private void textBoxRungCount_Validating( object sender, CancelEventArgs e )
    {
        if (uint.TryParse( textBoxRungCount.Text, out uint val ))
        {
            reportRequest.LadderTestRungCount = val;
            return;
        }

        // An invalid entry keeps focus in the box and sends a rung count of zero until it is
        // corrected.
        e.Cancel = true;
        reportRequest.LadderTestRungCount = 0;
    }


    private void textBoxRungCount_KeyDown( object sender, KeyEventArgs e )
    {
        if (e.KeyCode == Keys.Enter)
            label1.Focus();
    }

    #endregion
}
