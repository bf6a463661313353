using System.Diagnostics.CodeAnalysis;

namespace MelsaVio.Device;

/// <summary>
/// One bus position of the EtherCAT slave list (GET_SLAVE_NETLIST), 16 bytes: vendor, product,
/// revision, alias address (16 bits, of which the low byte is kept), AL state and a reserved byte.
/// A VendorID of 0 marks an empty position.
/// </summary>
public readonly struct SlaveDesc : ISpanObject<SlaveDesc>
{
    public required uint VendorID { get; init; }
    public required uint ProductID { get; init; }
    public required byte AddressAlias { get; init; }

    public SlaveModelDesc ModelDesc => new() { VendorID = VendorID, ProductID = ProductID };

    public int Size => 16;

    public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out SlaveDesc obj)
    {
        var reader = new SpanReader(span);

        try
        {
            var vendorID = reader.ReadUInt();
            var productID = reader.ReadUInt();
            // The revision, and after the alias the state and reserved bytes, are read only so a
            // short record fails.
            reader.ReadUInt();
            var alias = reader.ReadUShort();
            reader.ReadUShort();

            obj = new()
            {
                VendorID = vendorID,
                ProductID = productID,
                AddressAlias = (byte)alias,
            };

            return true;
        }
        catch { }

        obj = default;

        return false;
    }
}

/// <summary>
/// The slave list reply: a 16-bit count, then that many SlaveDesc records. The array index is the
/// bus position, starting at 0.
/// </summary>
public class SlaveDescList : ISpanObject<SlaveDescList>
{
    public required SlaveDesc[] Descriptions { get; init; }

    public int Size => 2 + Descriptions.Size();

    public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out SlaveDescList? obj)
    {
        var reader = new SpanReader(span);

        try
        {
            // A count larger than the records sent makes the read throw, so Create fails.
            ushort count = reader.ReadUShort();
            obj = new()
            {
                Descriptions = reader.ReadSpanObjects<SlaveDesc>(count),
            };

            return true;
        }
        catch { }

        obj = null;

        return false;
    }
}
