using MelsaVio.Ladder;

namespace MelsaVio.Device;

/// <summary>
/// The IntellECAT platform family: its versioned definitions, the default project for each, and
/// the mapping of ladder addresses onto the controller's own files.
/// </summary>
public static class IntellECAT
{
    /// <summary>
    /// Firmware version the definitions below describe. A device reporting a later version gets
    /// these entries as the closest version below it.
    /// </summary>
    const uint Version1 = 1;

    static PlatformDefinition? intellECATDef;
    static PlatformDefinition? intellECAT256Def;

    /// <summary>
    /// PlatformDefinition's static constructor reads both definitions, so it is run first; its
    /// read comes back here and builds each definition once, and that same instance is both
    /// registered in Platforms and returned here.
    /// </summary>
    public static PlatformDefinition IntellECATDef
    {
        get
        {
            _ = PlatformDefinition.Platforms;
            return intellECATDef ??= CreateDefinition("Intellecat", "IntellECAT");
        }
    }

    public static PlatformDefinition IntellECAT256Def
    {
        get
        {
            _ = PlatformDefinition.Platforms;
            return intellECAT256Def ??= CreateDefinition("Intellecat256", "IntellECAT 256");
        }
    }

    /// <summary>
    /// Built on first use, after the platforms exist. The same project instance is handed out on
    /// every call, so callers work on a copy.
    /// </summary>
    public static PlatformProperty<Project> IntellECATDefaultProject => field ??= CreateDefaultProjects(IntellECATDef);
    public static PlatformProperty<Project> IntellECAT256DefaultProject => field ??= CreateDefaultProjects(IntellECAT256Def);

    /// <summary>
    /// Maps the controller's own files (everything but the slave files, which the slave's protocol
    /// profile maps) and keeps the address's scope. Bit files count bits, 32 to a word; word
    /// files take a bitmask, a bit (0-31) or a byte (B0-B3) attribute, or are read whole. Other
    /// types give null.
    /// </summary>
    public static PhysicalAddress? MapLadderAddress(Project project, LogicalAddress address)
    {
        var scope = address.Scope;
        var type = address.Type;
        var index = address.Index;
        var attribute = address.Attribute;

        switch (type)
        {
            case FileType.BIN:
            case FileType.GBIN:
            case FileType.CB:
                // FULL reads the whole word that holds the bit.
                if (attribute == FileAttribute.FULL)
                    return new IntAddress { Scope = scope, Type = type, Index = (byte)(index / 32) };
                return new BoolAddress { Scope = scope, Type = type, Index = (byte)(index / 32), BitIndex = (byte)(index % 32) };

            case FileType.REG:
            case FileType.GREG:
            case FileType.CW:
            case FileType.TC_PR:
            case FileType.TC_AC:
                return MapWord(scope, type, index, attribute, address.Bitmask);

            case FileType.FLT:
                return new FloatAddress { Scope = scope, Type = type, Index = index };

            case FileType.TC:
                // AC and PR are the accumulator and preset words. DN, TM and EN are bits 0, 1 and 2
                // of the control word.
                return attribute switch
                {
                    FileAttribute.AC => new IntAddress { Scope = scope, Type = FileType.TC_AC, Index = index },
                    FileAttribute.PR => new IntAddress { Scope = scope, Type = FileType.TC_PR, Index = index },
                    FileAttribute.DN or FileAttribute.TM or FileAttribute.EN
                        => new BoolAddress { Scope = scope, Type = type, Index = index, BitIndex = (byte)(attribute - FileAttribute.DN) },
                    < FileAttribute.None => new BoolAddress { Scope = scope, Type = type, Index = index, BitIndex = (byte)attribute },
                    _ => new IntAddress { Scope = scope, Type = type, Index = index },
                };

            case FileType.XLK:
                // One word holds the 16 interlock channels: IN in bits 0-15, OUT in bits 16-31.
                return new BoolAddress { Scope = scope, Type = type, Index = 0, BitIndex = (byte)(index % 16 + (attribute == FileAttribute.OUT ? 16 : 0)) };

            default:
                return null;
        }
    }

