/*
 * Identifies one monitored word by scope, file type and index, dropping attribute and bitmask so
 * every bit of a word maps to the same value. It is built from a PhysicalAddress by copying those
 * three fields. Equality, hashing and ordering all use them.
 */
using System;
using System.Linq;

namespace MelsaVio.Ladder
{
    public readonly struct MonitorAddress : IEquatable<MonitorAddress>, IComparable<MonitorAddress>
    {
        [System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
        public MonitorAddress(PhysicalAddress address)
        {
            Scope = address.Scope;
            Type = address.Type;
            Index = address.Index;
        }

        public required FileScope Scope { get; init; }
        public required FileType Type { get; init; }
        public required byte Index { get; init; }

        /// <summary>
        /// Unlike LogicalAddress, the scope is compared before the type here, so sorted monitor
        /// addresses group by scope, then type, then index.
        /// </summary>
        public int CompareTo(MonitorAddress other)
        {
            if (!Scope.Equals(other.Scope))
            {
                return Scope.CompareTo(other.Scope);
            }
            if (Type != other.Type)
            {
                return Type.CompareTo(other.Type);
            }
            return Index.CompareTo(other.Index);
        }
        public bool Equals(MonitorAddress other)
        {
            return Scope.Equals(other.Scope) && Type == other.Type && Index == other.Index;
        }
        public override bool Equals(object? obj)
        {
            if (obj is MonitorAddress monitorAddress)
            {
                return Equals(monitorAddress);
            }
            return false;
        }
        public override int GetHashCode()
        {
            return HashCode.Combine(Scope, Type, Index);
        }
        public override string ToString()
        {
            // Implicit scopes print with no dash after them and others as scope-TYPE:index, e.g.
            // E1-REG:3.
            return $"{(Scope.IsImplicit ? $"{Scope}" : $"{Scope}-")}{Type}:{Index}";
        }
        public static bool operator ==(MonitorAddress left, MonitorAddress right)
        {
            return left.Equals(right);
        }
        public static bool operator !=(MonitorAddress left, MonitorAddress right)
        {
            return !(left == right);
        }
    }
}
