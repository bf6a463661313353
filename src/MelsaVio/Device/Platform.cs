/*
 * Turns versioned platform definitions into concrete Platform objects for one firmware version,
 * and parses the signature a device reports. A PlatformSignature read from 36 bytes supplies a
 * name and a version. Platform.Create looks the name up in PlatformDefinition.Platforms and
 * resolves every versioned property for that version, and it fails as a whole if any required
 * property has no value. PlatformConfig groups the protocol specs of one configuration type and
 * gives typed access to its JALDANIX and ECAT slave specs. Platform.Default is built once from the
 * IntellECAT definition at version 0, with a hard-coded platform as the fallback.
 */
using System.Diagnostics.CodeAnalysis;
using MelsaVio.Ladder;

namespace MelsaVio.Device;

public class PlatformSignature : ISpanObject<PlatformSignature>
{
    public required string Name { get; init; }
    public required uint Version { get; init; }
    public required uint Revision { get; init; }
    public required uint Reserved { get; init; }
    /// <summary>
    /// A 24-byte name followed by three 4-byte uints makes 36 bytes.
    /// </summary>
    public int Size => 36;

    /// <summary>
    /// Reads name, version, revision and reserved in that order. Any exception from the reader is
    /// returned as false with obj null.
    /// </summary>
    public static bool Create(ReadOnlySpan<byte> span, [NotNullWhen(true)] out PlatformSignature? obj)
    {
        var reader = new SpanReader(span);

        try
        {
            obj = new()
            {
                Name = reader.ReadString(24),
                Version = reader.ReadUInt(),
                Revision = reader.ReadUInt(),
                Reserved = reader.ReadUInt(),
            };

            return true;
        }
        catch
        {
            obj = null;
            return false;
        }
    }
}

public class PlatformConfig
{
    public required IProtocolSpecs ProtocolSpecs { get; init; }
    /// <summary>
    /// Keyed by protocol. The typed getters below expect the value stored under each key to be of
    /// that protocol's concrete class.
    /// </summary>
    public required Dictionary<SlaveProtocol, ISlaveProtocolSpecs> SlaveProtocolSpecs { get; init; }

    /// <summary>
    /// Null both when there is no ECAT entry and when the stored entry is not an
    /// ECATSlaveProtocolSpecs.
    /// </summary>
    public ECATSlaveProtocolSpecs? ECAT
    {
        get
        {
            if (!this.SlaveProtocolSpecs.TryGetValue(SlaveProtocol.ECAT, out var specs))
                return null;

            return specs as ECATSlaveProtocolSpecs;
        }
    }

    /// <summary>
    /// The cast is to SlaveProtocolSpecs, which ECATSlaveProtocolSpecs does not derive from, so an
    /// ECAT-typed entry under this key also yields null.
    /// </summary>
    public SlaveProtocolSpecs? JALDANIX
    {
        get
        {
            if (!this.SlaveProtocolSpecs.TryGetValue(SlaveProtocol.JALDANIX, out var specs))
                return null;

            return specs as SlaveProtocolSpecs;
        }
    }

    /// <summary>
    /// A missing or mistyped entry counts as zero slaves.
    /// </summary>
    public byte MaxJALDANIX => this.JALDANIX?.MaxSlaves ?? 0;
    public byte MaxECAT => this.ECAT?.MaxSlaves ?? 0;

    /// <summary>
    /// Cached on first access, with the default protocol specs and no slave protocols.
    /// </summary>
    public static PlatformConfig Default => field ??= new()
    {
        ProtocolSpecs = MelsaVio.Device.ProtocolSpecs.Default,
        SlaveProtocolSpecs = [],
    };
}

public class Platform
{
    /// <summary>
    /// Assigned once by the static constructor and never null after type initialization.
    /// </summary>
    public static Platform Default { get; }

