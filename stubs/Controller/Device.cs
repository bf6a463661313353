// State and message handling of the stand-in controller (see Program.cs).
// Wire format: every datagram starts with u32 0xAA4321BB and u32 message type, little-endian.
// A reply has type | 0x40000000; a NAK has type | 0x60000000 and an int32 error code (12 bytes).
// Layouts: /work/shared/notes/protocol.md and the client's choices (MelsaVio.Device.Session).

using System.Buffers.Binary;
using System.Net;
using System.Text;

namespace StandIn.Controller;

public class DeviceOptions
{
    public IPAddress Address { get; set; } = IPAddress.Loopback;
    public string PlatformName { get; set; } = "Intellecat";
    public bool StartWithException { get; set; }
    public bool Verbose { get; set; }
}

/// <summary>One EtherCAT slave on the simulated bus.</summary>
public class Slave
{
    public required string Name { get; init; }
    public required uint VendorID { get; init; }
    public required uint ProductID { get; init; }
    public required uint Revision { get; init; }
    public required ushort Alias { get; init; }
    /// <summary>Key its bootloader expects in EoE firmware frames; 0 = takes no firmware.</summary>
    public uint BootKey { get; init; }
    public Dictionary<(ushort Index, byte Sub), Sdo> Sdos { get; } = [];
    public DateTime RestartedAt { get; set; } = DateTime.MinValue;
    public FirmwareTransfer? Transfer { get; set; }

    /// <summary>AL state: INIT for 1 s after a restart (mode switch, flash), SAFEOP for 1 s, then OP.</summary>
    public byte State(DateTime now)
    {
        var since = now - RestartedAt;
        return since < TimeSpan.FromSeconds(1) ? Device.ECAT_INIT : since < TimeSpan.FromSeconds(2) ? Device.ECAT_SAFEOP : Device.ECAT_OP;
    }

    /// <summary>Object 0xB001:00: 1 = firmware running, 0 = bootloader.</summary>
    public bool InBootloader => Sdos.TryGetValue((0xB001, 0), out var mode) && mode.Value == 0;
}

public class Sdo
{
    public required long Value { get; set; }
    public required int BitCount { get; init; }
    public bool Readable { get; init; } = true;
    public bool Writable { get; init; } = true;
}

public class FirmwareTransfer
{
    public required uint Checksum { get; init; }
    public required uint Length { get; init; }
    public uint NextSequence { get; set; } = 1;
    public MemoryStream Data { get; } = new();
}

/// <summary>A block download (FLASH_DNLD_START … END) in progress.</summary>
public class BlockTransfer
{
    public required byte Block { get; init; }
    public required uint Length { get; init; }
    public uint NextCounter { get; set; }
    public MemoryStream Data { get; } = new();
}

public class Device
{
    public const uint SIGN = 0xAA4321BB, REPLY = 0x40000000, ERROR = 0x20000000, NO_RESPONSE = 0x10000000, DELAYED = 0x08000000;

    // Message codes (client: Comms, ECATMessage)
    const uint LDR_PROG_STOP = 0x5046, LDR_PROG_RUN = 0x505A, INIT_MONITOR = 0x505F, GET_STATUS = 0x5064,
        SMARTASI_SET_REGISTER = 0x5096, FWUPG_IPFW_INFO = 0x9091, FLASH_DNLD_START = 0x9095, FLASH_DNLD_CONT = 0x9097,
        FLASH_DNLD_END = 0x9099, READ_FLASH = 0x909C, FWUPG_NEW_IP_ADDR = 0x90CC, NEW_IP_KEY = 0xAA77EEDD,
        UNLOCK_FEATURE = 0x90D6, FEATURE_STATUS = 0x90E0, FEATURE_STATUS2 = 0x90E2, CLEAR_EXCEPTION_DATA = 0x90EF,
        RESCAN_ASI_SLAVES = 0x90F4, SLAVE_COMMAND = 0x9103, GET_SLAVE_NETLIST = 0x9108, SET_SLAVE_OVERRIDE = 0x910D,
        NETWORK_TEST = 0x9118, NETWORK_TEST_REPORT = 0x9119, GET_MODTIME_ECL_PROJ = 0x00CA0027,
        READ_SDO = 0x00CA002C, WRITE_SDO = 0x00CA0031,
        EOE_FIRMWARE_START = 0x0CA00351, EOE_FIRMWARE_CONTINUE = 0x0CA00352, EOE_FIRMWARE_END = 0x0CA00353;

    // Error codes (client: Comms.ERROR_*, FW.CLDR_ERROR_*) and CoE SDO abort codes
    const int ERROR_CHECKSUM_MISMATCH = 2, ERROR_DOWNLOAD = 4, ERROR_UNSUPPORTED_VERSION = 6, ERROR_INVALID_DEVICE = 7,
        ERROR_NO_XML = 145, ERROR_ODD_ADDRESS = 150, ERROR_OVER_MAX_LEN = 151, ERROR_DATA_MISMATCH = 155,
        CLDR_ERROR_PROGRAM_NOT_FOUND = 1000, CLDR_ERROR_INSTANCE_INVALID = 1100, CLDR_ERROR_COMMAND_INVALID = 1301;
    const int SDO_ABORT_WRITE_ONLY = 0x06010001, SDO_ABORT_READ_ONLY = 0x06010002, SDO_ABORT_NO_OBJECT = 0x06020000,
        SDO_ABORT_LENGTH = 0x06070010, SDO_ABORT_VALUE_RANGE = 0x06090030;

    // Block ids (client: DownloadType)
    const byte BLOCK_XML = 10, BLOCK_BIN = 20, BLOCK_INST = 30, BLOCK_SLV = 40, BLOCK_MSTR = 50;

