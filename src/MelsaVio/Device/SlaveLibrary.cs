using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using MelsaVio.Ladder;

namespace MelsaVio.Device
{
    public class SlaveLibrary : IDownloadable, ICompilable<Project>
    {
        /// <summary>
        /// All the supported slave interface protocol in their default settings
        /// </summary>
        public static Dictionary<string, SlaveProfile> SlaveProfiles { get; } = new()
        {
            { SlaveProfile.Prof3GOCTO.Name, SlaveProfile.Prof3GOCTO },
            { SlaveProfile.ProfGX20.Name, SlaveProfile.ProfGX20 },
            { SlaveProfile.ProfGX20ZPA.Name, SlaveProfile.ProfGX20ZPA },
            { SlaveProfile.ProfECIO4x4.Name, SlaveProfile.ProfECIO4x4 },
        };

        /// <summary>
        /// The default name mappings for some profiles
        /// </summary>
        public static Dictionary<string, string> ProfileAliases { get; } = new()
        {
            {  "JALDANIX Default", SlaveProfile.Prof3GOCTO.Name },
        };

        /// <summary>
        /// The list of other slave profiles used in this program
        /// </summary>
        public SlaveProfile[] Profiles { get; set; } = [];

        /// <summary>
        /// The slave profile config description, usually used to name I/O registers
        /// </summary>
        public Dictionary<string, SlaveProfileConfig> ProfileConfigs { get; set; } = [];

        /// <summary>
        /// Slave configurations for JALDANIX at their known addresses
        /// </summary>
        public XMLVSIConfig[] JALDANIXExplicitConfigs { get; } = new XMLVSIConfig[64];

        /// <summary>
        /// Slave configurations for ASI with specified slave indices
        /// </summary>
        public XMLASIConfig[] ASIConfigs { get; } = new XMLASIConfig[64];

        /// <summary>
        /// Slave configuration for ECAT
        /// </summary>
        public XMLECATConfig[] ECATConfigs { get; } = new XMLECATConfig[128];

        /// <summary>
        /// These filter the built-in profiles by protocol flag; a profile with several flags
        /// appears in several lists.
        /// </summary>
        public static IEnumerable<SlaveProfile> JALDANIXProfiles => SlaveProfiles.Values.Where(x => (x.Protocols & SlaveProtocol.JALDANIX) != 0);
        public static IEnumerable<SlaveProfile> ASIProfiles => SlaveProfiles.Values.Where(x => (x.Protocols & (SlaveProtocol.ASIStandard | SlaveProtocol.ASIExtended)) != 0);
        public static IEnumerable<SlaveProfile> ECATProfiles => SlaveProfiles.Values.Where(x => (x.Protocols & SlaveProtocol.ECAT) != 0);
        public static IEnumerable<SlaveProfile> EIPProfiles => SlaveProfiles.Values.Where(x => (x.Protocols & SlaveProtocol.EthernetIP) != 0);

        /// <summary>
        /// All slave configs with individual names
        /// </summary>
        public IEnumerable<XMLSlaveConfig> AllExplicitConfigs => [.. JALDANIXExplicitConfigs, .. ECATConfigs];

        /// <summary>
        /// All Explicitly mapped JALDANIX slave configs
        /// </summary>
        public XMLVSIConfig[] MappedJALDANIX
        {
            get => [.. JALDANIXExplicitConfigs.Where(x => x.Mapped)];
            [param: AllowNull]
            set
            {
                if (value == null)
                {
                    return;
                }
                foreach (var slave in value)
                {
                    // Configs with an id beyond the array are ignored, and the slot at each id is
                    // replaced rather than merged. A null array leaves every slot unchanged.
                    if (slave.id < JALDANIXExplicitConfigs.Length)
                    {
                        JALDANIXExplicitConfigs[slave.id] = slave;
                    }
                }
            }
        }

