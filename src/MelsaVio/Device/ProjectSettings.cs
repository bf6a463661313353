/*
 * Holds a project's platform, its configuration, the addressing flag and the global init
 * parameters, and serializes them in two ways. ProjectSettings raises change notifications and
 * compiles the settings into a binary download block. XMLProjectSettings mirrors the same fields
 * as XML attributes and converts to and from ProjectSettings. Setting Platform resets the
 * configuration to the platform's first one, so the configuration has to be set after the
 * platform.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Globalization;

using MelsaVio.Ladder;
using MelsaVio.Ladder.XML;

namespace MelsaVio.Device;

public class ProjectSettings : ViewModel.BaseVM<ProjectSettings>, IDownloadable, ICompilable<Project>
{
    public List<XMLLadderValue> InitParams { get; set; } = new();

    public ProjectSettings()
    {   // used in Initial constructor
    }

    /// <summary>
    /// A null or unknown name shows a message and falls back to the default platform;
    /// SetsRequiredMembers holds because Platform is assigned on every path here.
    /// </summary>
    [SetsRequiredMembers]
    public ProjectSettings(string platformName)
    {
        Platform? platform = null;
        if (platformName == null || !Device.Platform.Create(new() { Name = platformName, Reserved = 0, Revision = 0, Version = 0 }, out platform))
        {
            MessageBox.Show($"The Platform or Configuration '{platformName}' specified in the project file does not exist. Please update MelsaVio to the latest version at: software-downloads.example");
        }

        Platform = platform ?? Device.Platform.Default;
    }

    private PlatformConfigType _platformConfigType;
    public PlatformConfigType PlatformConfigType
    {
        get => _platformConfigType;
        // A config type the platform doesn't offer is replaced by the platform's first config
        // instead of being stored.
        set
        {
            if (!Platform.Configs.ContainsKey(value))
            {
                var (type, _) = Platform.Configs.First();
                value = type;
            }

            _platformConfigType = value;
            Raise(nameof(PlatformConfigType));
            Raise(nameof(PlatformConfig));
        }
    }

    private Platform _platform;
    public required Platform Platform
    {
        get => _platform;
        [MemberNotNull(nameof(_platform))]
        set
        {
            _platform = value;
            var (type, _) = _platform.Configs.First();
            _platformConfigType = type;
            Raise(nameof(Platform));
            Raise(nameof(PlatformConfigType));
            Raise(nameof(PlatformConfig));
        }
    }

    protected override ProjectSettings Derived => this;

    public PlatformConfig PlatformConfig => Platform.Configs[PlatformConfigType];
    public bool PhysicalAddressing { get; set; }

    public bool GatewayMode
    {
        get => PlatformConfigType == PlatformConfigType.Gateway;
        // Setting false leaves a non-gateway config unchanged. Setting false on a gateway config
        // switches it to PLC.
        set
        {
            if (GatewayMode == value)
            {
                return;
            }

            PlatformConfigType = value ? PlatformConfigType.Gateway : PlatformConfigType.PLC;
        }
    }
	public DownloadType DownloadType => DownloadType.MSTR;
	public bool Compile(Project project, BinaryWriter writer)
	{
		// BitArray.CopyTo puts bit 0 in the lowest bit, so gateway mode plus physical addressing
		// writes the flags word 3.
		var bits = new System.Collections.BitArray(32);
		bits[0] = GatewayMode;
        bits[1] = PhysicalAddressing;
		int[] uints = new int[1];
		bits.CopyTo(uints, 0);

		writer.Write(uints[0]);

        // Add Global Init Parameters
        var requiredCount = Platform.LadderSpecs.MaxGlobalParams;
        // The count written is the actual number of parameters, while the loop below emits
        // MaxGlobalParams slots unless a parameter fails.
        writer.Write(this.InitParams.Count);
        for (int idx = 0; idx < requiredCount; ++idx)
        {
            // only force 255 on unused params
            if (idx < InitParams.Count)
            {
                // Values are parsed with the invariant culture first and then the current culture,
                // so "1,5" fails the first try but is accepted where a comma is the decimal
                // separator. An address that fails to parse or still needs mapping also stops the
                // compile with false.
                if (!(double.TryParse(InitParams[idx].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) || double.TryParse(InitParams[idx].Value, out value)) ||
                    !LogicalAddress.TryParse(InitParams[idx].Address, out var logicalAddress, out _) ||
                    logicalAddress.RequiresMapping)
                {
                    IDE.NotifyUser(NotifyType.ERROR_MISC, $"Invalid Global Init Params Value: {InitParams[idx].Value}");
                    return false;
                }

                var address = project.Platform.LadderSpecs.AddressMappingFunc(project, logicalAddress);

                // When the mapping returns null, the slot is filled like an unused slot, so the
                // following slots keep their place.
                if (address is not null)
                {
                    writer.Write(FileManager.StructToBytes(new LadderValue(255, address, value)));
                }
                else
                {
                    writer.Write(Enumerable.Repeat((byte)255, 8).ToArray());
                }
            }
            else
            {   // Clear out unused Global Init Params just to be safe
                writer.Write(Enumerable.Repeat((byte)255, 8).ToArray());
            }
        }

        writer.Write(new byte[20]);

		return true;
	}
}

public class XMLProjectSettings : IXMLFormat<ProjectSettings>, IXMLObject
{
    /// <summary>
    /// XmlSerializer omits an attribute whose value equals its DefaultValue, so the default
    /// platform name and false flags don't appear in the XML.
    /// </summary>
    [XmlAttribute("Platform"), DefaultValue("Intellecat")]
    public string PlatformName { get; set; } = "Intellecat";

    [XmlAttribute("GateWay"), DefaultValue(false)]
    public bool GatewayMode { get; set; }

    [XmlAttribute("PhysicalAddressing"), DefaultValue(false)]
    public bool PhysicalAddressing { get; set; }

    [XmlArray("InitParams"), XmlArrayItem("PRM")]
    public List<XMLLadderValue> InitParams = new();

    public XMLProjectSettings()
    {
    }

    public XMLProjectSettings(ProjectSettings masterSettings)
    {
        ConvertToXML(masterSettings);
    }

    /// <summary>
    /// InitParams is shared with the source object rather than copied, so later edits to either
    /// list show in both; ConvertFromXML copies it instead.
    /// </summary>
    public bool ConvertToXML(ProjectSettings obj)
    {
        PlatformName = obj.Platform.Name;

        InitParams = obj.InitParams;
        GatewayMode = obj.GatewayMode;
        PhysicalAddressing = obj.PhysicalAddressing;

        return true;
    }
    
    /// <summary>
    /// Always succeeds, because an unknown platform name already falls back inside the constructor.
    /// The initializer runs after the constructor has set Platform, so GatewayMode lands on a known
    /// platform, and a platform without a gateway config ends on its first config.
    /// </summary>
    public bool ConvertFromXML([NotNullWhen(true)] out ProjectSettings? obj)
    {
        var settings = new ProjectSettings(PlatformName)
        {
			GatewayMode = GatewayMode,
            PhysicalAddressing = PhysicalAddressing,
            InitParams = new(InitParams),
        };

        obj = settings;
        return true;
    }

    /// <summary>
    /// Compares the init parameters element by element in order, along with the name and both
    /// flags.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is not XMLProjectSettings rhs)
        {
            return false;
        }

        return PlatformName == rhs.PlatformName
            && GatewayMode == rhs.GatewayMode
            && PhysicalAddressing == rhs.PhysicalAddressing
            && InitParams.SequenceEqual(rhs.InitParams);
    }
}