    public required string Name { get; init; }
    public required uint Version { get; init; }
    public required string DisplayName { get; init; }
    public required PlatformFeatures SupportedFeatures { get; init; }
    public required SortedSet<Activation> Activations { get; init; }
    public required ILadderSpecs LadderSpecs { get; init; }
    public required IBinarySpecs BinarySpecs { get; init; }
    public Dictionary<PlatformConfigType, PlatformConfig> Configs { get; init; } = [];

    /// <summary>
    /// A signature whose name is not registered fails at once. Otherwise the signature's version
    /// selects which definition values apply.
    /// </summary>
    public static bool Create(PlatformSignature signature, [NotNullWhen(true)] out Platform? platform)
    {
        platform = null;

        if (!PlatformDefinition.Platforms.TryGetValue(signature.Name, out var definition))
            return false;

        return Platform.Create(definition, signature.Version, out platform);
    }

    /// <summary>
    /// Each versioned property is resolved with GetVersion. The first one that has no value for
    /// this version makes the whole call return false with platform still null, so callers never
    /// get a partly built platform.
    /// </summary>
    public static bool Create(PlatformDefinition definition, uint version, [NotNullWhen(true)] out Platform? platform)
    {
        platform = null;

        if (!definition.DisplayName.GetVersion(version, out var displayName))
            return false;

        if (!definition.SupportedFeatures.GetVersion(version, out var supportedFeatures))
            return false;

        if (!definition.Activations.GetVersion(version, out var activations))
            return false;

        IBinarySpecs? binarySpecs = null;
        // Binary specs are optional. When the definition has none, the check is skipped and the
        // platform is created with null BinarySpecs.
        if (definition.BinarySpecs != null && !definition.BinarySpecs.GetVersion(version, out binarySpecs))
            return false;

        if (!definition.LadderSpecs.GetVersion(version, out var ladderSpecs))
            return false;

        Project? project = null;
        definition.DefaultProject?.GetVersion(version, out project);

        var configs = new Dictionary<PlatformConfigType, PlatformConfig>();
        // Every configuration type must resolve both its protocol specs and its slave-protocol
        // specs. A failure in one configuration aborts the whole platform rather than dropping
        // just that configuration.
        foreach (var (type, configDef) in definition.Configurations)
        {
            if (!configDef.ProtocolSpecs.GetVersion(version, out var protocolSpecs))
                return false;

            if (!configDef.SlaveProtocolSpecs.GetVersion(version, out var slaveProtocolSpecs))
                return false;

            configs[type] = new()
            {
                ProtocolSpecs = protocolSpecs,
                SlaveProtocolSpecs = slaveProtocolSpecs,
            };
        }

        platform = new()
        {
            Name = definition.Name,
            Version = version,
            SupportedFeatures = supportedFeatures,
            DisplayName = displayName,
            Activations = activations,
            BinarySpecs = binarySpecs,
            LadderSpecs = ladderSpecs,
            Configs = configs,
        };

        return true;
    }

