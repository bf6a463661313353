/*
 * Supplies the property grid with a closed drop-down of comparison symbols for a contact. The
 * three overrides tell the type converter framework that a standard list exists, that only its
 * entries may be chosen, and what those entries are.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace MelsaVio.Ladder
{
    /// <summary>
    /// The Comparer Operations compatible with the contact object
    /// </summary>
    public class LogicalOperations : StringConverter
    {
        /// <summary>
        /// Keys are opcodes and values are the symbols shown. Each symbol is distinct, so a chosen
        /// string identifies exactly one opcode.
        /// </summary>
        public static Dictionary<OpCode, string> operations = new Dictionary<OpCode, string>
        {
            {OpCode.CompareEqualOpCode, "="},
            {OpCode.CompareNotEqualOpCode, "!="},
            {OpCode.CompareGreaterOrEqualOpCode, ">="},
            {OpCode.CompareLessOrEqualOpCode, "<="},
            {OpCode.CompareGreaterOpCode, ">"},
            {OpCode.CompareLessOpCode, "<"},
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
            return new StandardValuesCollection(operations.Values);
        }
    }
}
