using System;
using System.Diagnostics.CodeAnalysis;

namespace MelsaVio.Ladder
{

    /// <summary>
    /// Flag bits; by OR-ing, one address can be a source and the destination at once.
    /// </summary>
    [Flags]
    public enum AddressSource
    {
        None = 0,
        Source1 = 1 << 0,
        Source2 = 1 << 1,
        Destination = 1 << 2
    }

    public delegate void CompileEvent(LadderProgram program, Project project, CompileEventArgs args);

    public enum CompilePhase
    {
        SUBROUTINE,
        MAIN,
        DONE
    }

    /// <summary>
    /// Byte codes with gaps at 6 and 10; MAX_CONTACTS is 16, one past CompareRange, so it bounds
    /// the range rather than naming a contact.
    /// </summary>
    public enum ContactType : byte
    {
        NO,
        NC,
        Output,
        TC,
        Short,
        ShortOutput,
        Compare = 7,
        Move,
        Reset,
        SendMessage = 11,
        Math,
        SetRange,
        MoveRange,
        CompareRange,
        MAX_CONTACTS
    }

    public enum EnumTCType : byte
    {
        TON = 0x01,
        TOFF = 0x02,
        RTO = 0x03,
        UP_CNT = 0x04,
        DN_CNT = 0x05,
    }

    /// <summary>
    /// Bit numbers 0 to 31 share this byte with named attributes from 0x20 up; None is 0x20 (32),
    /// one past BIT31, and FULL is 0x80.
    /// </summary>
    public enum FileAttribute : byte
    {
        None = 0x0020,
        BIT0 = 0,
        BIT1 = 1,
        BIT2 = 2,
        BIT3 = 3,
        BIT4 = 4,
        BIT5 = 5,
        BIT6 = 6,
        BIT7 = 7,
        BIT8 = 8,
        BIT9 = 9,
        BIT10 = 10,
        BIT11 = 11,
        BIT12 = 12,
        BIT13 = 13,
        BIT14 = 14,
        BIT15 = 15,
        BIT16 = 16,
        BIT17 = 17,
        BIT18 = 18,
        BIT19 = 19,
        BIT20 = 20,
        BIT21 = 21,
        BIT22 = 22,
        BIT23 = 23,
        BIT24 = 24,
        BIT25 = 25,
        BIT26 = 26,
        BIT27 = 27,
        BIT28 = 28,
        BIT29 = 29,
        BIT30 = 30,
        BIT31 = 31,
        B0 = 0x21,
        B1 = 0x22,
        B2 = 0x23,
        B3 = 0x24,
        DN = 0x28,
        TM = 0x29,
        EN = 0x2A,
        AC = 0x2B,
        PR = 0x2C,
        IN = 0x32,
        OUT = 0x33,
        IMSG = 0x34,
        OMSG = 0x35,
        IMSG1 = 0x36,
        OMSG1 = 0x37,
        IMSG2 = 0x38,
        OMSG2 = 0x39,
        IMSG3 = 0x3A,
        OMSG3 = 0x3B,
        IMSG4 = 0x3C,
        OMSG4 = 0x3D,
        IMSG5 = 0x3E,
        OMSG5 = 0x3F,
        FULL = 0x0080,
    }

    /// <summary>
    /// A0 to A9 are 4 to 13, and NoIndex uses 0xFF, outside that range; InterlockChannel uses the
    /// same names and values.
    /// </summary>
    public enum FileIndex : byte
    {
        UP = 0,
        DN,
        LF,
        RT,
        A0,
        A1,
        A2,
        A3,
        A4,
        A5,
        A6,
        A7,
        A8,
        A9,
        NoIndex = 0xFF
    }

    /// <summary>
    /// Gaps at 7 to 9 and 14 to 15; Override is 0x40, a bit above every type code (max 20).
    /// </summary>
    public enum FileType : byte
    {
        BIN = 0,
        REG = 1,
        FLT = 2,
        TC = 3,
        TC_PR = 4,
        TC_AC = 5,
        XLK = 6,
        GBIN = 10,
        GREG = 11,
        CB = 12,
        CW = 13,
        STAT = 16,
        IN = 17,
        OUT = 18,
        INEX = 19,
        OUTEX = 20,
        Override = 0x0040,
    }