    /// <summary>
    /// Runs the normal creation path for the IntellECAT definition at version 0 and uses the
    /// literal platform below only if that fails, so Default is set either way.
    /// </summary>
    static Platform()
    {
        // Calls the definition overload of Create directly, so this path does not depend on the
        // Platforms registry having been filled.
        if (!Platform.Create(IntellECAT.IntellECATDef, 0, out var platform))
        {
            // The fallback ranges line up with its slave specs. The JALDANIX scope 64..73 holds 10
            // IDs, matching JALDANIX MaxSlaves 10. The ECAT scope 74..201 holds 128 IDs, matching
            // the Gateway ECAT MaxSlaves 128. In the PLC configuration JALDANIX slaves start at 0,
            // so their SlaveIndexEnd is 0 + 10 = 10, exactly where ECAT's SlaveIDStart begins. 64
            // ECAT slaves over 2 channels give 32 per channel in the PLC configuration, and 128
            // over 2 give 64 in the Gateway configuration.
            platform = new()
            {
                Name = "Default Platform",
                Version = 0,
                DisplayName = "Default Platform",
                SupportedFeatures = new()
                {
                    ProjectDownload = true,
                },
                Activations = [
                    Activation.Code_Download,
                    Activation.BVLad1_ECATGateway,
                ],
                BinarySpecs = new BinarySpecs()
                {
                    ladderBinaryFormat = 0x97320001,
                    maxLadderFunctions = 32,
                    binaryBaseAddr = 0x9D068000,
                    binarySize = 0x00018000,
                    binaryRamAddr = 0x8001FF00,
                    binaryRamSize = 64,
                    binaryAPIAddr = 0x9D010020,
                    binaryAPIVer = 1,
                },
                LadderSpecs = new LadderSpecs()
                {
                    MaxInstances = 32,
                    InstanceRamSize = 6144,
                    MaxInstParams = 10,
                    MaxRemoteDevices = 4,
                    MaxRemoteInterlocks = 16,
                    CBCount = 32,
                    CWCount = 100,
                    GBinCount = 24,
                    GRegCount = 20,
                    MaxGlobalParams = 30,
                    AddressMappingFunc = IntellECAT.MapLadderAddress,
                    AddressTags =
                    [
                        new() { SearchText = "TMR", Type = FileType.TC },
                        new() { SearchText = "CNT", Type = FileType.TC },
                    ],
                    Scopes = new()
                    {
                        [ScopeType.Instance] = new(0, 63),
                        [ScopeType.JALDANIX] = new(64, 73),
                        [ScopeType.ECAT] = new(74, 201),
                    },
                    ControlWords = new()
                    {
                        new(0, "System Timer (ms)"),
                        new(20, "Message Send Address"),
                        new(22, 29, "Message Send Data"),
                        new(30, "Message Receive Address"),
                        new(31, "Message Receive Type"),
                        new(32, 39, "Message Receive Data"),
                        new(40, 59, "Master Data In"),
                        new(60, 79, "Master Data Out"),

                        new(80, "Ladder Frquency"),
                        new(81, "Ladder Total Time (us)"),
                        new(82, "Ladder Shortest Time (us)"),
                        new(83, "Ladder Longest Time (us)"),
                        new(84, "ECAT Total Time (us)"),
                        new(85, "ECAT Shortest Time (us)"),
                        new(86, "ECAT Longest Time (us)"),
                        new(90, "Failed Malloc Size"),
                    },
                    ControlBits = new()
                    {
                        new(10, "New Message Received"),
                    },
                },
                Configs = new()
                {
                    [PlatformConfigType.PLC] = new()
                    {
                        ProtocolSpecs = new ProtocolSpecs()
                        {
                            maxSlaveProfiles = 10,
                            SlaveProtocols = [
                                SlaveProtocol.JALDANIX,
                                SlaveProtocol.ECAT,
                            ],
                            GatewayProtocols = [
                                SlaveProtocol.EthernetIP,
                            ],
                        },
                        SlaveProtocolSpecs = new()
                        {
                            [SlaveProtocol.JALDANIX] = new SlaveProtocolSpecs()
                            {
                                SlaveIDStart = 0,
                                MaxSlaves = 10,
                                MaxAddress = 250,
                            },
                            [SlaveProtocol.ECAT] = new ECATSlaveProtocolSpecs()
                            {
                                SlaveIDStart = 10,
                                MaxSlaves = 64,
                                MaxAddress = 64,
                                ChannelCount = 2,
                            },
                        }
                    },
                    [PlatformConfigType.Gateway] = new()
                    {
                        ProtocolSpecs = new ProtocolSpecs()
                        {
                            maxSlaveProfiles = 10,
                            SlaveProtocols = [
                                SlaveProtocol.ECAT,
                            ],
                            GatewayProtocols = [
                                SlaveProtocol.EthernetIP,
                            ],
                        },
                        SlaveProtocolSpecs = new()
                        {
                            [SlaveProtocol.ECAT] = new ECATSlaveProtocolSpecs()
                            {
                                SlaveIDStart = 10,
                                MaxSlaves = 128,
                                MaxAddress = 64,
                                ChannelCount = 2,
                            },
                        }
                    }
                }
            };
        }

        Default = platform;
    }
}