        /// <summary>
        /// All children slave configs of section mapped ASI slaves
        /// </summary>
        public XMLASIConfig[] MappedASI
        {
            get => [.. ASIConfigs.Where(x => x.Mapped)];
            [param: AllowNull]
            set
            {
                if (value == null)
                {
                    return;
                }
                foreach (var slave in value)
                {
                    if (slave.id < ASIConfigs.Length)
                    {
                        ASIConfigs[slave.id] = slave;
                    }
                }
            }
        }

        /// <summary>
        /// All section mapped ECAT slaves
        /// </summary>
        public XMLECATConfig[] MappedECAT
        {
            get => [.. ECATConfigs.Where(x => x.Mapped)];
            [param: AllowNull]
            set
            {
                if (value == null)
                {
                    return;
                }
                foreach (var slave in value)
                {
                    if (slave.id < ECATConfigs.Length)
                    {
                        ECATConfigs[slave.id] = slave;
                    }
                }
            }
        }

        public SlaveLibrary()
        {
            // Every slot is filled so later code can read any index without null checks. An ECAT
            // slot at index i starts with address i + 1, and JALDANIX slots start at address 0, which
            // the compiler skips.
            for (byte i = 0; i < JALDANIXExplicitConfigs.Length; i++)
            {
                JALDANIXExplicitConfigs[i] = new XMLVSIConfig(i, 0, "", "");
            }
            for (byte i = 0; i < ASIConfigs.Length; i++)
            {
                ASIConfigs[i] = new XMLASIConfig(i, "", "");
            }
            for (byte i = 0; i < ECATConfigs.Length; i++)
            {
                ECATConfigs[i] = new XMLECATConfig(i, (byte)(i + 1), "", "");
            }
        }

        /// <summary>
        /// Link each explicitly configured slave to the ladder instances mapped onto it
        /// </summary>
        /// <param name="project">The project whose ladder instances are examined</param>
        public void Update(Project project)
        {
            UpdateProfileList();

            //Determine the sections which correspond to a particular slave index
            var slaveToSectionDict = new Dictionary<SlaveIndex, List<LadderInstance>>();
            foreach (var instance in project.InstanceLibrary.AllInstances)
            {
                foreach (var protocol in new[] { SlaveProtocol.JALDANIX, SlaveProtocol.ECAT })
                {
                    if (instance.PlaceholderMappings.TryGetValue(protocol, out var phToSlaveDict) && instance.Ladder != null)
                    {
                        foreach (var (_, slaveIndex) in phToSlaveDict)
                        {
                            if (!slaveToSectionDict.TryGetValue(slaveIndex, out var list))
                            {
                                slaveToSectionDict[slaveIndex] = list = [];
                            }
                            list.Add(instance);
                        }
                    }
                }
            }

            //Add the appropriate sections to all slaves
            foreach (var slave in AllExplicitConfigs)
            {
                // Cleared on every run so that sections which are no longer mapped disappear.
                slave.MappedSections.Clear();
                if (slaveToSectionDict.TryGetValue(slave.SlaveIndex, out var list))
                {
                    slave.MappedSections.AddRange(list);
                }
            }
        }

        #region Get Profile
        public SlaveProfile? GetProfile(string name)
        {
            // Aliases are resolved before the built-in lookup. Unknown names return null.
            if (ProfileAliases.TryGetValue(name, out string? alias))
            {
                name = alias;
            }
            SlaveProfiles.TryGetValue(name, out var profile);
            return profile;
        }

