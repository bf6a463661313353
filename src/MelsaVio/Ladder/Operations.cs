/*
 * Defines three property-grid type converters for a contact's math and output settings, each
 * pairing an enum value with the text offered in a drop-down. All three report that a standard
 * list exists and that only its entries are allowed, so the grid shows a closed choice list
 * instead of a free text box. The binary and unary converters keep their tables in public static
 * fields. The output converter exposes its table through a get-only static property, so the
 * dictionary reference cannot be replaced, though its entries remain editable.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace MelsaVio.Ladder
{
    /// <summary>
    /// The Binary Math Operations compatible with the contact object
    /// </summary>
    public class BinaryOperations : StringConverter
    {
        /// <summary>
        /// NoBOP maps to a single space, so choosing no operation appears as a blank-looking entry.
        /// Pow is shown as the two-letter text pw, not a symbol.
        /// </summary>
        public static Dictionary<MathBinOp, string> operators = new Dictionary<MathBinOp, string>
        {
            {MathBinOp.NoBOP, " " },
            {MathBinOp.Add, "+"},
            {MathBinOp.Sub, "-" },
            {MathBinOp.Mul, "*" },
            {MathBinOp.Div, "/" },
            {MathBinOp.Pow, "pw" },
            {MathBinOp.Mod, "%" },
            {MathBinOp.BitAND, "&" },
            {MathBinOp.BitOR, "|" },
            {MathBinOp.BitXOR, "^" },
            {MathBinOp.BitShiftLeft, "<<" },
            {MathBinOp.BitShiftRight, ">>" },

        };

        public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext? context)
        {
            return new StandardValuesCollection(operators);
        }
    }
    /// <summary>
    /// The Unary Math Operations compatible with the contact object
    /// </summary>
    public class UnaryOperations : StringConverter
    {
        /// <summary>
        /// As in the binary table, NoUOP is a single space. Negative uses the same minus sign as
        /// MathBinOp.Sub; the two tables feed separate drop-downs.
        /// </summary>
        public static Dictionary<MathUnOp, string> operators = new Dictionary<MathUnOp, string>
        {
            {MathUnOp.NoUOP, " " },
            {MathUnOp.Negative, "-" },
            {MathUnOp.BitInv, "~" },
            {MathUnOp.AbsoluteValue, "abs" },
            {MathUnOp.SquareRoot, "sqrt" },
            {MathUnOp.Sine, "sin" },
            {MathUnOp.Cosine, "cos" },
            {MathUnOp.Tangent, "tan" },
            {MathUnOp.Cosecant, "csc" },
            {MathUnOp.Secant, "sec" },
            {MathUnOp.Cotangent, "cot" },
            {MathUnOp.NaturalLog, "ln" },
            {MathUnOp.CommonLog, "lg" },
            {MathUnOp.Random, "rand" },
        };

        public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext? context)
        {
            return new StandardValuesCollection(operators);
        }
    }
    
    /// <summary>
    /// The Output Operations compatible with the contact object
    /// </summary>
    public class OutputOperations : StringConverter
    {
        /// <summary>
        /// The display texts are readable phrases rather than symbols, and edge-triggered variants
        /// are spelled out; for example, LTT_OPCODE appears as Latch On Rising Edge.
        /// </summary>
        public static Dictionary<OpCode, string> Operators { get; } = new Dictionary<OpCode, string>
        {
            {OpCode.GENERIC_OUTPUT_OPCODE, "Normal"},
            {OpCode.LATCH_OPCODE, "Latch"},
            {OpCode.UNLATCH_OPCODE, "Unlatch"},
            {OpCode.PULSE_OPCODE, "Pulse"},
            {OpCode.LTT_OPCODE, "Latch On Rising Edge"},
            {OpCode.LTF_OPCODE, "Latch On Falling Edge"},
            {OpCode.UTT_OPCODE, "Unlatch On Rising Edge"},
            {OpCode.UTF_OPCODE, "Unlatch On Falling Edge"},
            {OpCode.TOGGLE_RISING_OPCODE, "Toggle On Rising Edge"},
            {OpCode.TOGGLE_FALLING_OPCODE, "Toggle On Falling Edge"},
        };

        public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext? context)
        {
            // Only the display phrases are offered, so the edited property receives a phrase, not
            // an OpCode.
            return new StandardValuesCollection(Operators.Values);
        }
    }
}