    public interface ILadderSymbol
    {
        Type GetCompileType();
        /// <summary>
        /// Returns false with a non-null errorMessage when the symbol is not valid.
        /// </summary>
        bool Validate([NotNullWhen(false)] out DebugMessage? errorMessage);
    }

    public interface IReadable
    {
        Type GetCompileType();
        string CompileRead();
    }

    /// <summary>
    /// Provides a standard mechanism for generating logical binary writes.
    /// </summary>
    public interface IWriteable
    {
        Type GetCompileType();
        string CompileWrite(string writeData);
    }

    public enum InterlockChannel : byte
    {
        UP,
        DN,
        LF,
        RT,
        A0,
        A1,
        A2,
        A3,
        A4,
        A5,
        A6,
        A7,
        A8,
        A9,
        None = 0xFF,
    }

    /// <summary>
    /// Defines the standard set of interlock protocols
    /// </summary>
    /// <remarks>
    /// Internally, will provide the actual command pathway sent between devices.
    /// </remarks>
    public enum InterlockProtocol : byte
    {
        // Smart 3G Protocol
        Smart3G = 1,

        // Enhanced DeviceNet protocol
        IntellECAT = 2
    }

    /// <summary>
    /// Values run 0 to 11 without gaps; NoBOP (0) means no binary operation.
    /// </summary>
    public enum MathBinOp : byte
    {
        NoBOP,
        Add,
        Sub,
        Mul,
        Div,
        Pow,
        BitAND,
        BitOR,
        BitXOR,
        BitShiftLeft,
        BitShiftRight,
        Mod = 11,
    }

    /// <summary>
    /// NoUOP (0) means no unary operation; the others run 1 to 13.
    /// </summary>
    public enum MathUnOp : byte
    {
        NoUOP,
        Negative,
        BitInv,
        AbsoluteValue,
        SquareRoot,
        Sine,
        Cosine,
        Tangent,
        Cosecant,
        Secant,
        Cotangent,
        NaturalLog,
        CommonLog,
        Random
    }

    /// <summary>
    /// Defines the standard set of messaging protocols
    /// </summary>
    /// <remarks>
    /// Internally will provide the actual binary data written to bits
    /// </remarks>
    public enum MessageProtocol
    {
        Interlock = 0,
        Smart3G = 1
    }

    public enum OpCode
    {
        NO_OPCODE = 0, GENERIC_OUTPUT_OPCODE = 1, FIRST_SCAN_OPCODE = 2, LATCH_OPCODE = 3, UNLATCH_OPCODE = 4, PULSE_OPCODE = 5,
        CompareEqualOpCode = 6, CompareNotEqualOpCode = 7, CompareGreaterOrEqualOpCode = 8, CompareLessOrEqualOpCode = 9, CompareGreaterOpCode = 10, CompareLessOpCode = 11,
        LifoPop = 12, FifoPop = 13, FifoReset = 14,
        LTT_OPCODE = 20, LTF_OPCODE = 21, UTT_OPCODE = 22, UTF_OPCODE = 23,
        TOGGLE_RISING_OPCODE = 32, TOGGLE_FALLING_OPCODE = 33,
        /// <summary>
        /// These are 0x40, 0x80 and 0xC0, the top two bits of a byte, above every other opcode (max
        /// 33).
        /// </summary>
        IntFltOp = 64, FltIntOp = 128, FltFltOp = 192
    }

    /// <summary>
    /// Defines valid sub-type values for a scope (constrained to 2 bits)
    /// </summary>
    public enum ScopeSubType : byte
    {
        /// <summary>
        /// Two bits hold 0 to 3; only 0 to 2 are defined.
        /// </summary>
        Absolute,           // No Sub-Type
        LadderPlaceholder,  // Addresses placeholders in the ladder, that map-to/from other scopes
        FirmwareSlot,       // Addresses that only exist in the firmware slot type rung code

    }

    /// <summary>
    /// Defines valid scope levels (constrained to 6 bits)
    /// </summary>
    public enum ScopeType : byte
    {
        /// <summary>
        /// Six bits hold 0 to 63; with the 2-bit sub-type that totals 8 bits, one byte.
        /// </summary>
        Implicit = 0,   // All mappings that are invalid in lower scopes are addressed in this scope
        Instance = 1,   // Parameters/addresses referenced when executing in instance contexts
        JALDANIX = 11,       // Scope referred to by ladders
        ASI = 12,
        ECAT = 13,
    }

}