    // File types (client: FileType), scopes, states
    const byte FT_BIN = 0, FT_REG = 1, FT_FLT = 2, FT_TC = 3, FT_TC_PR = 4, FT_TC_AC = 5, FT_XLK = 6, FT_GBIN = 10, FT_GREG = 11, FT_CB = 12, FT_CW = 13, FT_IN = 17, FT_OUT = 18;
    const byte SCOPE_JALDANIX = 64, SCOPE_ECAT = 74, SCOPE_GLOBAL = 255, ATTR_NONE = 0x20;
    public const byte ECAT_INIT = 1, ECAT_SAFEOP = 4, ECAT_OP = 8;

    const int MAX_PROG_BYTES = 512, PROG_BFR_SZ = 131072 + 50, PLC_DATA_SIZE = 500, INSTANCES = 64, ECAT_SLOTS = 128;
    const int LADDER_SCAN_US = 1000;   // scan period of a running section in this stand-in

    readonly DeviceOptions options;
    readonly DateTime started = DateTime.UtcNow;

    // Identity
    readonly uint[] binarySpecs = [0x97320001, 32, 0x9D068000, 0x00018000, 0x8001FF00, 64, 0x9D010020, 1];
    IPAddress? pendingIP;

    // Stored program memory: block id → bytes, and when the XML block was stored
    readonly Dictionary<byte, byte[]> blocks = [];
    DateTime projectTime;
    BlockTransfer? transfer;

    // Runtime
    bool ioPower = true, gatewayMode, physicalAddressing = true, monitoring;
    readonly uint[] exception = new uint[6];   // FWException: Key, Address, Type, Count, Instance, Rung
    readonly bool[] initialized = new bool[INSTANCES], running = new bool[INSTANCES];
    readonly byte[] binaryIDs = new byte[INSTANCES];
    int monitorCursor;

    // Register files: (scope, file type, index) → 32-bit word; forced slave channels → 0/1
    readonly SortedDictionary<(byte Scope, byte Type, byte Index), int> registers = [];
    readonly Dictionary<(uint Type, uint Slave, uint Channel), uint> overrides = [];

    // Fieldbus
    readonly List<Slave> slaves = [];
    const ulong JaldanixDetected = 0b11;   // JALDANIX slots 0 and 1 answer
    readonly SortedDictionary<byte, byte> asiSlaves = new() { [1] = 0xF, [2] = 0xF };   // ASI address → ExID1

    // Diagnostics counters
    uint udpTests, eipTests;
    int requestsThisSecond, requestsLastSecond;
    long currentSecond;

    public Device(DeviceOptions options)
    {
        this.options = options;
        slaves.Add(MakeGx("GX20", 0xEC20, 1, version: 0x010E, bootKey: 0));
        slaves.Add(MakeGx("GX20-ZPA", 0xEC30, 2, version: 0x0105, bootKey: 0xEC30A5A5));
        slaves.Add(new Slave { Name = "ECIO 4x4", VendorID = 0x58D, ProductID = 0xEC44, Revision = 1, Alias = 3 });

        // A fault recorded before the IDE connected: key, address, type, count, instance, rung.
        if (options.StartWithException)
            new uint[] { 0xE0C0FFEE, 0x9D068244, 3, 1, 0, 4 }.CopyTo(exception, 0);

        // Global files of the platform: CW[100], CB (32 bits, 1 word), GREG[20], GBIN (24 bits, 1 word).
        for (int i = 0; i < 100; i++) registers[(SCOPE_GLOBAL, FT_CW, (byte)i)] = 0;
        for (int i = 0; i < 20; i++) registers[(SCOPE_GLOBAL, FT_GREG, (byte)i)] = 0;
        registers[(SCOPE_GLOBAL, FT_CB, 0)] = 0;
        registers[(SCOPE_GLOBAL, FT_GBIN, 0)] = 0;
        ApplyBlocks();
    }

    static Slave MakeGx(string name, uint product, ushort alias, ushort version, uint bootKey)
    {
        var slave = new Slave { Name = name, VendorID = 0x58D, ProductID = product, Revision = 3, Alias = alias, BootKey = bootKey };
        // 0xB000:01..0A as the GX20 profile lists them: :05/:06 write-only, :09/:0A read-only.
        for (byte sub = 1; sub <= 10; sub++)
            slave.Sdos[(0xB000, sub)] = new Sdo { Value = 0, BitCount = 16, Readable = sub is not (5 or 6), Writable = sub is not (9 or 10) };
        slave.Sdos[(0xB000, 7)].Value = 250;
        slave.Sdos[(0xB000, 8)].Value = 250;
        slave.Sdos[(0xB000, 9)].Value = version;
        slave.Sdos[(0xB000, 10)].Value = 0x0002;
        slave.Sdos[(0xB001, 0)] = new Sdo { Value = 1, BitCount = 8 };
        return slave;
    }

    // ---------------------------------------------------------------------------------------
    // Dispatch

    public byte[]? Handle(ReadOnlySpan<byte> msg, IPEndPoint from)
    {
        if (msg.Length < 8 || U32(msg, 0) != SIGN)
            return null;
        uint type = U32(msg, 4);
        if ((type & REPLY) != 0)
            return null;   // a reply, not a request

        CountRequest();
        byte[]? reply;
        try
        {
            reply = Dispatch(type, msg[8..]);
        }
        catch (ArgumentOutOfRangeException)
        {
            reply = Nak(type, ERROR_DATA_MISMATCH);   // payload too short for its message
        }

        if (options.Verbose || (type & 0xFFFF) is not (GET_STATUS or NETWORK_TEST))
            Log($"{type:X8} from {from}, {msg.Length} bytes -> {Describe(reply)}");
        return (type & NO_RESPONSE) != 0 ? null : reply;
    }

