/*
 * Defines numeric codes for ladder operations, plus binary and unary math operators, each stored
 * as a small integer. Operation codes up to 0x15 are sequential values. The two type bits, 0x40
 * and 0x80, sit above all of them, so OR-ing one into a code keeps the low value intact:
 * CompareEqualOpCode | IntFltOp gives 0x46.
 */
using System;

namespace MelsaVio
{
    [Flags]
    public enum OpCode : int
    {
        //helper opcodes
        NO_OPCODE = 0x00,
        GENERIC_OUTPUT_OPCODE = 0x01,
        FIRST_SCAN_OPCODE = 0x02,
        LATCH_OPCODE = 0x03,
        UNLATCH_OPCODE = 0x04,
        PULSE_OPCODE = 0x05,

        //Compare opcodes
        CompareEqualOpCode = 0x06,
        CompareNotEqualOpCode = 0x07,
        CompareGreaterOrEqualOpCode = 0x08,
        CompareLessOrEqualOpCode = 0x09,
        CompareGreaterOpCode = 0x0a,
        CompareLessOpCode = 0x0b,

        //Math functions opcodes
        LifoPop = 0x0c,
        FifoPop = 0x0d,
        FifoReset = 0x0e,

        LTT_OPCODE = 0x14,
        /// <summary>
        /// Equals 0x15, which is 0x14 with the GENERIC_OUTPUT_OPCODE bit set.
        /// </summary>
        LTF_OPCODE = 0x14 | GENERIC_OUTPUT_OPCODE,

        IntFltOp = 0x40,
        FltIntOp = 0x80,
        /// <summary>
        /// Both type bits together, 0xC0.
        /// </summary>
        FltFltOp = (IntFltOp | FltIntOp)
    }

    public enum MathBinOp : byte
    {
        /// <summary>
        /// Operators count up from 0, so Add is 1 and Mod is 11.
        /// </summary>
        NoBOP = 0,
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
        Mod
    }

    public enum MathUnOp : byte
    {
        /// <summary>
        /// NoUOP is 0 and Random is 13.
        /// </summary>
        NoUOP = 0,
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
}
