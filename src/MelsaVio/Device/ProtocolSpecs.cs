/*
 * Declares which protocols a platform configuration supports and how slave IDs are laid out for
 * each protocol. IProtocolSpecs derives its Supports flags from two protocol sets. Each
 * ISlaveProtocolSpecs places a protocol's slaves in a block that starts at SlaveIDStart.
 */
namespace MelsaVio.Device;

public interface IProtocolSpecs
{
    /// <summary>
    /// These are default interface members, so they can be reached only through an IProtocolSpecs
    /// reference, not through a ProtocolSpecs variable.
    /// </summary>
    public bool SupportsJALDANIXSlave => SlaveProtocols.Contains(SlaveProtocol.JALDANIX);
    /// <summary>
    /// Either ASI variant counts as ASI support.
    /// </summary>
    public bool SupportsASISlave => SlaveProtocols.Contains(SlaveProtocol.ASIStandard) || SlaveProtocols.Contains(SlaveProtocol.ASIExtended);
    public bool SupportsECATSlave => SlaveProtocols.Contains(SlaveProtocol.ECAT);
    public bool SupportsEIPSlave => SlaveProtocols.Contains(SlaveProtocol.EthernetIP);
    public bool SupportsEIPGateway => GatewayProtocols.Contains(SlaveProtocol.EthernetIP);

    public uint maxSlaveProfiles { get; }

    public HashSet<SlaveProtocol> SlaveProtocols { get; }
    public HashSet<SlaveProtocol> GatewayProtocols { get; }
}

public class ProtocolSpecs : IProtocolSpecs
{
    public required uint maxSlaveProfiles { get; init; }
    public required HashSet<SlaveProtocol> SlaveProtocols { get; init; }
    public required HashSet<SlaveProtocol> GatewayProtocols { get; init; }

    public static ProtocolSpecs Default => field ??= new()
    {
        GatewayProtocols = [],
        maxSlaveProfiles = 0,
        SlaveProtocols = [],
    };
}

public interface ISlaveProtocolSpecs
{
    public byte SlaveIDStart { get; }
    /// <summary>
    /// Exclusive end of the slave block. For example, JALDANIX at 0 with 10 slaves ends at 10,
    /// which is where ECAT starts in the fallback platform. The sum wraps past 255, so 200 + 100
    /// gives 44.
    /// </summary>
    public byte SlaveIndexEnd => unchecked((byte)(this.SlaveIDStart + this.MaxSlaves));
    public byte MaxSlaves { get; }
    public byte MaxAddress { get; }
}

public class SlaveProtocolSpecs : ISlaveProtocolSpecs
{
    public required byte SlaveIDStart { get; init; }
    public required byte MaxSlaves { get; init; }
    public required byte MaxAddress { get; init; }
}

public class ECATSlaveProtocolSpecs : ISlaveProtocolSpecs
{
    public required byte SlaveIDStart { get; init; }
    public required byte MaxSlaves { get; init; }
    public required byte MaxAddress { get; init; }

    public required byte ChannelCount { get; init; }
    /// <summary>
    /// Integer division truncates: 64 slaves over 2 channels gives 32, and 5 over 2 gives 2. A
    /// ChannelCount of 0 throws DivideByZeroException.
    /// </summary>
    public byte SlavesPerChannel => unchecked((byte)(this.MaxSlaves / this.ChannelCount));

    /// <summary>
    /// Created once during type initialization, not lazily like the other Default properties.
    /// </summary>
    public static ECATSlaveProtocolSpecs Default { get; } = new()
    {
        ChannelCount = 0,
        MaxSlaves = 0,
        MaxAddress = 64,
        SlaveIDStart = 0,
    };
}

public interface IGatewayProtocolSpecs
{

}

public class GatewayProtocolSpecs : IGatewayProtocolSpecs
{

}

public class EIPGatewayProtocolSpecs : IGatewayProtocolSpecs
{

}