        public SlaveProfile? GetProfile(SlaveProtocol protocol, SlaveAddress slaveAddress)
        {
            switch (protocol)
            {
                case SlaveProtocol.JALDANIX:
                    // Addresses above 250 return null. Below that, the first mapped JALDANIX config
                    // with a matching address wins.
                    if (slaveAddress > 250)
                    {
                        return null;
                    }
                    else
                    {
                        var jaldanixConfig = JALDANIXExplicitConfigs.FirstOrDefault(x => x.Mapped && x.address == slaveAddress);
                        return jaldanixConfig == null ? null : GetProfile(protocol, jaldanixConfig.SlaveIndex);
                    }
                case SlaveProtocol.ECAT:
                    if (slaveAddress > 128)
                    {
                        return null;
                    }
                    else
                    {
                        // ECAT addresses are converted to an index. An out-of-range index is
                        // caught by the index overload, which returns null.
                        return GetProfile(protocol, slaveAddress.ToECATSlaveIndex());
                    }
                default:
                    return null;
            }
        }
        public SlaveProfile? GetProfile(SlaveProtocol protocol, SlaveIndex slaveIndex)
        {
            switch (protocol)
            {
                case SlaveProtocol.JALDANIX:
                    if (!slaveIndex.IsValid || slaveIndex >= JALDANIXExplicitConfigs.Length)
                    {
                        return null;
                    }

                    var jaldanixConfig = JALDANIXExplicitConfigs[slaveIndex];
                    // The lookup uses the per-program Profiles list, so it only sees profiles
                    // present after the last UpdateProfileList.
                    return Profiles.FirstOrDefault(x => x.Name == jaldanixConfig.Profile);
                case SlaveProtocol.ECAT:
                    if (!slaveIndex.IsValid || slaveIndex >= ECATConfigs.Length)
                    {
                        return null;
                    }
                    var ecatConfig = ECATConfigs[slaveIndex];
                    return Profiles.FirstOrDefault(x => x.Name == ecatConfig.Profile);
                default:
                    return null;
            }
        }
        #endregion

        public SlaveLibrary Copy()
        {
            var copy = new SlaveLibrary();
            foreach (var slave in JALDANIXExplicitConfigs)
            {
                copy.JALDANIXExplicitConfigs[slave.id] = slave.Copy();
            }
            // Only mapped ECAT configs are copied, while all JALDANIX configs are. ASI configs and
            // Profiles are not copied, so the copy starts with fresh defaults for them.
            foreach (var slave in MappedECAT)
            {
                copy.ECATConfigs[slave.id] = slave.Copy();
            }
            return copy;
        }

        public void UpdateProfileList()
        {
            HashSet<SlaveProfile> profiles = [];
            foreach (var slave in MappedJALDANIX.Concat<XMLSlaveConfig>(MappedECAT))
            {
                // The alias is written back into the config, so "JALDANIX Default" is stored under the
                // name of the 3GOCTO profile from then on.
                if (ProfileAliases.TryGetValue(slave.Profile, out var alias))
                {
                    slave.Profile = alias;
                }
                if (!SlaveProfiles.TryGetValue(slave.Profile, out var profile))
                {
                    // Profiles may be null after deserialization, hence the null-conditional.
                    // Slaves whose profile is found neither in the built-in set nor in Profiles
                    // are left out of the list.
                    profile = Profiles?.FirstOrDefault(x => x.Name == slave.Profile);
                    if (profile == null)
                    {
                        continue;
                    }
                }
                profiles.Add(profile);
            }
            // Profiles is rebuilt from mapped JALDANIX and ECAT slaves only. Profiles used by no mapped
            // slave are dropped, but their ProfileConfigs entries remain.
            Profiles = [.. profiles];
            // This runs over all slots, mapped or not. Any profile name not in the rebuilt list is
            // reset to an empty string.
            foreach (var slave in JALDANIXExplicitConfigs.Concat<XMLSlaveConfig>(ECATConfigs))
            {
                if (!Profiles.Any(x => x.Name == slave.Profile))
                {
                    slave.Profile = "";
                }
            }

            foreach (var profile in Profiles)
            {
                if (!ProfileConfigs.TryGetValue(profile.Name, out var profileConfig))
                {
                    ProfileConfigs[profile.Name] = profileConfig = new() { Name = profile.Name };
                }
                foreach ((var location, var value) in profile.InitialDefaults)
                {
                    // Existing user defaults are kept; only missing locations are filled from the
                    // profile's initial defaults.
                    if (!profileConfig.DefaultValues.ContainsKey(location))
                    {
                        profileConfig.DefaultValues[location] = value;
                    }
                }
            }
        }

        public DownloadType DownloadType => DownloadType.SLV;

