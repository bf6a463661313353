/*
 * Defines value types that identify a device by vendor and product ID, or by bus position and
 * alias. Equality and hashing on the address type use only the alias.
 */
using System;

namespace MelsaVio.Device;

public struct SlaveModelDesc : IEquatable<SlaveModelDesc>
{
    public uint VendorID;
    public uint ProductID;

    public bool Equals(SlaveModelDesc other) => (
        VendorID == other.VendorID &&
        ProductID == other.ProductID
    );

    public override string ToString() => $"Vendor: 0x{VendorID:X} Product: 0x{ProductID:X}";
    public override bool Equals(object? obj) => obj is SlaveModelDesc other && Equals(other);
    public override int GetHashCode() => HashCode.Combine(VendorID, ProductID);
}

public struct SlaveAddressDesc : IEquatable<SlaveAddressDesc>
{
    public required byte Position { get; set; }
    public required byte AddressAlias { get; set; }    

    /// <summary>
    /// Position is ignored, so {Position 0, Alias 5} equals {Position 3, Alias 5}; the hash below
    /// matches this.
    /// </summary>
    public bool Equals(SlaveAddressDesc other) => (
        AddressAlias == other.AddressAlias
    );

    public override bool Equals(object? obj) => obj is SlaveAddressDesc other && Equals(other);
    /// <summary>
    /// Position is printed one-based, so Position 0 shows as "Physical: 1".
    /// </summary>
    public override string ToString() => $"Alias: {AddressAlias} Physical: {Position+1}";
    public override int GetHashCode() => AddressAlias.GetHashCode();
}
