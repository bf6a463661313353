/*
 * Wraps one double reading that converts from bool, int or double, with bool stored as 1 or 0;
 * casting back to int truncates, and casting to bool tests for nonzero.
 */
using System;

namespace Ladder
{
    public struct MonitorValue : IEquatable<MonitorValue>
    {
        double value;

        /// <summary>
        /// Truncates the reading to int and tests the bit numbered by the address attribute, and
        /// attributes above 31 give false; for example, value 5 with attribute 2 is active.
        /// </summary>
        public bool GetActive(FileAddress address) => (byte)address.Attribute <= 31 && ((int)value & (1 << (byte)address.Attribute)) != 0;

        /// <summary>
        /// Uses double equality, so a NaN reading never equals itself.
        /// </summary>
        public bool Equals(MonitorValue other) => value == other.value;

        public override bool Equals(object obj) => obj is MonitorValue other && Equals(other);

        public static bool operator ==(MonitorValue left, MonitorValue right) => left.Equals(right);

        public static bool operator !=(MonitorValue left, MonitorValue right) => !(left == right);

        public override int GetHashCode() => value.GetHashCode();

        public static implicit operator double(MonitorValue mValue) => mValue.value;
        public static explicit operator int(MonitorValue mValue) => (int)mValue.value;

        public static explicit operator bool(MonitorValue mValue) => mValue.value != 0;

        public static implicit operator MonitorValue(bool bValue) => new MonitorValue { value = bValue ? 1 : 0, };

        public static implicit operator MonitorValue(int iValue) => new MonitorValue { value = iValue, };

        public static implicit operator MonitorValue(double dValue) => new MonitorValue { value = dValue, };
    }
}
