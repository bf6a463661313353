/*
 * Holds one tag entry: a search text plus the optional type, index, attribute and bitmask parts it
 * stands for. Equality, ordering and hashing all use SearchText alone, so two tags with the same
 * text are equal whatever parts they carry.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MelsaVio.Ladder
{
    public class AddressTag : IEquatable<AddressTag>, IComparable<AddressTag>
    {
        [SetsRequiredMembers]
        public AddressTag()
        {
            SearchText = "";
        }

        public required string SearchText { get; set; }

        public FileType? Type { get; set; }
        public byte? Index { get; set; }
        public FileAttribute? Attribute { get; set; }
        public uint? Bitmask { get; set; }

        public int CompareTo(AddressTag? other)
        {
            return SearchText.CompareTo(other?.SearchText);
        }

        public bool Equals(AddressTag? other)
        {
            return SearchText == other?.SearchText;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(SearchText);
        }

        public override string ToString()
        {
            // A set bitmask is printed in binary with a b prefix and hides the attribute, and each
            // null part prints as a blank. Example: Bitmask 6 prints b110.
            string attr = Bitmask != null ? $"b{Convert.ToString(Bitmask.Value, 2)}" : Attribute?.ToString() ?? " ";
            return $"{SearchText} => {Type?.ToString() ?? " "}:{Index?.ToString() ?? " "}.{attr}";
        }
        public override bool Equals(object? obj)
        {
            return Equals(obj as AddressTag);
        }
    }
}