    /// <summary>
    /// A bitmask wins over the attribute, as in the slave profiles.
    /// </summary>
    static PhysicalAddress MapWord(FileScope scope, FileType type, byte index, FileAttribute attribute, uint bitmask)
    {
        if (bitmask > 0)
            return new BitMaskAddress { Scope = scope, Type = type, Index = index, BitMask = bitmask };

        return attribute switch
        {
            < FileAttribute.None => new BoolAddress { Scope = scope, Type = type, Index = index, BitIndex = (byte)attribute },
            >= FileAttribute.B0 and <= FileAttribute.B3 => new ByteAddress { Scope = scope, Type = type, Index = index, ByteIndex = (byte)(attribute - FileAttribute.B0) },
            _ => new IntAddress { Scope = scope, Type = type, Index = index },
        };
    }

    /// <summary>
    /// Both platforms share the same data; Platform.Default's fallback is a copy of it.
    /// </summary>
    static PlatformDefinition CreateDefinition(string name, string displayName) => new()
    {
        Name = name,
        SupportedVersion = Version1,
        DisplayName = new()
        {
            [Version1] = displayName,
        },
        SupportedFeatures = new()
        {
            [Version1] = new()
            {
                ProjectDownload = true,
            },
        },
        Activations = new()
        {
            [Version1] = [
                Activation.Code_Download,
                Activation.BVLad1_ECATGateway,
            ],
        },
        BinarySpecs = new()
        {
            [Version1] = new BinarySpecs()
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
        },
        LadderSpecs = new()
        {
            [Version1] = new LadderSpecs()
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
                AddressMappingFunc = MapLadderAddress,
                // Timers and counters share the TC files.
                AddressTags =
                [
                    new() { SearchText = "TMR", Type = FileType.TC },
                    new() { SearchText = "CNT", Type = FileType.TC },
                ],
                // Device scope IDs: 64 instances, then the 10 JALDANIX slots, then the 128 ECAT
                // slots, matching the slave ID blocks of the PLC configuration.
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
        },
        Configurations = new()
        {
            [PlatformConfigType.PLC] = new()
            {
                SupportsLadder = true,
                ProtocolSpecs = new()
                {
                    [Version1] = new ProtocolSpecs()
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
                },
                SlaveProtocolSpecs = new()
                {
                    [Version1] = new()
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
                    },
                },
            },
            // A gateway project still downloads its ladders with the MSTR gateway flag set.
            [PlatformConfigType.Gateway] = new()
            {
                SupportsLadder = true,
                ProtocolSpecs = new()
                {
                    [Version1] = new ProtocolSpecs()
                    {
                        maxSlaveProfiles = 10,
                        SlaveProtocols = [
                            SlaveProtocol.ECAT,
                        ],
                        GatewayProtocols = [
                            SlaveProtocol.EthernetIP,
                        ],
                    },
                },
                SlaveProtocolSpecs = new()
                {
                    [Version1] = new()
                    {
                        [SlaveProtocol.ECAT] = new ECATSlaveProtocolSpecs()
                        {
                            SlaveIDStart = 10,
                            MaxSlaves = 128,
                            MaxAddress = 64,
                            ChannelCount = 2,
                        },
                    },
                },
            },
        },
    };

    /// <summary>
    /// One new project per version of the definition: Project.Create's empty project (the Main
    /// ladder with one empty rung and its Main instance) set to that version of the platform.
    /// </summary>
    static PlatformProperty<Project> CreateDefaultProjects(PlatformDefinition definition)
    {
        var projects = new PlatformProperty<Project>();
        foreach (var (version, _) in definition.LadderSpecs)
        {
            if (!Platform.Create(definition, version, out var platform))
                continue;

            var project = Project.Create();
            project.ProjectSettings.Platform = platform;
            projects[version] = project;
        }
        return projects;
    }
}