    byte[]? Dispatch(uint type, ReadOnlySpan<byte> body)
    {
        // EoE codes carry the DELAYED bit in their value, so they are matched in full first.
        switch (type & ~NO_RESPONSE)
        {
            case EOE_FIRMWARE_START:
            case EOE_FIRMWARE_CONTINUE:
            case EOE_FIRMWARE_END:
                return EoeFirmware(type, body);
        }

        switch (type & ~(NO_RESPONSE | DELAYED))
        {
            case FWUPG_IPFW_INFO: return Reply(type, DeviceInfo());
            case FWUPG_NEW_IP_ADDR: return NewIPAddress(type, body);
            case FEATURE_STATUS:
            case FEATURE_STATUS2: return Reply(type, FeatureList());
            case UNLOCK_FEATURE: return Nak(type, CLDR_ERROR_COMMAND_INVALID);   // this stand-in unlocks nothing
            case GET_STATUS: return Reply(type, RuntimeStatus(body));
            case INIT_MONITOR: monitoring = true; monitorCursor = 0; return Ack(type);
            case SMARTASI_SET_REGISTER: return SetRegister(type, body);
            case SET_SLAVE_OVERRIDE: return SetSlaveOverride(type, body);
            case LDR_PROG_RUN: return RunStop(type, body, true);
            case LDR_PROG_STOP: return RunStop(type, body, false);
            case CLEAR_EXCEPTION_DATA: Array.Clear(exception); return Ack(type);
            case FLASH_DNLD_START: return DownloadStart(type, body);
            case FLASH_DNLD_CONT: return DownloadContinue(type, body);
            case FLASH_DNLD_END: return DownloadEnd(type, body);
            case READ_FLASH: return ReadFlash(type, body);
            case GET_MODTIME_ECL_PROJ:
                return blocks.ContainsKey(BLOCK_XML) ? Reply(type, BitConverter.GetBytes((uint)new DateTimeOffset(projectTime).ToUnixTimeSeconds())) : Nak(type, ERROR_NO_XML);
            case GET_SLAVE_NETLIST: return Reply(type, SlaveList());
            case READ_SDO: return ReadSdo(type, body);
            case WRITE_SDO: return WriteSdo(type, body);
            case SLAVE_COMMAND: return AsiCommand(type, body);
            case RESCAN_ASI_SLAVES: return Ack(type);
            case NETWORK_TEST: NetworkTest(body); return null;   // test traffic is counted, not answered
            case NETWORK_TEST_REPORT: return NetworkTestReport(type, body);
            default: return Nak(type, CLDR_ERROR_COMMAND_INVALID);
        }
    }

    // ---------------------------------------------------------------------------------------
    // Identity, features

    /// <summary>DeviceInfo (104 bytes): PlatformSignature, BinarySpecs, FW and BL version, HW revision.</summary>
    byte[] DeviceInfo()
    {
        var w = new Writer();
        w.Ascii(options.PlatformName, 24);
        w.U32(0);   // platform version 0: the latest definition
        w.U32(1);   // revision
        w.U32(0);
        foreach (var v in binarySpecs) w.U32(v);
        w.Ascii("3.2.1", 16);   // firmware version
        w.Ascii("1.4.0", 16);   // bootloader version
        w.U16(2);               // hardware revision
        w.U16(0);
        return w.ToArray();
    }

    /// <summary>MsgFeatureList: the optional features the firmware knows, none activated.</summary>
    static byte[] FeatureList()
    {
        (ushort Code, string Name)[] features = [(25, "Genuine Copy"), (30, "Redundancy")];
        var w = new Writer();
        w.U16((ushort)features.Length);
        foreach (var (code, name) in features)
        {
            w.U16(code);
            w.U16(0);   // colour
            w.U8(0);    // not activated
            w.Ascii(name, 30);
            w.U8(0);    // pad to 36
        }
        return w.ToArray();
    }

    byte[] NewIPAddress(uint type, ReadOnlySpan<byte> body)
    {
        if (U32(body, 0) != NEW_IP_KEY)
            return Nak(type, CLDR_ERROR_COMMAND_INVALID);
        pendingIP = new IPAddress(body.Slice(4, 4));
        Log($"new IP {pendingIP} stored, used after the next power cycle");
        return Ack(type);
    }

    // ---------------------------------------------------------------------------------------
    // Status

    /// <summary>Status slot of the slave at a bus position: the position, or alias − 1 when the project addresses by alias.</summary>
    int EcatSlot(int position) => physicalAddressing ? position : slaves[position].Alias - 1;

