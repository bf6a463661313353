/*
 * Describes where a ladder binary sits in device memory and which format and API version it uses,
 * as eight 32-bit values. Create parses them from a byte span in a fixed order. Equals and
 * GetHashCode compare all eight, so two parsed specs can be matched by value. Default supplies a
 * cached instance with every field set to zero.
 */
using System.Diagnostics.CodeAnalysis;
using MelsaVio.Ladder;

namespace MelsaVio.Device;

public class BinarySpecs : IBinarySpecs, ISpanObject<BinarySpecs>
{
    public required uint ladderBinaryFormat { get; init; }
    public required uint maxLadderFunctions { get; init; }

    public required uint binaryBaseAddr { get; init; }
    public required uint binarySize { get; init; }

    public required uint binaryRamAddr { get; init; }
    public required uint binaryRamSize { get; init; }

    public required uint binaryAPIAddr { get; init; }
    public required uint binaryAPIVer { get; init; }

    /// <summary>
    /// Eight uint fields of 4 bytes each make the 32 bytes that Create consumes.
    /// </summary>
    public int Size => 32;

    /// <summary>
    /// The order of the initializer below is the byte order: each ReadUInt moves the reader
    /// forward, so reordering the properties changes which bytes land in which field. Any exception
    /// from the reader is caught and reported as false with obj null rather than thrown.
    /// </summary>
    public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out BinarySpecs? obj)
    {
        var reader = new SpanReader(span);

        try
        {
            obj = new BinarySpecs()
            {
                ladderBinaryFormat = reader.ReadUInt(),
                maxLadderFunctions = reader.ReadUInt(),

                binaryBaseAddr = reader.ReadUInt(),
                binarySize = reader.ReadUInt(),

                binaryRamAddr = reader.ReadUInt(),
                binaryRamSize = reader.ReadUInt(),

                binaryAPIAddr = reader.ReadUInt(),
                binaryAPIVer = reader.ReadUInt(),
            };

            return true;
        }
        catch
        {
            obj = null;
            return false;
        }
    }

    public override bool Equals(object? obj)
    {
        return obj is BinarySpecs bSpec
            && this.ladderBinaryFormat == bSpec.ladderBinaryFormat
            && this.maxLadderFunctions == bSpec.maxLadderFunctions
            && this.binaryBaseAddr == bSpec.binaryBaseAddr
            && this.binarySize == bSpec.binarySize
            && this.binaryRamAddr == bSpec.binaryRamAddr
            && this.binaryRamSize == bSpec.binaryRamSize
            && this.binaryAPIAddr == bSpec.binaryAPIAddr
            && this.binaryAPIVer == bSpec.binaryAPIVer;
    }

    /// <summary>
    /// Combines the same eight fields that Equals compares, so specs that are equal always hash
    /// equally.
    /// </summary>
    public override int GetHashCode()
        => HashCode.Combine(
            ladderBinaryFormat, maxLadderFunctions,
            binaryBaseAddr, binarySize,
            binaryRamAddr, binaryRamSize,
            binaryAPIAddr, binaryAPIVer);

    /// <summary>
    /// Built on first access and reused through the field-backed property, so every caller shares
    /// one instance.
    /// </summary>
    public static BinarySpecs Default => field ??= new()
    {
        binaryAPIAddr = 0,
        binaryAPIVer = 0,
        binaryBaseAddr = 0,
        binaryRamAddr = 0,
        binaryRamSize = 0,
        binarySize = 0,
        ladderBinaryFormat = 0,
        maxLadderFunctions = 0,
    };
}
