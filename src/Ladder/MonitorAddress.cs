/*
 * Identifies a monitored value by scope, file type and byte index, with value equality, hashing
 * and ordering by scope, then type, then index.
 */
using System;

namespace Ladder
{
    public struct MonitorAddress : IEquatable<MonitorAddress>, IComparable<MonitorAddress>
    {
        public required FileScope Scope { get; init; }
        public required FileType Type { get; init; }
        public required byte Index { get; init; }
        
        /// <summary>
        /// Later keys matter only when earlier ones match, so index only orders addresses of equal
        /// scope and type.
        /// </summary>
        public int CompareTo(MonitorAddress other)
        {
            if (!Scope.Equals(other.Scope))
                return Scope.CompareTo(other.Scope);
                
            if (Type != other.Type)
                return Type.CompareTo(other.Type);
                
            return Index.CompareTo(other.Index);
        }
        
        public bool Equals(MonitorAddress other)
        {
            return Scope.Equals(other.Scope) && Type == other.Type && Index == other.Index;
        }
        
        public override bool Equals(object? obj)
        {
            return obj is MonitorAddress other && Equals(other);
        }
        
        public override int GetHashCode()
        {
            return HashCode.Combine(Scope, Type, Index);
        }
        
        public override string ToString()
        {
            // Scope and type abut with no separator; index 7 yields a ":7" suffix.
            return $"{Scope}{Type}:{Index}";
        }
    }
}