    byte[] RuntimeStatus(ReadOnlySpan<byte> request)
    {
        // StatusRequest (35 bytes, all optional): u64 instances, u64 slaves[3] (JALDANIX, ECAT 0..63,
        // ECAT 64..127), u16 statusID (cursor echo), u8 controlBits (bit0 CW, bit1 monitoring).
        ulong instanceMask = request.Length >= 8 ? U64(request, 0) : ulong.MaxValue;
        ulong[] slaveMasks = request.Length >= 32 ? [U64(request, 8), U64(request, 16), U64(request, 24)] : [ulong.MaxValue, ulong.MaxValue, ulong.MaxValue];
        if (request.Length >= 34) monitorCursor = U16(request, 32);
        if (request.Length >= 35) monitoring = (request[34] & 2) != 0;

        var now = DateTime.UtcNow;
        var w = new Writer();
        w.U32((ioPower ? 1u : 0) | (gatewayMode ? 2u : 0) | (running.Any(r => r) ? 4u : 0));
        foreach (var v in exception) w.U32(v);

        // Sections: the gateway configuration has EtherCAT only, the PLC one JALDANIX + EtherCAT.
        w.U32(gatewayMode ? 0x04u : 0x05u);
        if (!gatewayMode)
        {
            w.U64(JaldanixDetected);
            w.U64(ioPower ? JaldanixDetected : 0);
            w.Zeros(20);
        }
        w.Bytes(EcatStatus(now));

        for (int i = 0; i < INSTANCES; i++)
        {
            w.U8((byte)((running[i] ? 1 : 0) | (initialized[i] ? 2 : 0)));
            w.U8((byte)(running[i] ? LADDER_SCAN_US / 1000 : 0));
        }

        // PLCData: the next 62 registers of the monitored set; StatusID = where the next page starts.
        registers[(SCOPE_GLOBAL, FT_CW, 0)] = (int)(uint)(now - started).TotalMilliseconds;
        registers[(SCOPE_GLOBAL, FT_CW, 80)] = running.Any(r => r) ? 1_000_000 / LADDER_SCAN_US : 0;
        var records = registers.Where(r => Monitored(r.Key, instanceMask, slaveMasks)).ToList();
        if (monitorCursor >= records.Count)
            monitorCursor = 0;
        var page = records.Skip(monitorCursor).Take(PLC_DATA_SIZE / 8).ToList();
        monitorCursor += page.Count;
        if (monitorCursor >= records.Count)
            monitorCursor = 0;

        w.U16((ushort)monitorCursor);
        w.U16((ushort)(page.Count * 8));
        foreach (var (key, value) in page)
        {
            w.U32((uint)ApplyOverrides(key, value));
            w.U8(key.Index); w.U8(key.Type); w.U8(ATTR_NONE); w.U8(key.Scope);   // as a LadderValue
        }
        w.Zeros(PLC_DATA_SIZE - page.Count * 8);
        return w.ToArray();
    }

    bool Monitored((byte Scope, byte Type, byte Index) key, ulong instanceMask, ulong[] slaveMasks)
    {
        // The control words go out with the other global files: nothing in the IDE sets bit 0
        // (Monitor.MonitorCW), yet its status window shows them.
        if (key.Scope == SCOPE_GLOBAL)
            return true;
        if (key.Scope < INSTANCES)
            return monitoring && (instanceMask >> key.Scope & 1) != 0;
        // JALDANIX slot I/O always goes out: nothing in the IDE sets the JALDANIX bits of the
        // mask (Monitor.MonitoredJALDANIXSlaves), yet its 3G/OCTO view shows the slots' I/O.
        if (key.Scope < SCOPE_ECAT)
            return true;
        int slot = key.Scope - SCOPE_ECAT;
        return slot < ECAT_SLOTS && (slaveMasks[1 + slot / 64] >> (slot % 64) & 1) != 0;
    }

    /// <summary>ECATStatus (128 bytes): overlap, online[4], states[64] (a nibble per slot), master state, reserved[10].</summary>
    byte[] EcatStatus(DateTime now)
    {
        var online = new uint[4];
        var states = new byte[64];
        bool overlap = false;
        for (int pos = 0; pos < slaves.Count; pos++)
        {
            int slot = EcatSlot(pos);
            if (slot < 0 || slot >= ECAT_SLOTS)
                continue;
            if ((online[slot / 32] >> (slot % 32) & 1) != 0)
            {
                overlap = true;   // two slaves with the same alias
                continue;
            }
            online[slot / 32] |= 1u << (slot % 32);
            states[slot / 2] |= (byte)(slaves[pos].State(now) << (slot % 2 * 4));
        }

        var w = new Writer();
        w.U32(overlap ? 1u : 0);
        foreach (var v in online) w.U32(v);
        w.Bytes(states);
        w.U32(slaves.Count > 0 ? ECAT_OP : ECAT_INIT);   // master state
        w.Zeros(40);
        return w.ToArray();
    }

    /// <summary>Scope byte of an override's slave id: ECAT slot 0..63, or 64 + JALDANIX slot.</summary>
    static int OverrideScope(uint slave) => slave < 64 ? SCOPE_ECAT + (int)slave : SCOPE_JALDANIX + (int)slave - 64;

    int ApplyOverrides((byte Scope, byte Type, byte Index) key, int value)
    {
        foreach (var ((type, slave, channel), state) in overrides)
        {
            if (type != key.Type || OverrideScope(slave) != key.Scope || channel / 32 != key.Index)
                continue;
            int bit = 1 << (int)(channel % 32);
            value = state != 0 ? value | bit : value & ~bit;
        }
        return value;
    }

    // ---------------------------------------------------------------------------------------
    // Writes, overrides, run/stop

    byte[] SetRegister(uint type, ReadOnlySpan<byte> body)
    {
        // LadderValue: i32 value, u8 index, u8 file type, u8 attribute (bit 0..31, or 0x20 whole word), u8 scope
        byte scope = body[7];
        if (scope < INSTANCES && !initialized[scope])
            return Nak(type, CLDR_ERROR_INSTANCE_INVALID);
        WriteRegister(scope, body[5], body[4], body[6], (int)U32(body, 0));
        return Ack(type);
    }

    void WriteRegister(byte scope, byte fileType, byte index, byte attribute, int value)
    {
        var key = (scope, fileType, index);
        if (attribute < 32)
        {
            registers.TryGetValue(key, out int word);
            registers[key] = value != 0 ? word | 1 << attribute : word & ~(1 << attribute);
        }
        else
            registers[key] = value;
    }

