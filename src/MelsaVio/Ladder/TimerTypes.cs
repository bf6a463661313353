/*
 * Gives the timer contact's type property a closed drop-down of readable names for the four
 * EnumTCType values, offering only the display strings.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace MelsaVio.Ladder
{
    /// <summary>
    /// The type dropdown selector for the PLC timer module
    /// </summary>
    public class TimerTypes : StringConverter
    {
        /// <summary>
        /// Each EnumTCType member maps to one distinct label, so a chosen label identifies a single
        /// timer or counter type.
        /// </summary>
        public static Dictionary<EnumTCType, string> tcTypes = new Dictionary<EnumTCType, string>
        {
            {EnumTCType.TON, "ON Delay Timer"},
            {EnumTCType.TOFF, "OFF Delay Timer"},
            {EnumTCType.UP_CNT, "UP Counter"},
            {EnumTCType.DN_CNT, "DN Counter"},
        };

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext? context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext? context)
        {
            return new StandardValuesCollection(tcTypes.Values);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext? context)
        {
            return true;
        }
    }
}
