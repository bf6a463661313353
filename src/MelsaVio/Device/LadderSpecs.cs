/*
 * Holds the ladder limits of a platform and translates file scopes to and from the single byte ID
 * the device uses. Each ScopeType owns a byte range in Scopes. ResolveScope adds a scope's ID to
 * the start of its range, and UnresolveScope finds the range that contains a byte and subtracts
 * that start again.
 */
using MelsaVio.Ladder;

namespace MelsaVio.Device;

public class LadderSpecs : ILadderSpecs
{
    public required uint MaxInstances { get; init; }
    public required uint InstanceRamSize { get; init; }
    public required uint MaxInstParams { get; init; }
    public required uint MaxGlobalParams { get; init; }
    public required uint MaxRemoteDevices { get; init; }
    public required uint MaxRemoteInterlocks { get; init; }
    public required uint CBCount { get; init; }
    public required uint CWCount { get; init; }
    public required uint GBinCount { get; init; }
    public required uint GRegCount { get; init; }
    public required SortedList<ScopeType, Range> Scopes { get; init; }
    public required SortedSet<RangeText> ControlWords { get; init; }
    public required SortedSet<RangeText> ControlBits { get; init; }
    public required Func<Project, LogicalAddress, PhysicalAddress> AddressMappingFunc { get; init; }
    public required List<AddressTag> AddressTags { get; init; }

    /// <summary>
    /// Returns byte.MaxValue when the scope's type has no range. For example, with ECAT mapped to
    /// 74..201, an ECAT scope with ID 3 resolves to 77.
    /// </summary>
    public byte ResolveScope(FileScope scope)
    {
        if (!this.Scopes.TryGetValue(scope.Type, out var range))
            return byte.MaxValue;

        return (byte)(range.Start.Value + scope.ID);
    }

    /// <summary>
    /// Scans the ranges in ScopeType key order and takes the first one whose Start and End both
    /// bound the ID, inclusively. With ranges 0..63, 64..73 and 74..201, byte 77 yields the ECAT
    /// type with ID 3, while 255 matches nothing and returns FileScope.Implicit.
    /// </summary>
    public FileScope UnresolveScope(byte ID)
    {
        int i = 0;
        while (i < this.Scopes.Count && (ID < this.Scopes.Values[i].Start.Value || ID > this.Scopes.Values[i].End.Value))
            i++;

        if (i >= this.Scopes.Count)
            return FileScope.Implicit;

        var type = this.Scopes.Keys[i];
        // Slave scope types are tagged as firmware-slot relative, and all other types as absolute.
        var subType = type.IsSlaveScope() ? ScopeSubType.FirmwareSlot : ScopeSubType.Absolute;
        return new(type, subType, (byte)(ID - this.Scopes.Values[i].Start.Value));
    }

    /// <summary>
    /// Lazily created and cached. Apart from the remote-device and interlock limits, every count is
    /// zero and every collection is empty.
    /// </summary>
    public static LadderSpecs Default => field ??= new()
    {
        CBCount = 0,
        ControlBits = [],
        ControlWords = [],
        CWCount = 0,
        GBinCount = 0,
        GRegCount = 0,
        InstanceRamSize = 0,
        MaxGlobalParams = 0,
        MaxRemoteDevices = 4,
        MaxRemoteInterlocks = 16,
        MaxInstances = 0,
        MaxInstParams = 0,
        Scopes = [],
        AddressMappingFunc = IntellECAT.MapLadderAddress,
        AddressTags = [],
    };
}