    byte[] SetSlaveOverride(uint type, ReadOnlySpan<byte> body)
    {
        // MsgGeneric: file type (0 BIN = clear, 17 IN, 18 OUT), slave id, channel, state (0, 1, or MAX = release)
        uint fileType = U32(body, 0), slave = U32(body, 4), channel = U32(body, 8), state = U32(body, 12);
        if (fileType == FT_BIN || channel == uint.MaxValue)
        {
            foreach (var key in overrides.Keys.Where(k => (slave == uint.MaxValue || k.Slave == slave) && (fileType == FT_BIN || k.Type == fileType)).ToList())
                overrides.Remove(key);
            return Ack(type);
        }
        if (fileType is not (FT_IN or FT_OUT) || slave >= 64 + 64 || channel >= 256)
            return Nak(type, CLDR_ERROR_COMMAND_INVALID);

        if (state == uint.MaxValue)
            overrides.Remove((fileType, slave, channel));
        else
        {
            overrides[(fileType, slave, channel)] = state != 0 ? 1u : 0u;
            registers.TryAdd(((byte)OverrideScope(slave), (byte)fileType, (byte)(channel / 32)), 0);
        }
        return Ack(type);
    }

    byte[] RunStop(uint type, ReadOnlySpan<byte> body, bool run)
    {
        // MsgGeneric: dwArg1 = instance mask bits 0..31, dwArg2 = bits 32..63. Stopping skips empty slots.
        ulong mask = U32(body, 0) | (ulong)U32(body, 4) << 32;
        uint ladders = blocks.TryGetValue(BLOCK_BIN, out var bin) ? U32(bin, 504) : 0;
        for (int i = 0; run && i < INSTANCES; i++)
        {
            if ((mask >> i & 1) == 0)
                continue;
            if (!initialized[i])
                return Nak(type, CLDR_ERROR_INSTANCE_INVALID);
            if (binaryIDs[i] >= ladders)
                return Nak(type, CLDR_ERROR_PROGRAM_NOT_FOUND);
        }
        for (int i = 0; i < INSTANCES; i++)
            if ((mask >> i & 1) != 0 && initialized[i])
                running[i] = run;
        return Ack(type);
    }

    // ---------------------------------------------------------------------------------------
    // Program download / upload (MsgFileTransfer: u32 counter, u32 auxInfo, u32 payloadSize, u8[512])

    byte[] DownloadStart(uint type, ReadOnlySpan<byte> body)
    {
        // counter 0, auxInfo = block id, payloadSize = total block length
        uint block = U32(body, 4), length = U32(body, 8);
        if (block is not (BLOCK_XML or BLOCK_BIN or BLOCK_INST or BLOCK_SLV or BLOCK_MSTR))
            return Nak(type, CLDR_ERROR_COMMAND_INVALID);
        if (length > PROG_BFR_SZ)
            return Nak(type, ERROR_OVER_MAX_LEN);
        transfer = new BlockTransfer { Block = (byte)block, Length = length };
        return Ack(type);
    }

    byte[] DownloadContinue(uint type, ReadOnlySpan<byte> body)
    {
        // counter = chunk number from 0, auxInfo = block id, payloadSize = bytes in this chunk
        uint counter = U32(body, 0), block = U32(body, 4), size = U32(body, 8);
        if (transfer == null || block != transfer.Block)
            return Nak(type, ERROR_DOWNLOAD);
        if (counter != transfer.NextCounter)
            return Nak(type, ERROR_ODD_ADDRESS);
        if (size > MAX_PROG_BYTES || transfer.Data.Length + size > transfer.Length)
            return Nak(type, ERROR_OVER_MAX_LEN);
        transfer.Data.Write(body.Slice(12, (int)size));
        transfer.NextCounter++;
        return Ack(type);
    }

    byte[] DownloadEnd(uint type, ReadOnlySpan<byte> body)
    {
        // counter = chunk count, auxInfo = block id, payload[0..3] = CRC-32 of the whole block
        uint counter = U32(body, 0), block = U32(body, 4), checksum = U32(body, 12);
        var t = transfer;
        transfer = null;
        if (t == null || block != t.Block)
            return Nak(type, ERROR_DOWNLOAD);
        var data = t.Data.ToArray();
        if (counter != t.NextCounter || data.Length != t.Length)
            return Nak(type, ERROR_DOWNLOAD);
        if (Crc32(data) != checksum)
            return Nak(type, ERROR_CHECKSUM_MISMATCH);
        int refused = CheckBlock(t.Block, data);
        if (refused != 0)
            return Nak(type, refused);

        blocks[t.Block] = data;
        if (t.Block == BLOCK_XML)
            projectTime = DateTime.UtcNow;
        ApplyBlocks();
        return Ack(type);
    }

