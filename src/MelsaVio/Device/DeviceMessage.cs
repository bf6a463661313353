/*
 * Defines the vocabulary for talking to a device: download kinds, EtherCAT data types, message
 * codes, states and settings, plus numeric firmware error and status codes. It also declares the
 * interfaces a target or object implements to describe its binary layout and ladder limits, to
 * compile itself into a BinaryWriter, or to read slave data asynchronously. SpanObject<T> binds,
 * once per closed type T, to a static Create method on T. Generic code can then build a T from a
 * byte span without an instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using MelsaVio.Ladder;

namespace MelsaVio.Device
{
    public enum AccessType
    {
        ReadWrite,
        Read,
        Write,
    }

    /// <summary>
    /// The underlying type is ushort. SlaveStart (100) and SlaveMax (228) are 128 apart, which
    /// gives 129 values counting both ends.
    /// </summary>
    public enum Activation : ushort
    {
        GenuineCopy = 25,
        Redundancy = 30,
        Code_Download = 35,
        BVLad1_ECATGateway = 40,
        SlaveStart = 100,
        SlaveMax = 228,
    }

    /// <summary>
    /// CW_LADDER_TIMER takes 0 implicitly. Every later member sets its value explicitly, so none of
    /// them follows from the member before it.
    /// </summary>
    public enum ControlWord
    {
        CW_LADDER_TIMER,
        CW_MESSAGE_ADDRESS = 20,
        CW_MESSAGE_SEND_BFR = 22,
        CW_MESSAGE_RCV_BFR = 30,

        CW_MASTER_DATA_IN = 40,
        CW_MASTER_DATA_OUT = 60,

        CW_LDR_SCANS_PER_SEC = 80,
    }

    /// <summary>
    /// Byte-sized codes, exposed by IDownloadable.DownloadType.
    /// </summary>
    public enum DownloadType : byte
    {
        XML = 10,
        BIN = 20,
        INST = 30,
        SLV = 40,
        MSTR = 50,
    }

    /// <summary>
    /// ushort codes in the EtherCAT data-type numbering. The codes are not contiguous: 0x000E is
    /// skipped, and BIT1 to BIT8 run from 0x30 to 0x37.
    /// </summary>
    public enum ECATDataType : ushort
    {
        BOOLEAN = 0x0001,
        INTEGER8 = 0x0002,
        INTEGER16 = 0x0003,
        INTEGER32 = 0x0004,
        UNSIGNED8 = 0x0005,
        UNSIGNED16 = 0x0006,
        UNSIGNED32 = 0x0007,
        REAL32 = 0x0008,
        VISIBLE_STRING = 0x0009,
        OCTET_STRING = 0x000A,
        UNICODE_STRING = 0x000B,
        TIME_OF_DAY = 0x000C,
        TIME_DIFFERENCE = 0x000D,
        DOMAIN = 0x000F,
        INTEGER24 = 0x0010,
        REAL64 = 0x0011,
        INTEGER64 = 0x0015,
        UNSIGNED24 = 0x0016,
        UNSIGNED64 = 0x001B,
        BIT1 = 0x0030,
        BIT2 = 0x0031,
        BIT3 = 0x0032,
        BIT4 = 0x0033,
        BIT5 = 0x0034,
        BIT6 = 0x0035,
        BIT7 = 0x0036,
        BIT8 = 0x0037,
    }

    /// <summary>
    /// Compare these codes as whole uint values. The FoE and EoE members follow the 0x0CA003xx
    /// pattern, not 0x00CA00xx like the members above them.
    /// </summary>
    public enum ECATMessage : uint
    {
        // Get EtherCAT Device information from the ladder runtime
        GET_SLAVE_INFO = 0x00CA0001,

        // Cache EtherCAT configuration into RAM
        ERASE_FLASH_CFG = 0x00CA0005, // No payload

        CACHE_PDOs = 0x00CA000B,
        CACHE_SDOs = 0x00CA000F,

        CACHE_CheckList = 0x00CA0014,
        CACHE_ExCfg = 0x00CA0017,

        SAVE_FLASH_CFG = 0x00CA0019, // No payload
        GET_EC_STATUS = 0x00CA001E, // No payload

        START_SAVE_ECL_PROJ = 0x00CA0013,
        CONT_SAVE_ECL_PROJ = 0x00CA0018,
        END_SAVE_ECL_PROJ = 0x00CA001D,
        READ_FLASH_ECL_PROJ = 0x00CA0022,
        GET_MODTIME_ECL_PROJ = 0x00CA0027,

        READ_SDO = 0x00CA002C,
        WRITE_SDO = 0x00CA0031,
        SET_STATE = 0x00CA0036,

        ECMSG_READSTART_FOE = 0x0CA00340,
        ECMSG_READ_FOE = 0x0CA00341,
        ECMSG_WRITESTART_FOE = 0x0CA00345,
        ECMSG_WRITE_FOE = 0x0CA00346,

        ECMSG_EOE_FORWARD = 0x0CA00350,
        ECMSG_EOE_FIRMWARE_START = 0x0CA00351,
        ECMSG_EOE_FIRMWARE_CONTINUE = 0x0CA00352,
        ECMSG_EOE_FIRMWARE_END = 0x0CA00353,
    }

    /// <summary>
    /// A bit set: None (0) means no setting is on. ZeroAliasing is bit 0, the only setting defined.
    /// </summary>
    [Flags]
    public enum ECATSettings : uint
    {
        None = 0,
        ZeroAliasing = 1 << 0,
    }

    /// <summary>
    /// INIT, PREOP, SAFEOP, OP and ERROR are single bits, while BOOT is 3. The enum has no [Flags]
    /// attribute.
    /// </summary>
    public enum ECATState
    {
        NONE = 0,
        INIT = 1,
        PREOP = 2,
        BOOT = 3,
        SAFEOP = 4,
        OP = 8,
        ERROR = 16,
    }

    /// <summary>
    /// Holds the numeric error codes in two ranges (1000 and up, and 0x6E to 0x76), plus status bit
    /// masks. Test a status word against the masks with AND: status 0x0101 has both
    /// CLDR_STATUS_RUNNING and CLDR_STATUS_MONITOR_ENABLED set.
    /// </summary>
    public static class FW
    {
        public const int CLDR_ERROR_NONE = 0;
        public const int CLDR_ERROR_PROGRAM_NOT_FOUND = 1000;
        public const int CLDR_ERROR_PROGRAM_CORRUPT = 1001;
        public const int CLDR_ERROR_OUT_OF_RANGE = 1005;
        public const int CLDR_ERROR_INSTANCE_INVALID = 1100;
        public const int CLDR_ERROR_INSTANCE_RUNNING = 1101;
        public const int CLDR_ERROR_INSTANCE_IDLE = 1102;
        public const int CLDR_ERROR_MISMATCH_CHECKSUM = 1200;
        public const int CLDR_ERROR_MISMATCH_SESSION = 1201;
        public const int CLDR_ERROR_COMMAND_INVALID = 1301;
        public const int CLDR_ERROR_REMOTE_IO_ENABLED = 1302;
        public const int CLDR_ERROR_REMOTE_IO_DISABLED = 1303;

        public const int FLASH_PROG_ERROR_0 = 0x006E;
        public const int FLASH_PROG_ERROR_1 = 0x006F;
        public const int FLASH_PROG_ERROR_2 = 0x0070;
        public const int FLASH_PROG_ERROR_3 = 0x0071;
        public const int FLASH_PROG_ERROR_4 = 0x0072;
        public const int FLASH_PROG_ERROR_5 = 0x0073;
        public const int FLASH_PROG_ERROR_6 = 0x0074;
        public const int FLASH_PROG_ERROR_7 = 0x0075;
        public const int FLASH_PROG_ERROR_8 = 0x0076;

        public const uint CLDR_STATUS_RUNNING = 0x0001;
        public const uint CLDR_STATUS_MONITOR_ENABLED = 0x0100;
    }

    public interface IBinarySpecs
    {
        uint ladderBinaryFormat { get; }
        uint maxLadderFunctions { get; }

        uint binaryBaseAddr { get; }
        uint binarySize { get; }
        uint binaryRamAddr { get; }
        uint binaryRamSize { get; }

        uint binaryAPIAddr { get; }
        uint binaryAPIVer { get; }
    }

    /// <summary>
    /// An implementer writes its binary form to the given writer and reports the outcome as a bool.
    /// The generic form below also receives a context.
    /// </summary>
    public interface ICompilable
    {
        bool Compile(BinaryWriter writer);
    }

    public interface ICompilable<ContextType>
    {
        bool Compile(ContextType context, BinaryWriter writer);
    }

    public interface IDownloadable
    {
        DownloadType DownloadType { get; }
    }

    /// <summary>
    /// Collects a target's limits and lookup tables. ResolveScope and UnresolveScope convert
    /// between a FileScope and a byte ID. AddressMappingFunc maps a LogicalAddress to a
    /// PhysicalAddress within a Project.
    /// </summary>
    public interface ILadderSpecs
    {
        uint MaxInstances { get; }
        uint InstanceRamSize { get; }
        uint MaxInstParams { get; }
        uint MaxGlobalParams { get; }
        uint MaxRemoteDevices { get; }
        uint MaxRemoteInterlocks { get; }
        uint CBCount { get; }
        uint CWCount { get; }
        uint GBinCount { get; }
        uint GRegCount { get; }

        SortedList<ScopeType, Range> Scopes { get; }
        SortedSet<RangeText> ControlWords { get; }
        SortedSet<RangeText> ControlBits { get; }

        Func<Project, LogicalAddress, PhysicalAddress> AddressMappingFunc { get; }
        byte ResolveScope(FileScope scope);
        FileScope UnresolveScope(byte ID);
        List<AddressTag> AddressTags { get; }
    }

    public interface ISlaveCommand
    {
        Comms.MsgGeneric Compile();
    }

    public interface ISlaveDataEvent
    {
        string Name { get; }
        int RetryLimit { get; }

        IEnumerable<SlaveDataTrigger> Triggers { get; }

        /// <summary>
        /// Runs asynchronously against a session for one slave ID, given that slave's profile and
        /// status, and yields an int.
        /// </summary>
        Task<int> ReadData(Session session, byte slaveID, SlaveProfile profile, SlaveStatus status);
    }

    /// <summary>
    /// Declares only Size. Constructing an object from bytes goes through the static Create that
    /// SpanObject&lt;T&gt; binds.
    /// </summary>
    public interface ISpanObject<T>
    {
        int Size { get; }

    }

    /// <summary>
    /// Each ISpanObject type has a static Create(span, out obj); obj is non-null only when it
    /// returns true. Mono has no static abstract interface members, so generic code calls it
    /// through SpanObject&lt;T&gt;.Create.
    /// </summary>
    public static class SpanObject<T> where T : ISpanObject<T>
    {
        public delegate bool CreateFunc(ReadOnlySpan<byte> span, [NotNullWhen(true)] out T? obj);
        /// <summary>
        /// Evaluated once per closed T when the static field initializes. CreateDelegate finds a
        /// static method named Create on T that matches CreateFunc and throws if none binds, which
        /// surfaces as a TypeInitializationException on first use. For example,
        /// SpanObject&lt;X&gt;.Create(span, out var x) calls X.Create(span, out x).
        /// </summary>
        public static readonly CreateFunc Create = (CreateFunc)Delegate.CreateDelegate(typeof(CreateFunc), typeof(T), "Create");
    }

    public enum PDOFormat
    {
        Decimal = 0,
        Binary = 1,
        Hex = 2,
    }

    public enum PlatformConfigType
    {
        PLC,
        Gateway,
    }

    public enum SDODisplay
    {
        Decimal,
        Hex,
    }

    public enum SlaveDataTrigger
    {
        None,
        Connect,
        Periodic,
    }

    /// <summary>
    /// Each protocol is one bit, so one value can hold a set of them. For example, ECAT |
    /// EthernetIP = 8 | 16 = 24. Invalid (0) means no bit is set.
    /// </summary>
    [Flags]
    public enum SlaveProtocol
    {
        Invalid = 0,
        JALDANIX = 1 << 0,
        ASIStandard = 1 << 1,
        ASIExtended = 1 << 2,
        ECAT = 1 << 3,
        EthernetIP = 1 << 4,
        Profinet = 1 << 5,

    }
}
