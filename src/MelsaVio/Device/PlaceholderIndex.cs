using System;
using System.Diagnostics.CodeAnalysis;

namespace MelsaVio.Device
{
    /// <summary>
    /// Zero-based number of a ladder's device placeholder: "E(1)" in a ladder is index 0.
    /// byte.MaxValue marks no placeholder; new PlaceholderIndex() starts there.
    /// </summary>
    public readonly struct PlaceholderIndex : IEquatable<PlaceholderIndex>, IComparable<PlaceholderIndex>
    {
        public byte Index { get; init; }

        public bool IsValid => Index != byte.MaxValue;

        /// <summary>
        /// The one-based number written in brackets in the ladder.
        /// </summary>
        public string DisplayNumber => $"{Index + 1}";

        public PlaceholderIndex()
        {
            Index = byte.MaxValue;
        }

        public PlaceholderIndex(byte index)
        {
            Index = index;
        }

        /// <summary>
        /// Values outside 0..254 give an invalid index.
        /// </summary>
        public PlaceholderIndex(int index)
        {
            Index = index is >= 0 and < byte.MaxValue ? (byte)index : byte.MaxValue;
        }

        public static implicit operator int(PlaceholderIndex index) => index.Index;

        public bool Equals(PlaceholderIndex other) => Index == other.Index;
        public override bool Equals([NotNullWhen(true)] object? obj) => obj is PlaceholderIndex other && Equals(other);
        public override int GetHashCode() => Index.GetHashCode();
        public int CompareTo(PlaceholderIndex other) => Index.CompareTo(other.Index);
    }
}
