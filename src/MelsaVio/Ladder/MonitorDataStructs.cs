/*
 * MonitorValue holds one double that callers can read as a number, an integer, a flag or a set of
 * bits, and MonitorData groups three of them (two sources and a destination) and compares them
 * field by field. Bit tests truncate the double to an integer before masking.
 */
using System;

namespace MelsaVio.Ladder
{
    public struct MonitorValue : IEquatable<MonitorValue>
    {
        double value;

        public bool GetActive(BoolAddress address)
        {
            // In C# an int shift uses only the low five bits of its count, so 1 << 32 would wrap
            // to 1; indexes above 31 therefore report false instead.
            if (address.BitIndex > 31)
            {
                return false;
            }

            int mask = 1 << address.BitIndex;
            // The cast truncates toward zero, so 5.7 becomes 5 (binary 101) and bit 2 reads as
            // set.
            return ((int)value & mask) != 0;
        }

        public bool GetActive(BitMaskAddress address)
        {
            // True when any bit of the mask is set in the truncated value.
            return ((uint)value & address.BitMask) != 0;
        }

        public bool Equals(MonitorValue other)
        {
            // Compares the doubles exactly, so 1.0 and 1.0000001 differ.
            return value == other.value;
        }

        public override bool Equals(object? obj)
        {
            return obj is MonitorValue other && Equals(other);
        }

        public static bool operator ==(MonitorValue left, MonitorValue right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(MonitorValue left, MonitorValue right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public static implicit operator double(MonitorValue mValue) => mValue.value;
        public static explicit operator int(MonitorValue mValue) => (int)mValue.value;
        /// <summary>
        /// Any nonzero value counts as true, including 0.5.
        /// </summary>
        public static explicit operator bool(MonitorValue mValue) => mValue.value != 0.0;

        /// <summary>
        /// True is stored as 1.0, so GetActive reads bit 0 as set.
        /// </summary>
        public static implicit operator MonitorValue(bool bValue) => new MonitorValue() { value = bValue ? 1.0 : 0.0 };
        public static implicit operator MonitorValue(int iValue) => new MonitorValue() { value = iValue };
        public static implicit operator MonitorValue(double dValue) => new MonitorValue() { value = dValue };
    }

    public struct MonitorData : IEquatable<MonitorData>
    {
        public MonitorValue Src1 { get; init; }
        public MonitorValue Src2 { get; init; }
        public MonitorValue Dest { get; init; }

        public bool Equals(MonitorData other)
        {
            return Src1 == other.Src1 && Src2 == other.Src2 && Dest == other.Dest;
        }

        public override bool Equals(object? obj)
        {
            if (obj is MonitorData data)
            {
                return Equals(data);
            }

            return false;
        }

        public static bool operator ==(MonitorData lhs, MonitorData rhs) => lhs.Equals(rhs);
        public static bool operator !=(MonitorData lhs, MonitorData rhs) => !(lhs.Equals(rhs));

        public override int GetHashCode()
        {
            // Hashes all three fields, matching the fields that Equals compares.
            return HashCode.Combine(Src1, Src2, Dest);
        }
    }
}
