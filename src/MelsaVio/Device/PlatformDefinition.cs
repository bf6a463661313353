/*
 * Describes each supported platform as a set of values that may differ by firmware version;
 * Platform.Create resolves them for one version. Definitions are registered by name in a static
 * dictionary when the type initializes. GetDefaultProject picks a versioned default project for a
 * built Platform.
 */
using MelsaVio.Ladder;

namespace MelsaVio.Device;

public class PlatformFeatures
{
    public required bool ProjectDownload { get; init; }
}

/// <summary>
/// One of these exists per configuration type. The ladder flag here is not copied into
/// PlatformConfig by Platform.Create.
/// </summary>
public class PlatformConfigDefinition
{
    public required bool SupportsLadder { get; init; }
    public required PlatformProperty<IProtocolSpecs> ProtocolSpecs { get; init; }
    public required PlatformProperty<Dictionary<SlaveProtocol, ISlaveProtocolSpecs>> SlaveProtocolSpecs { get; init; }
}

public class PlatformDefinition
{
    public const int MAX_BINARIES = 32;
    public const int MAX_INSTANCES = 64;
    public const int MAX_SLAVE_MAPPINGS = 16;

    public const int MAX_TOTAL_SLAVES = 191;

    public const int MAX_ASI_SLAVES = 64;

    public const int MAX_JALDANIX_SLAVES = 64;
    public const int MAX_JALDANIX_ADDRESS = 250;

    public const int MAX_ECAT_SLAVES = 128;

    public required string Name { get; init; }
    public required uint SupportedVersion { get; init; }

    public required PlatformProperty<string> DisplayName { get; init; }
    public required PlatformProperty<PlatformFeatures> SupportedFeatures { get; init; }
    public required PlatformProperty<SortedSet<Activation>> Activations { get; init; }
    public required PlatformProperty<IBinarySpecs> BinarySpecs { get; init; }
    public required PlatformProperty<ILadderSpecs> LadderSpecs { get; init; }
    public required Dictionary<PlatformConfigType, PlatformConfigDefinition> Configurations { get; init; }

    public PlatformProperty<Project>? DefaultProject { get; init; }

    /// <summary>
    /// Copies the registry's values into a new array on every access.
    /// </summary>
    public static PlatformDefinition[] All => PlatformDefinition.Platforms.Values.ToArray();

    public static Dictionary<string, PlatformDefinition> Platforms { get; } = [];
    /// <summary>
    /// Entries are keyed by each definition's Name, so a later definition with the same name would
    /// replace the earlier one.
    /// </summary>
    static PlatformDefinition()
    {
        var intellecat = IntellECAT.IntellECATDef;
        var intellecat256 = IntellECAT.IntellECAT256Def;

        Platforms[intellecat.Name] = intellecat;
        Platforms[intellecat256.Name] = intellecat256;
    }

    /// <summary>
    /// Chooses the source by matching the platform name against two literal strings, not through
    /// the Platforms registry. Any other name, or a version with no default project, returns false
    /// with project set to null.
    /// </summary>
    public static bool GetDefaultProject(Platform platform, out Project project)
    {
        var projectRef = platform.Name switch
        {
            "Intellecat" => IntellECAT.IntellECATDefaultProject.GetVersion(platform.Version, out var p) ? p : null,
            "Intellecat256" => IntellECAT.IntellECAT256DefaultProject.GetVersion(platform.Version, out var p) ? p : null,
            _ => null,
        };

        project = projectRef;
        return project != null;
    }
}