    /// <summary>Refuses a block the runtime could not use; 0 = accepted.</summary>
    int CheckBlock(byte block, byte[] data)
    {
        switch (block)
        {
            case BLOCK_BIN:
                // BinaryConfig (512): u32 format, u8 fileCounts[384], u32 reserved[29], u32 LadderCount, u32 binarySize; then the image
                if (data.Length < 512 || U32(data, 508) != data.Length - 512)
                    return ERROR_DATA_MISMATCH;
                if (U32(data, 0) != binarySpecs[0])
                    return ERROR_UNSUPPORTED_VERSION;
                return data.Length - 512 > binarySpecs[3] - 0x200 ? ERROR_OVER_MAX_LEN : 0;
            case BLOCK_INST:
                return data.Length < 4 || U32(data, 0) > INSTANCES || data.Length < 4 + U32(data, 0) * 100 ? ERROR_DATA_MISMATCH : 0;
            case BLOCK_MSTR:
                return data.Length < 8 ? ERROR_DATA_MISMATCH : 0;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Rebuilds the runtime from the stored blocks: MSTR flags and global init params; INST sections
    /// (initialised, stopped) with their init params and the register files the BIN block's file
    /// counts give them; the IN/OUT words of the slaves present.
    /// </summary>
    void ApplyBlocks()
    {
        Array.Clear(running);
        Array.Clear(initialized);
        foreach (var key in registers.Keys.Where(k => k.Scope < INSTANCES).ToList())
            registers.Remove(key);

        gatewayMode = false;
        physicalAddressing = true;
        if (blocks.TryGetValue(BLOCK_MSTR, out var mstr))
        {
            // u32 flags (bit0 gateway, bit1 physical addressing), i32 count, LadderValue[30], 20 zero bytes
            gatewayMode = (U32(mstr, 0) & 1) != 0;
            physicalAddressing = (U32(mstr, 0) & 2) != 0;
            for (int i = 0; i < Math.Min(U32(mstr, 4), (uint)(mstr.Length - 8) / 8); i++)
                ApplyLadderValue(mstr.AsSpan(8 + i * 8, 8));
        }

        if (blocks.TryGetValue(BLOCK_INST, out var inst))
        {
            blocks.TryGetValue(BLOCK_BIN, out var bin);
            // u32 count, InstanceConfig[MaxInstances] (100 bytes: u8 binaryID, u8 initParamCount, 2 pad,
            // LadderValue[10], u8 slaveMappings[16]), interlocks, remote devices …
            for (int i = 0; i < U32(inst, 0); i++)
            {
                var config = inst.AsSpan(4 + i * 100, 100);
                initialized[i] = true;
                binaryIDs[i] = config[0];
                if (bin != null && config[0] < U32(bin, 504) && config[0] < 32)
                {
                    // fileCounts: 12 per ladder, slot = file type; slot 0 counts BIN words, slot 6 is XLK files × 5
                    var counts = bin.AsSpan(4 + config[0] * 12, 12);
                    foreach (var fileType in new[] { FT_BIN, FT_REG, FT_FLT, FT_TC, FT_TC_PR, FT_TC_AC, FT_XLK })
                        for (int index = 0; index < (fileType == FT_XLK ? counts[fileType] / 5 : counts[fileType]); index++)
                            registers.TryAdd(((byte)i, fileType, (byte)index), 0);
                }
                for (int p = 0; p < Math.Min((int)config[1], 10); p++)
                    ApplyLadderValue(config.Slice(4 + p * 8, 8));
            }
        }

        for (int pos = 0; pos < slaves.Count; pos++)
            if (EcatSlot(pos) is >= 0 and < ECAT_SLOTS and var slot)
                SeedIO(SCOPE_ECAT + slot);
        for (int j = 0; j < 10; j++)
            if ((JaldanixDetected >> j & 1) != 0)
                SeedIO(SCOPE_JALDANIX + j);

        void SeedIO(int scope)
        {
            registers.TryAdd(((byte)scope, FT_IN, (byte)0), 0);
            registers.TryAdd(((byte)scope, FT_OUT, (byte)0), 0);
        }
    }

    /// <summary>A LadderValue (client Ladder/InstanceConfig.cs) in INST/MSTR: i32 value, u8 index, u8 type, u8 attribute, u8 scope.</summary>
    void ApplyLadderValue(ReadOnlySpan<byte> r)
    {
        if (U32(r, 0) == 0xFFFFFFFF && U32(r, 4) == 0xFFFFFFFF)
            return;   // unused slot
        WriteRegister(r[7], r[5], r[4], r[6], (int)U32(r, 0));
    }

    byte[] ReadFlash(uint type, ReadOnlySpan<byte> body)
    {
        // Request: counter = chunk number from 0, auxInfo = block id.
        // Reply: counter, auxInfo = total block length, payloadSize = bytes in this chunk, payload.
        uint counter = U32(body, 0), block = U32(body, 4);
        if (block > 255 || !blocks.TryGetValue((byte)block, out var data))
            return Nak(type, ERROR_NO_XML);
        long offset = (long)counter * MAX_PROG_BYTES;
        if (offset > data.Length)
            return Nak(type, ERROR_OVER_MAX_LEN);
        int size = (int)Math.Min(MAX_PROG_BYTES, data.Length - offset);

        var w = new Writer();
        w.U32(counter);
        w.U32((uint)data.Length);
        w.U32((uint)size);
        w.Bytes(data.AsSpan((int)offset, size));
        w.Zeros(MAX_PROG_BYTES - size);
        return Reply(type, w.ToArray());
    }

    // ---------------------------------------------------------------------------------------
    // EtherCAT slave services

    byte[] SlaveList()
    {
        // u16 count, then per bus position: u32 vendor, u32 product, u32 revision, u16 alias, u8 AL state, u8 0
        var now = DateTime.UtcNow;
        var w = new Writer();
        w.U16((ushort)slaves.Count);
        foreach (var s in slaves)
        {
            w.U32(s.VendorID);
            w.U32(s.ProductID);
            w.U32(s.Revision);
            w.U16(s.Alias);
            w.U8(s.State(now));
            w.U8(0);
        }
        return w.ToArray();
    }

    /// <summary>SDO request (MsgGeneric): dwArg1 slave, dwArg2 1 = bus position (1-based) / 0 = alias, dwArg3 index | sub << 16, dwArg4 value, bArg[0] bit count.</summary>
    (Slave? Slave, Sdo? Sdo, int Error) FindSdo(ReadOnlySpan<byte> body)
    {
        uint address = U32(body, 0);
        var slave = U32(body, 4) != 0
            ? (address >= 1 && address <= slaves.Count ? slaves[(int)address - 1] : null)
            : slaves.FirstOrDefault(s => s.Alias == address);
        if (slave == null)
            return (null, null, ERROR_INVALID_DEVICE);
        if (!slave.Sdos.TryGetValue(((ushort)U32(body, 8), (byte)(U32(body, 8) >> 16)), out var sdo))
            return (slave, null, SDO_ABORT_NO_OBJECT);
        return (slave, sdo, 0);
    }

    byte[] ReadSdo(uint type, ReadOnlySpan<byte> body)
    {
        var (_, sdo, error) = FindSdo(body);
        if (sdo == null)
            return Nak(type, error);
        if (!sdo.Readable)
            return Nak(type, SDO_ABORT_WRITE_ONLY);
        // Reply MsgGeneric: dwArg1 = value bits 0..31, dwArg2 = bits 32..63 (sign-extended)
        var w = new Writer();
        w.U32((uint)sdo.Value);
        w.U32((uint)(sdo.Value >> 32));
        w.Zeros(16);
        return Reply(type, w.ToArray());
    }

    byte[] WriteSdo(uint type, ReadOnlySpan<byte> body)
    {
        var (slave, sdo, error) = FindSdo(body);
        if (slave == null || sdo == null)
            return Nak(type, error);
        if (!sdo.Writable)
            return Nak(type, SDO_ABORT_READ_ONLY);
        if (body[16] != 0 && body[16] != sdo.BitCount)
            return Nak(type, SDO_ABORT_LENGTH);
        uint raw = U32(body, 12);
        long value = sdo.BitCount == 8 ? (sbyte)raw : sdo.BitCount == 16 ? (short)raw : (int)raw;
        bool modeObject = sdo == slave.Sdos.GetValueOrDefault(((ushort)0xB001, (byte)0));
        if (modeObject && value is not (0 or 1))
            return Nak(type, SDO_ABORT_VALUE_RANGE);

        if (modeObject && value != sdo.Value)
        {
            // Switching between firmware and bootloader restarts the slave.
            slave.RestartedAt = DateTime.UtcNow;
            slave.Transfer = null;
        }
        sdo.Value = value;
        return Ack(type);
    }

    byte[] EoeFirmware(uint type, ReadOnlySpan<byte> body)
    {
        // MsgEOE after sign and type: u32 slave (1-based position), dst MAC[6], src MAC[6], u16 ether type,
        // u32 EOE sign (boot key), u32 EOE type (1), u32 sequence (START 0, CONTINUE 1..n, END n+1);
        // EOEFirmwarePayload: u32 CRC-32 of the image, u32 size (START/END: image length), u8[800].
        uint position = U32(body, 0), key = U32(body, 18), eoeType = U32(body, 22), sequence = U32(body, 26),
            checksum = U32(body, 30), size = U32(body, 34);
        var slave = position >= 1 && position <= slaves.Count ? slaves[(int)position - 1] : null;
        if (slave == null)
            return Nak(type, ERROR_INVALID_DEVICE);
        if (slave.BootKey == 0 || !slave.InBootloader || key != slave.BootKey || eoeType != 1)
            return Nak(type, CLDR_ERROR_COMMAND_INVALID);   // only a bootloader with this key takes firmware

        switch (type & ~NO_RESPONSE)
        {
            case EOE_FIRMWARE_START:
                if (sequence != 0 || size > 1 << 20)
                    return Nak(type, sequence != 0 ? ERROR_ODD_ADDRESS : ERROR_OVER_MAX_LEN);
                slave.Transfer = new FirmwareTransfer { Checksum = checksum, Length = size };
                return Ack(type);

            case EOE_FIRMWARE_CONTINUE:
                var t = slave.Transfer;
                if (t == null)
                    return Nak(type, ERROR_DOWNLOAD);
                if (sequence != t.NextSequence)
                    return Nak(type, ERROR_ODD_ADDRESS);
                if (size > 800 || t.Data.Length + size > t.Length)
                    return Nak(type, ERROR_OVER_MAX_LEN);
                t.Data.Write(body.Slice(38, (int)size));
                t.NextSequence++;
                return Ack(type);

            default:
                t = slave.Transfer;
                slave.Transfer = null;
                if (t == null)
                    return Nak(type, ERROR_DOWNLOAD);
                if (sequence != t.NextSequence)
                    return Nak(type, ERROR_ODD_ADDRESS);
                var image = t.Data.ToArray();
                if (image.Length != t.Length || size != t.Length)
                    return Nak(type, ERROR_DOWNLOAD);
                uint actual = Crc32(image);
                if (actual != t.Checksum || checksum != t.Checksum)
                {
                    Log($"{slave.Name}: firmware of {image.Length} bytes has CRC {actual:X8}, expected {t.Checksum:X8}: refused");
                    return Nak(type, ERROR_CHECKSUM_MISMATCH);
                }
                Log($"{slave.Name}: firmware of {image.Length} bytes in {t.NextSequence - 1} frames, CRC {actual:X8}: restarting in firmware mode");
                slave.Sdos[(0xB001, 0)].Value = 1;
                slave.RestartedAt = DateTime.UtcNow;
                return Ack(type);
        }
    }

    byte[] AsiCommand(uint type, ReadOnlySpan<byte> body)
    {
        // MsgGeneric: dwArg1 command (0 change address, 5 change ExID1), dwArg2 address, dwArg3 new value
        uint command = U32(body, 0), address = U32(body, 4), value = U32(body, 8);
        if (address > 31 || !asiSlaves.TryGetValue((byte)address, out var exID))
            return Nak(type, ERROR_INVALID_DEVICE);
        if (command == 0 && value is >= 1 and <= 31 && !asiSlaves.ContainsKey((byte)value))
        {
            asiSlaves.Remove((byte)address);
            asiSlaves[(byte)value] = exID;
            return Ack(type);
        }
        if (command == 5 && value <= 0xF)
        {
            asiSlaves[(byte)address] = (byte)value;
            return Ack(type);
        }
        return Nak(type, CLDR_ERROR_COMMAND_INVALID);
    }

    // ---------------------------------------------------------------------------------------
    // Network diagnostics

    void CountRequest()
    {
        long second = Environment.TickCount64 / 1000;
        if (second != currentSecond)
        {
            requestsLastSecond = second == currentSecond + 1 ? requestsThisSecond : 0;
            requestsThisSecond = 0;
            currentSecond = second;
        }
        requestsThisSecond++;
    }

    void NetworkTest(ReadOnlySpan<byte> body)
    {
        // msgNetTest after sign and type: u32 CRC-32 of the data, u32 word count (0 = clear counters), u8[1000]
        if (TestFrame(body) is bool clear)
            udpTests = clear ? 0 : udpTests + 1;
    }

    public void HandleEipTestFrame(ReadOnlySpan<byte> frame)
    {
        // msgEIPNetTest: u16 0xBADD, u16 length, u32 key 0x9A8A7B6B, u32 CRC-32, u32 word count, u8[1000]
        if (frame.Length >= 8 && U16(frame, 0) == 0xBADD && U32(frame, 4) == 0x9A8A7B6B && TestFrame(frame[8..]) is bool clear)
            eipTests = clear ? 0 : eipTests + 1;
    }

    /// <summary>true = a clear request, false = a valid test frame, null = damaged.</summary>
    static bool? TestFrame(ReadOnlySpan<byte> body)
    {
        if (body.Length < 8)
            return null;
        uint words = U32(body, 4);
        if (words == 0)
            return true;
        return body.Length >= 8 + words * 2 && Crc32(body.Slice(8, (int)words * 2)) == U32(body, 0) ? false : null;
    }

    byte[] NetworkTestReport(uint type, ReadOnlySpan<byte> body)
    {
        if (U32(body, 0) != 0x12345678 || U32(body, 4) != 0x87654321)
            return Nak(type, CLDR_ERROR_COMMAND_INVALID);
        // msgDiagnosticReport: u32 testCounters[5], u32 taskFrequency[5] (ladder, comms, ASI Hz), u32 asiCycleLongest, u32 asiCycleDiff, u32 reserved[10]
        var w = new Writer();
        w.U32(udpTests);
        w.U32(eipTests);
        w.Zeros(12);
        w.U32(running.Any(r => r) ? 1_000_000u / LADDER_SCAN_US : 0);
        w.U32((uint)requestsLastSecond);
        w.Zeros(12);   // no ASI line on this controller: ASI Hz, and the two unused frequencies
        w.Zeros(8);    // ASI cycle longest / difference
        w.Zeros(40);
        return Reply(type, w.ToArray());
    }

    // ---------------------------------------------------------------------------------------
    // Helpers

    /// <summary>CRC-32 (IEEE 802.3), as FileManager.GetChecksum.</summary>
    static uint Crc32(ReadOnlySpan<byte> data)
    {
        uint crc = 0xFFFFFFFF;
        foreach (var b in data)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? crc >> 1 ^ 0xEDB88320 : crc >> 1;
        }
        return ~crc;
    }

    static byte[] Frame(uint type, ReadOnlySpan<byte> payload)
    {
        var message = new byte[8 + payload.Length];
        BinaryPrimitives.WriteUInt32LittleEndian(message, SIGN);
        BinaryPrimitives.WriteUInt32LittleEndian(message.AsSpan(4), type);
        payload.CopyTo(message.AsSpan(8));
        return message;
    }

    static byte[] Reply(uint type, byte[] payload) => Frame(type | REPLY, payload);
    static byte[] Ack(uint type) => Frame(type | REPLY, new byte[4]);
    static byte[] Nak(uint type, int code) => Frame(type | REPLY | ERROR, BitConverter.GetBytes(code));

    static uint U32(ReadOnlySpan<byte> s, int offset) => BinaryPrimitives.ReadUInt32LittleEndian(s.Slice(offset, 4));
    static ushort U16(ReadOnlySpan<byte> s, int offset) => BinaryPrimitives.ReadUInt16LittleEndian(s.Slice(offset, 2));
    static ulong U64(ReadOnlySpan<byte> s, int offset) => BinaryPrimitives.ReadUInt64LittleEndian(s.Slice(offset, 8));

    static string Describe(byte[]? reply) =>
        reply == null ? "no reply" : (U32(reply, 4) & ERROR) != 0 ? $"NAK {BitConverter.ToInt32(reply, 8)}" : reply.Length == 12 ? "ACK" : $"{reply.Length} bytes";

    static void Log(string text) => Console.WriteLine($"{DateTime.UtcNow:HH:mm:ss.fff} {text}");

    /// <summary>Little-endian writer for reply payloads.</summary>
    class Writer
    {
        readonly MemoryStream stream = new();
        public void U8(byte v) => stream.WriteByte(v);
        public void U16(ushort v) => stream.Write(BitConverter.GetBytes(v));
        public void U32(uint v) => stream.Write(BitConverter.GetBytes(v));
        public void U64(ulong v) => stream.Write(BitConverter.GetBytes(v));
        public void Bytes(ReadOnlySpan<byte> b) => stream.Write(b);
        public void Zeros(int count) => stream.Write(new byte[count]);
        public void Ascii(string text, int width)
        {
            var field = new byte[width];
            Encoding.ASCII.GetBytes(text, 0, Math.Min(text.Length, width), field, 0);
            stream.Write(field);
        }
        public byte[] ToArray() => stream.ToArray();
    }
}
