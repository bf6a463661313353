/*
 * Parses fixed-layout records read from the device: a firmware exception entry of six 32-bit
 * fields and the runtime status block. Each Create reads its fields in declaration order through
 * SpanReader and reports failure by returning false instead of throwing.
 */
using System.Diagnostics.CodeAnalysis;

using MelsaVio.Ladder;
using MelsaVio.Misc;

namespace MelsaVio.Device;

public readonly struct FWException : ISpanObject<FWException>
{
    public required uint Key { get; init; }
    public required uint Address { get; init; }
    public required uint Type { get; init; }
    public required uint Count { get; init; }
    public required uint Instance { get; init; }
    public required uint Rung { get; init; }

    /// <summary>
    /// Six 4-byte fields make 24 bytes.
    /// </summary>
    public int Size => 24;

    public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out FWException obj)
    {
        var reader = new SpanReader(span);

        try
        {
            obj = new()
            {
                Key = reader.ReadUInt(),
                Address = reader.ReadUInt(),
                Type = reader.ReadUInt(),
                Count = reader.ReadUInt(),
                Instance = reader.ReadUInt(),
                Rung = reader.ReadUInt()
            };

            return true;
        }
        catch { }

        obj = default;

        return false;
    }
}

public class RuntimeStatus : ISpanObject<RuntimeStatus>
{
    public const int PLC_DATA_SIZE = 500;

    // Master Status
    public required MasterStatus MasterStatus { get; init; }
    public required InstanceStatus[] InstanceStatus { get; init; }
    public required ushort StatusID { get; init; }
    public required ushort PLCDataSize { get; init; }
    public required byte[] PLCData { get; init; }
    /// <summary>
    /// The 4 covers the StatusID and PLCDataSize words, and the PLC data is always counted at its
    /// full 500 bytes.
    /// </summary>
    public int Size => MasterStatus.Size + InstanceStatus.Size() + 4 + PLC_DATA_SIZE;

    public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out RuntimeStatus? obj)
    {
        var reader = new SpanReader(span);

        try
        {
            // Exactly 64 instance records are read, and the PLC data field always takes all 500
            // bytes whatever PLCDataSize holds.
            obj = new()
            {
                MasterStatus = reader.ReadSpanObject<MasterStatus>(),
                InstanceStatus = reader.ReadSpanObjects<InstanceStatus>(64),
                StatusID = reader.ReadUShort(),
                PLCDataSize = reader.ReadUShort(),
                PLCData = reader.ReadBytes(PLC_DATA_SIZE).ToArray()
            };

            return true;
        }
        catch { }

        obj = null;

        return false;
    }
}
