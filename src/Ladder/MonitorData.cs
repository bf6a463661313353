/*
 * Bundles two source readings and a destination reading into one value that is compared field by
 * field.
 */
using System;

namespace Ladder
{
    public struct MonitorData : IEquatable<MonitorData>
    {
        public MonitorValue Src1 { get; init; }

        public MonitorValue Src2 { get; init; }

        public MonitorValue Dest { get; init; }

        public bool Equals(MonitorData other) => Src1 == other.Src1 && Src2 == other.Src2 && Dest == other.Dest;

        public override bool Equals(object obj) => obj is MonitorData other && Equals(other);

        public static bool operator ==(MonitorData lhs, MonitorData rhs) => lhs.Equals(rhs);

        public static bool operator !=(MonitorData lhs, MonitorData rhs) => !lhs.Equals(rhs);

        /// <summary>
        /// Hashes the same three fields that Equals compares, so equal instances share a hash.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Src1, Src2, Dest);
    }
}
