using System;
using System.Diagnostics.CodeAnalysis;

namespace MelsaVio.Device
{
    /// <summary>
    /// Zero-based position of an explicitly configured slave in its protocol's config array.
    /// byte.MaxValue marks no slave; new SlaveIndex() starts there.
    /// </summary>
    public readonly struct SlaveIndex : IEquatable<SlaveIndex>, IComparable<SlaveIndex>
    {
        public byte Index { get; init; }

        public bool IsValid => Index != byte.MaxValue;

        public SlaveIndex()
        {
            Index = byte.MaxValue;
        }

        public SlaveIndex(byte index)
        {
            Index = index;
        }

        /// <summary>
        /// Values outside 0..254 give an invalid index.
        /// </summary>
        public SlaveIndex(int index)
        {
            Index = index is >= 0 and < byte.MaxValue ? (byte)index : byte.MaxValue;
        }

        /// <summary>
        /// EtherCAT addresses are one-based, so index 0 is address 1.
        /// </summary>
        public string ToECATAddress() => $"{Index + 1}";

        public static implicit operator int(SlaveIndex index) => index.Index;

        public bool Equals(SlaveIndex other) => Index == other.Index;
        public override bool Equals([NotNullWhen(true)] object? obj) => obj is SlaveIndex other && Equals(other);
        public override int GetHashCode() => Index.GetHashCode();
        public int CompareTo(SlaveIndex other) => Index.CompareTo(other.Index);
    }
}