        public bool Compile(Project project, BinaryWriter writer)
        {
            // This is refreshed first so that Profiles holds exactly the profiles used by mapped
            // slaves. Slave configs compiled later look up their profile in this array.
            UpdateProfileList();

            writer.Write((uint)Profiles.Length);
            // The count written above is the real number of profiles, but the loop always emits
            // maxSlaveProfiles slots and pads unused ones with a default SlaveProfile. If Profiles
            // is longer than the limit, the extra profiles are counted but never written.
            for (int i = 0; i < project.PlatformConfig.ProtocolSpecs.maxSlaveProfiles; i++)
            {
                var profile = i < Profiles.Length ? Profiles[i] : new SlaveProfile();
                // On a miss profileConfig stays null, and it is passed to Compile as it is.
                ProfileConfigs.TryGetValue(profile.Name, out var profileConfig);
                profile.Compile(profileConfig, writer);
            }
            CompileConfigs(project, writer);
            // Compile writes, in order: the profile count, a fixed number of profile slots, 191
            // slave records, 40 zero bytes, then the ECAT profile slots if the platform supports
            // them. Changing this order or any size shifts every later offset in the block.
            writer.Write(new byte[40]);
            CompileProtocolProfiles(project, writer);
            return true;
        }

        private bool CompileConfigs(Project project, BinaryWriter writer)
        {
            // The slave table always has 191 records, whichever protocols are enabled. Slots left
            // untouched are written as SlaveConfig.Empty.
            var allSlaves = new SlaveConfig[191];
            for (var i = 0; i < allSlaves.Length; i++)
            {
                allSlaves[i] = SlaveConfig.Empty;
            }
            var slaveLists = new (SlaveProtocol protocol, XMLSlaveConfig[] configs)[]
            {
                (SlaveProtocol.JALDANIX, MappedJALDANIX),
                (SlaveProtocol.ASIStandard, MappedASI),
                (SlaveProtocol.ECAT, MappedECAT),
            };
            foreach (var list in slaveLists.Where(x => project.PlatformConfig.ProtocolSpecs.SlaveProtocols.Contains(x.protocol)))
            {
                if (project.PlatformConfig.SlaveProtocolSpecs.TryGetValue(list.protocol, out var slaveSpecs))
                {
                    for (int i = 0; i < list.configs.Length; i++)
                    {
                        var config = list.configs[i];
                        // Address 0 and addresses above the platform maximum are skipped, so they
                        // leave no record.
                        if (config.address == 0 || config.address > slaveSpecs.MaxAddress)
                        {
                            continue;
                        }
                        // ASIStandard matches neither case, so mapped ASI slaves never fill a slot
                        // here.
                        switch (list.protocol)
                        {
                            case SlaveProtocol.JALDANIX:
                                // A JALDANIX slot is chosen by position in the mapped list, not by
                                // address. With mapped slaves at ids 3 and 9, they fill
                                // SlaveIDStart + 0 and SlaveIDStart + 1.
                                allSlaves[slaveSpecs.SlaveIDStart + i] = config.Compile(Profiles);
                                continue;
                            case SlaveProtocol.ECAT:
                                // An ECAT slot is chosen by address, with address 1 going to
                                // SlaveIDStart + 0.
                                allSlaves[slaveSpecs.SlaveIDStart + config.address - 1] = config.Compile(Profiles);
                                continue;
                        }
                    }
                }
            }
            foreach (var slave in allSlaves)
            {
                slave.Compile(writer);
            }
            return true;
        }

        private bool CompileProtocolProfiles(Project project, BinaryWriter writer)
        {
            if (project.PlatformConfig.ProtocolSpecs.SupportsECATSlave)
            {
                var empty = ECATProfile.Empty;
                for (int i = 0; i < project.PlatformConfig.ProtocolSpecs.maxSlaveProfiles; i++)
                {
                    // A profile without an ECAT part still takes a slot, filled with
                    // ECATProfile.Empty, so slot i stays aligned with profile i above.
                    var profile = i < Profiles.Length ? (Profiles[i].ECATProfile ?? empty) : empty;
                    profile.Compile(writer);
                }
            }
            return true;
        }
    }
}
