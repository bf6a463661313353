/*
 * Keeps device slave profiles and one configuration object per bus slot, and turns them into
 * XML-ready objects and a fixed-layout binary block. SlaveProfile pairs a name with address tags
 * and per-protocol data, and XMLSlaveProfile converts it to and from XML. SlaveLibrary holds 64
 * JALDANIX, 64 ASI and 128 EtherCAT slot configs plus a static set of locked built-in profiles. A
 * slot counts as mapped when its Profile string names a profile. Compile first calls
 * UpdateProfileList so that Profiles holds the profiles the JALDANIX and EtherCAT slots use, then
 * writes each slot with its profile name turned into an index into that array.
 */
using MelsaVio.Ladder;
using System.Collections;
using System.Drawing.Design;
using System.Linq.Expressions;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Device
{
    #region Profiles

    //Primary Profile
    public class SlaveProfile : ICompilable
    {
        /// <summary>
        /// Lookup key: SlaveLibrary matches slot Profile strings against this with ordinal string
        /// equality, and XMLSlaveProfile refuses to load a profile whose Name is empty.
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>
        /// List of pre-defined address tags
        /// </summary>
        public List<AddressTag> AddressTags { get; } = new List<AddressTag>();

        /// <summary>
        /// Protocol-specific profile data
        /// </summary>
        public Dictionary<SlaveProtocol, ProtocolProfile> ProtocolProfiles { get; set; } = new Dictionary<SlaveProtocol, ProtocolProfile>();

        /// <summary>
        /// Leaves Locked false; SlaveLibrary.Compile builds these blank profiles to pad the profile
        /// section.
        /// </summary>
        public SlaveProfile()
        {

        }

        /// <summary>
        /// Locked has no setter, so this constructor is the only way to get a locked profile; the
        /// built-in profiles in SlaveLibrary pass true.
        /// </summary>
        public SlaveProfile(bool locked)
        {
            Locked = locked;
        }

        /// <summary>
        /// Flag set tested with bitwise AND in SlaveLibrary, so one profile can be listed under
        /// several protocols. It is stored apart from the keys of ProtocolProfiles.
        /// </summary>
        public SlaveProtocol Protocols { get; set; }

        public ECATProfile? ECATProfile
        {
            get
            {
                // Null both when there is no ECAT entry and when the entry under that key is some
                // other ProtocolProfile type; SlaveLibrary.Compile then writes a blank ECATProfile
                // in its place.
                if (ProtocolProfiles.TryGetValue(SlaveProtocol.ECAT, out var profile) && profile is ECATProfile eCAT)
                    return eCAT;
                return null;
            }
        }

        public JALDANIXProfile? JALDANIXProfile
        {
            get
            {
                // Same rule as ECATProfile: no JALDANIX entry, or an entry of another type, gives
                // null, which GetProfile(FileScope) passes on to its caller.
                if (ProtocolProfiles.TryGetValue(SlaveProtocol.JALDANIX, out var profile) && profile is JALDANIXProfile jaldaNix)
                    return jaldaNix;
                return null;
            }
        }

        public bool Locked { get; }

        /// <summary>
        /// Each profile record is four zero bytes whatever the profile holds, so the first profile
        /// section of SlaveLibrary.Compile is 4 × maxSlaveProfiles bytes, e.g. 32 bytes for a
        /// maximum of 8.
        /// </summary>
        public bool Compile(BinaryWriter writer)
        {
            //Name Offset
            writer.Write((byte)0); writer.Write((byte)0); writer.Write((byte)0); writer.Write((byte)0);
            return true;
        }

        public override string ToString()
        {
            return Name;
        }

    }

    //XML Serialization

    public class XMLSlaveProfile : IXMLFormat<SlaveProfile>
    {
        /// <summary>
        /// XmlElement on a list writes each tag as a repeated Tag element directly inside the
        /// profile, with no wrapping array element.
        /// </summary>
        [XmlElement("Tag")]
        public List<XMLAddressTag> AddressTags { get; set; } = new List<XMLAddressTag>();

        [XmlElement("Profile")]
        public List<XMLProtocolEntry> Profiles { get; set; } = new List<XMLProtocolEntry>();

        public XMLSlaveProfile() { }

        /// <summary>
        /// Fills the fields at once from a live profile; XMLSlaveLibrary and XMLSlaveProfileArray
        /// use this when saving.
        /// </summary>
        public XMLSlaveProfile(SlaveProfile profile)
        {
            ConvertToXML(profile);
        }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Protocols")]
        public SlaveProtocol Protocols { get; set; }

        /// <summary>
        /// Address tags are converted into a new list, while each protocol profile object is placed
        /// into its XMLProtocolEntry as the same object, not a copy.
        /// </summary>
        public bool ConvertToXML(SlaveProfile obj)
        {
            Name = obj.Name;
            AddressTags = obj.AddressTags.Select(x => new XMLAddressTag(x)).ToList();
            Protocols = obj.Protocols;
            foreach (var pair in obj.ProtocolProfiles)
            {
                Profiles.Add(new XMLProtocolEntry(pair.Key, pair.Value));
            }

            return true;
        }

        /// <summary>
        /// An empty Name rejects the whole profile. Otherwise tags that fail their own conversion
        /// are skipped, entries with a null Profile are dropped, and when two entries carry the
        /// same protocol the later replaces the earlier, since the dictionary indexer overwrites.
        /// </summary>
        public bool ConvertFromXML([NotNullWhen(true)] out SlaveProfile? obj)
        {
            if (string.IsNullOrEmpty(Name))
            {
                obj = null;
                return false;
            }

            // Built with the parameterless constructor, so a loaded profile is never Locked, even
            // one saved from a built-in.
            obj = new SlaveProfile()
            {
                Name = Name,
                Protocols = Protocols
            };

            foreach (var x in AddressTags)
            {
                if (x.ConvertFromXML(out var tag))
                    obj.AddressTags.Add(tag);
            }

            foreach (var x in Profiles)
            {
                if (x.Profile != null)
                    obj.ProtocolProfiles[x.Protocol] = x.Profile;
            }

            return true;
        }

        /// <summary>
        /// Stands for one dictionary pair, since XmlSerializer cannot write a Dictionary directly.
        /// </summary>
        public class XMLProtocolEntry
        {

            [XmlAttribute("PROTO")]
            public SlaveProtocol Protocol;

            [XmlElement("Profile")]
            public ProtocolProfile? Profile;

            private XMLProtocolEntry() { }

            public XMLProtocolEntry(SlaveProtocol protocol, ProtocolProfile? profile)
            {
                Protocol = protocol;
                Profile = profile;
            }
        }

    }

    #endregion

    #region Configs

    //ABSTRACTS

    //A single address and compatible protocol
    public struct XMLSlaveID
    {
        /// <summary>
        /// With DefaultValue, XmlSerializer leaves an attribute out when Protocol is Invalid or ID
        /// is 0, so empty IDs write little or nothing.
        /// </summary>
        [XmlAttribute("PROTO"), DefaultValue(SlaveProtocol.Invalid)]
        public SlaveProtocol Protocol;
        [XmlAttribute, DefaultValue(0)]
        public byte ID;

        /// <summary>
        /// Depends only on Protocol; an ID of 0 is an ordinary slot number.
        /// </summary>
        public bool Empty => Protocol == SlaveProtocol.Invalid;

        public FileScope Scope => new FileScope(Protocol, ID);
    }

    //A configuration for a single slave
    public abstract class XMLSlaveConfig
    {
        /// <summary>
        /// Slot index: SlaveLibrary keeps each config at position id of its protocol's array, and
        /// the Mapped setters and Copy place configs back by this value.
        /// </summary>
        [XmlAttribute, DefaultValue(0)]
        public byte id;

        [XmlIgnore]
        public abstract SlaveProtocol Protocol { get; }

        /// <summary>
        /// Every Mapped getter and setter in SlaveLibrary, and UpdateProfileList, decide mapped or
        /// unmapped by this test alone.
        /// </summary>
        [XmlIgnore]
        public bool Mapped => !string.IsNullOrEmpty(Profile);

        private string desc = "";
        /// <summary>
        /// The setters turn null into an empty string, so Mapped, DisplayName and the name
        /// comparisons in SlaveLibrary never see null.
        /// </summary>
        [XmlAttribute("desc"), DefaultValue("")]
        public string Description { get => desc; set => desc = value ?? ""; }    //Description


        private string profile = "";
        [XmlAttribute("prof"), DefaultValue("")]
        public string Profile { get => profile; set => profile = value ?? ""; }    //profile name

        /// <summary>
        /// Bus address written by Compile. JALDANIX and EtherCAT constructors set it; ASI configs
        /// leave it at 0.
        /// </summary>
        [XmlAttribute, DefaultValue(0)]
        public byte address;

        /// <summary>
        /// Needed by XmlSerializer, which creates configs before filling their fields; id and
        /// address start at 0.
        /// </summary>
        public XMLSlaveConfig() { }

        public XMLSlaveConfig(byte id, string description = "", string profile = "")
        {
            this.id = id;
            Description = description;
            Profile = profile;
        }

        public override string ToString()
        {
            return Description ?? "";
        }

        [XmlIgnore]
        public XMLSlaveConfig Self => this;

        /// <summary>
        /// Below 64 the slot id itself is the address, from 64 up the stored address field is used.
        /// E.g. an EtherCAT slot with id 5 and address 9 gives 5, one with id 70 and address 9
        /// gives 9. DisplayName and Compile read the address field directly, not this property.
        /// </summary>
        [XmlIgnore]
        public byte Address
        {
            get
            {
                if (id >= 64)
                    return address;

                else
                    return id;
            }
        }

        /// <summary>
        /// E.g. Profile "P", address 3 and no description give "P-3"; with Description "Left" it
        /// becomes "P-3: Left".
        /// </summary>
        [XmlIgnore]
        public string DisplayName => $"{Profile}-{address}{(!string.IsNullOrEmpty(Description) ? ": " + Description : "")}";

        /// <summary>
        /// The profile byte is the position of the name in profileList, which must be the same
        /// array written to the profile sections so the two line up. FindIndex gives -1 when
        /// nothing matches, as for an unmapped slot with an empty name, and an unchecked byte cast
        /// turns that into 255; an index above 255 wraps the same way.
        /// </summary>
        public SlaveConfig Compile(SlaveProfile[] profileList)
        {
            return new SlaveConfig()
            {
                profile = (byte)Array.FindIndex(profileList, x => x.Name == profile),
                address = address,
            };
        }
    }

    //JALDANIX
    public class XMLVSIConfig : XMLSlaveConfig
    {
        public XMLVSIConfig() { }

        public XMLVSIConfig(byte id, byte address, string description = "", string profile = "") : base(id, description, profile)
        {
            this.address = address;
        }

        public override SlaveProtocol Protocol => SlaveProtocol.JALDANIX;

        /// <summary>
        /// New object with the same id, address, description and profile name, so edits to the copy
        /// leave this slot alone.
        /// </summary>
        public XMLVSIConfig Copy()
        {
            return new XMLVSIConfig(id, address, Description, Profile);
        }
    }

    //ASI
    public class XMLASIConfig : XMLSlaveConfig
    {
        public XMLASIConfig() { }

        public XMLASIConfig(byte id, string description = "", string profile = "") : base(id, description, profile)
        {

        }

        public override SlaveProtocol Protocol => SlaveProtocol.ASIStandard;
        /// <summary>
        /// address is not passed on, so the copy's address field is 0 whatever this config held.
        /// </summary>
        public XMLASIConfig Copy()
        {
            return new XMLASIConfig(id, Description, Profile);
        }
    }

    //EtherCAT
    public class XMLECATConfig : XMLSlaveConfig
    {
        public XMLECATConfig() { }

        public XMLECATConfig(byte id, byte address, string description = "", string profile = "") : base(id, description, profile)
        {
            this.address = address;
        }

        public override SlaveProtocol Protocol => SlaveProtocol.ECAT;

        public XMLECATConfig Copy()
        {
            return new XMLECATConfig(id, address, Description, Profile);
        }
    }

    /// <summary>
    /// Owns one config object per slot for each protocol and the list of profiles those slots refer
    /// to, and compiles both into one binary block.
    /// </summary>
    public class SlaveLibrary : IDownloadable
    {
        const string DEFAULT_JALDANIX = "JALDANIX Default";

        /// <summary>
        /// Static, so shared by every SlaveLibrary; keyed by profile name, with each key equal to
        /// that profile's Name. Filled once by the static constructor.
        /// </summary>
        public static Dictionary<string, SlaveProfile> SlaveProfiles { get; }

        /// <summary>
        /// Matches a profile carrying either ASI flag; e.g. Protocols = ECAT | ASIStandard puts a
        /// profile in both this list and ECATProfiles.
        /// </summary>
        public static IEnumerable<SlaveProfile> ASIProfiles => SlaveProfiles.Values.Where(x => (x.Protocols & (SlaveProtocol.ASIStandard | SlaveProtocol.ASIExtended)) != 0);

        public static IEnumerable<SlaveProfile> ECATProfiles => SlaveProfiles.Values.Where(x => (x.Protocols & SlaveProtocol.ECAT) != 0);

        /// <summary>
        /// Both built-in profiles are created with Locked true, and each holds exactly one protocol
        /// entry.
        /// </summary>
        static SlaveLibrary()
        {

            SlaveProfiles = new()
            {
                {
                    DEFAULT_JALDANIX, new SlaveProfile(true) //Default Profile
                    {
                        Name = DEFAULT_JALDANIX,
                        Protocols = SlaveProtocol.JALDANIX,
                        ProtocolProfiles =
                        {
                            { SlaveProtocol.JALDANIX, new JALDANIXProfile() }
                        }
                    }
                },
                {
                    "GX20", new SlaveProfile(true)
                    {
                        Name = "GX20",
                        Protocols = SlaveProtocol.ECAT,
                        AddressTags =
                        {

                            new AddressTag() //MTR1 - Telemetry
                            {
                                // The tags in this profile use indexes 0 to 2 of the Telemetry
                                // type, 0 to 3 of the Current type and one Param16 entry; SPEED
                                // sets no Attribute and keeps the AddressTag default.
                                SearchText = "MTR1",
                                Type = FileType.Telemetry,
                                Index = 0,
                                Attribute = FileAttribute.None,
                            },
                            new AddressTag() //M1 - Command
                            {
                                SearchText = "M1",
                                Type = FileType.Telemetry,
                                Index = 0,
                                Attribute = FileAttribute.None,
                            },
                            new AddressTag() //MOT1 - Motion
                            {
                                SearchText = "MOT1",
                                Type = FileType.Telemetry,
                                Index = 0,
                                Attribute = FileAttribute.None,
                            },
                            new AddressTag() //MTR2 - Telemetry
                            {
                                SearchText = "MTR2",
                                Type = FileType.Telemetry,
                                Index = 1,
                                Attribute = FileAttribute.None,
                            },
                            new AddressTag() //M2 - Command
                            {
                                SearchText = "M2",
                                Type = FileType.Telemetry,
                                Index = 1,
                                Attribute = FileAttribute.None,
                            },
                            new AddressTag() //MOT2 - Motion
                            {
                                SearchText = "MOT2",
                                Type = FileType.Telemetry,
                                Index = 1,
                                Attribute = FileAttribute.None,
                            },
                            new AddressTag() //DIR - Direction
                            {
                                SearchText = "DIR",
                                Type = FileType.Telemetry,
                                Index = 2,
                                Attribute = FileAttribute.None,
                            },
                            new AddressTag() //S1 - Sensor format
                            {
                                SearchText = "S1",
                                Type = FileType.Current,
                                Index = 0,
                                Attribute = FileAttribute.None,
                            },
                            new AddressTag() //S2- Sensor format
                            {
                                SearchText = "S2",
                                Type = FileType.Current,
                                Index = 1,
                                Attribute = FileAttribute.None,
                            },
                            new AddressTag() //FAULT1 - Fault word
                            {
                                SearchText = "FAULT1",
                                Type = FileType.Current,
                                Index = 2,
                                Attribute = FileAttribute.None,
                            },
                                new AddressTag() //FAULT2 - Fault word
                            {
                                SearchText = "FAULT2",
                                Type = FileType.Current,
                                Index = 3,
                                Attribute = FileAttribute.None,
                            },
                            new AddressTag() //SPEED - Speed parameter
                            {
                                SearchText = "SPEED",
                                Type = FileType.Param16,
                                Index = 1,
                            },
                        },
                        ProtocolProfiles =
                        {
                            {
                                SlaveProtocol.ECAT, new ECATProfile() //ECAT PDO Mapping
                                {
                                    Eep_man = 0x0000058d,
                                    Eep_id = 0x0000ec20,
                                    Eep_rev = 0x00000002,
                                    Settings = 0,

                                    InputIndex = 0,
                                    InputCount = 4,
                                    OutputIndex = 0,
                                    OutputCount = 3,

                                    RxPDOMap = new ECxPDOMap()
                                    {
                                        IsFixed = true,
                                        IsMandatory = true,
                                        PdoObjectCount = 2,
                                        PdoID = 0x1600,
                                        PdoOBJ = new PdoObject[]
                                        {
                                            new PdoObject() //Enables, Direction
                                            {
                                                // The Rx objects sit back to back: each is 16 bits,
                                                // 2 bytes, so the second starts at offset 2 and the
                                                // map covers 4 bytes; PdoObjectCount is 2, the
                                                // number of PdoOBJ entries.
                                                Name = "Enables, Direction",
                                                Units = "",
                                                ObjectID = 0x7000,
                                                SubIndex = 1,
                                                LengthBits = 16,
                                                Offset = 0
                                            },
                                            new PdoObject() //Speed Command
                                            {
                                                Name = "Speed Command",
                                                Units = "mV",
                                                ObjectID = 0x7002,
                                                SubIndex = 1,
                                                LengthBits = 16,
                                                Offset = 2
                                            }
                                        }
                                    },
                                    TxPDOMap = new ECxPDOMap()
                                    {
                                        IsFixed = true,
                                        IsMandatory = true,
                                        PdoObjectCount = 6,
                                        PdoID = 0x1A00,
                                        PdoOBJ = new PdoObject[]
                                        {
                                            new PdoObject() //Overall Status
                                            {
                                                // The six Tx objects also step by 2 for each 16-bit
                                                // object, offsets 0 to 10, 12 bytes in all;
                                                // PdoObjectCount is 6 to match.
                                                Name = "PhotoEyes, Faults",
                                                Units = "",
                                                ObjectID = 0x6000,
                                                SubIndex = 1,
                                                LengthBits = 16,
                                                Offset = 0
                                            },
                                            new PdoObject() //Motor 1 Current
                                            {
                                                Name = "Motor 1 Current",
                                                Units = "mA",
                                                ObjectID = 0x6002,
                                                SubIndex = 1,
                                                LengthBits = 16,
                                                Offset = 2
                                            },
                                            new PdoObject() //Motor 2 Current
                                            {
                                                Name = "Motor 2 Current",
                                                Units = "mA",
                                                ObjectID = 0x6002,
                                                SubIndex = 2,
                                                LengthBits = 16,
                                                Offset = 4
                                            },
                                            new PdoObject() //Input Voltage
                                            {
                                                Name = "Input Voltage",
                                                Units = "mV",
                                                ObjectID = 0x6002,
                                                SubIndex = 3,
                                                LengthBits = 16,
                                                Offset = 6
                                            },
                                            new PdoObject() //Motor 1 Peak Current
                                            {
                                                Name = "Motor 1 Peak Current",
                                                Units = "mA",
                                                ObjectID = 0x6002,
                                                SubIndex = 4,
                                                LengthBits = 16,
                                                Offset = 8
                                            },
                                            new PdoObject() //Motor 2 Peak Current
                                            {
                                                Name = "Motor 2 Peak Current",
                                                Units = "mA",
                                                ObjectID = 0x6002,
                                                SubIndex = 5,
                                                LengthBits = 16,
                                                Offset = 10
                                            }
                                        }
                                    },
                                }
                            }
                        }
                    }
                },


            };

        }
        /// <summary>
        /// Profiles for this library's binary block; a profile's position here is the byte its
        /// slots compile to. Rebuilt by UpdateProfileList and replaced on XML load.
        /// </summary>
        public SlaveProfile[] Profiles { get; set; } = Array.Empty<SlaveProfile>();

        /// <summary>
        /// Fixed-size arrays indexed by slot id; the constructor fills every slot, and the Mapped
        /// setters replace elements but never resize.
        /// </summary>
        public XMLVSIConfig[] JALDANIXConfigs { get; } = new XMLVSIConfig[64];
        public XMLASIConfig[] ASIConfigs { get; } = new XMLASIConfig[64];
        public XMLECATConfig[] ECATConfigs { get; } = new XMLECATConfig[128];

        /// <summary>
        /// The order is JALDANIX, then ASI, then EtherCAT, 256 entries in all.
        /// </summary>
        public XMLSlaveConfig[] AllConfigs => JALDANIXConfigs.Concat<XMLSlaveConfig>(ASIConfigs).Concat(ECATConfigs).ToArray();

        /// <summary>
        /// The getter returns a new array of only the mapped slots, but the config objects are
        /// shared with the library. The setter writes each config into the slot its id names, drops
        /// ids past the array, lets a later config with a repeated id replace an earlier one, and
        /// leaves unmentioned slots and a null value unchanged.
        /// </summary>
        public XMLVSIConfig[] MappedJALDANIX
        {
            get =>  JALDANIXConfigs.Where(x => x.Mapped).ToArray();
            [param: AllowNull]
            set
            {
                if (value == null)
                    return;

                foreach (var v in value)
                {
                    if (v.id < JALDANIXConfigs.Length)
                        JALDANIXConfigs[v.id] = v;
                }
            }
        }

        /// <summary>
        /// Same rules as MappedJALDANIX, over the 64 ASI slots.
        /// </summary>
        public XMLASIConfig[] MappedASI
        {
            get => ASIConfigs.Where(x => x.Mapped).ToArray();
            [param: AllowNull]
            set
            {
                if (value == null)
                    return;

                foreach (var v in value)
                {
                    if (v.id < ASIConfigs.Length)
                        ASIConfigs[v.id] = v;
                }
            }
        }

        /// <summary>
        /// Same rules over the 128 EtherCAT slots; since id is a byte, only ids 128 to 255 are
        /// dropped.
        /// </summary>
        public XMLECATConfig[] MappedECAT
        {
            get => ECATConfigs.Where(x => x.Mapped).ToArray();
            [param: AllowNull]
            set
            {
                if (value == null)
                    return;

                foreach (var v in value)
                {
                    if (v.id < ECATConfigs.Length)
                        ECATConfigs[v.id] = v;
                }
            }
        }

        /// <summary>
        /// Every slot is filled, so the config arrays never hold null. JALDANIX addresses start at 0,
        /// EtherCAT addresses equal the slot id, and ASI addresses are left at 0, since Address
        /// returns the id below 64.
        /// </summary>
        public SlaveLibrary()
        {
            for (byte i = 0; i < JALDANIXConfigs.Length; i++)
                JALDANIXConfigs[i] = new XMLVSIConfig(i, 0);

            for (byte i = 0; i < ASIConfigs.Length; i++)
                ASIConfigs[i] = new XMLASIConfig(i);

            for (byte i = 0; i < ECATConfigs.Length; i++)
                ECATConfigs[i] = new XMLECATConfig(i, i);
        }

        /// <summary>
        /// Looks only in the static built-in set, by exact name, and returns the profile's first
        /// protocol entry, which for the built-ins is their only one. An unknown name gives null,
        /// and so does a profile with no entries, because FirstOrDefault on an empty dictionary
        /// yields a pair whose Value is null.
        /// </summary>
        public ProtocolProfile? GetProfile(string name)
        {
            SlaveProfiles.TryGetValue(name, out var profile);
            if (profile == null)
                return null;

            return profile.ProtocolProfiles.FirstOrDefault().Value;
        }

        /// <summary>
        /// Looks only in this library's Profiles, not the built-in set. scope.ID indexes the slot
        /// array unchecked, so it must be below 64 for JALDANIX and below 128 for EtherCAT. ASI and
        /// other scope types return null.
        /// </summary>
        public ProtocolProfile? GetProfile(FileScope scope)
        {
            switch (scope.Type)
            {
                case ScopeType.JALDANIX:
                    // An unmapped slot has an empty Profile, which matches only a profile whose
                    // Name is also empty.
                    var jaldanix = JALDANIXConfigs[scope.ID];
                    return Profiles.FirstOrDefault(x => x.Name == jaldanix.Profile)?.JALDANIXProfile;
                case ScopeType.ECAT:
                    var ecat = ECATConfigs[scope.ID];
                    return Profiles.FirstOrDefault(x => x.Name == ecat.Profile)?.ECATProfile;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only mapped JALDANIX and EtherCAT slots are carried over. Every other slot keeps the
        /// constructor defaults, and Profiles starts empty on the copy.
        /// </summary>
        public SlaveLibrary Copy()
        {
            var newLibrary = new SlaveLibrary();
            foreach (var v in MappedJALDANIX)
            {
                // v.Copy gives the new library its own config object, so later edits to one
                // library do not reach the other.
                newLibrary.JALDANIXConfigs[v.id] = v.Copy();
            }

            foreach (var a in MappedECAT)
            {
                newLibrary.ECATConfigs[a.id] = a.Copy();
            }

            return newLibrary;
        }

        /// <summary>
        /// Rebuilds Profiles from the profiles that mapped JALDANIX and EtherCAT slots actually use. A
        /// built-in profile wins over a user profile of the same name. Names found in neither place
        /// are skipped. The HashSet collapses slots that share one profile object into a single
        /// entry.
        /// </summary>
        public void UpdateProfileList()
        {
            // ASI slots are not included, so an ASI slot's profile reaches Profiles only when a
            // JALDANIX or EtherCAT slot uses the same one.
            HashSet<SlaveProfile> profileSet = new HashSet<SlaveProfile>();

            //Iterate over all ECAT and JALDANIX Configs
            foreach (var slave in MappedJALDANIX.Concat<XMLSlaveConfig>(MappedECAT))
            {
                if (!SlaveProfiles.TryGetValue(slave.Profile, out var prof))
                {
                    prof = Profiles?.FirstOrDefault(x => x.Name == slave.Profile);
                    if (prof == null)
                        continue;
                }

                profileSet.Add(prof); //Add profile to list
            }

            // Profiles is replaced before the check below, so that check sees only the profiles
            // now in use.
            Profiles = profileSet.ToArray();

            //Check for unknown profile references
            foreach (var slave in JALDANIXConfigs.Concat<XMLSlaveConfig>(ECATConfigs))
            {
                // A mapped JALDANIX or EtherCAT slot whose name was found nowhere is unmapped here
                // and compiles like an empty slot; ASI slots are left as they are.
                if (!Profiles.Any(x => x.Name == slave.Profile)) //Slave profile is missing
                    slave.Profile = "";
            }
        }

        #region IDownloadable
        public DownloadType DownloadType => DownloadType.SLV;
        #endregion

        #region ICompilable

        /// <summary>
        /// Builds the binary block for download in a fixed order: a UInt32 profile count,
        /// maxSlaveProfiles profile records, maxJALDANIXSlaves JALDANIX configs, maxASISlaves ASI configs,
        /// maxECATSlaves EtherCAT configs, 40 zero bytes, then maxSlaveProfiles EtherCAT profiles.
        /// Every section is padded to its platform maximum, so section offsets do not depend on how
        /// many slaves are mapped.
        /// </summary>
        public bool Compile(BinaryWriter writer)
        {
            //Update Current Profile List
            UpdateProfileList();

            var platform = Platform.Current;

            //First value is total profile count
            writer.Write((UInt32)Profiles.Length);

            //Write profiles
            for (int i = 0; i < platform.SyncedProperties.maxSlaveProfiles; i++)
            {
                SlaveProfile profile;
                // Slots past Profiles.Length get blank profiles: with 2 profiles and a maximum of
                // 8, six blank records follow. A profile's position here equals the index its
                // slots compile to.
                if (i < Profiles.Length)
                    profile = Profiles[i];

                else
                    profile = new SlaveProfile();

                profile.Compile(writer);
            }

            //Write JALDANIX Configs
            var jaldanix = JALDANIXConfigs;
            // maxJALDANIXSlaves must not exceed 64, the length of JALDANIXConfigs, or jaldanix[i] throws. The
            // same bound is 64 for ASI and 128 for EtherCAT.
            for (int i = 0; i < Platform.Current.SyncedProperties.maxJALDANIXSlaves; i++)
            {
                // Passing Profiles, the array just rebuilt, keeps each slot's profile byte in step
                // with the record order above.
                var config = jaldanix[i].Compile(Profiles);
                writer.Write(FileManager.StructToBytes(config));
            }

            //Write ASI Configs
            var asi = ASIConfigs;
            // Compile writes the address field, not Address, so ASI records carry address 0 unless
            // a config loaded from XML set another.
            for (int i = 0; i < Platform.Current.SyncedProperties.maxASISlaves; i++)
            {
                var config = asi[i].Compile(Profiles);
                writer.Write(FileManager.StructToBytes(config));
            }


            //Write ECAT Configs
            var ecat = ECATConfigs;
            // EtherCAT addresses equal their slot id unless changed, so by default slot i writes
            // address i.
            for (int i = 0; i < Platform.Current.SyncedProperties.maxECATSlaves; i++)
            {
                var config = ecat[i].Compile(Profiles);
                writer.Write(FileManager.StructToBytes(config));
            }

            //40 Bytes reserved
            writer.Write(new byte[40]);

            //Write ECAT Profiles
            for (int i = 0; i < platform.SyncedProperties.maxSlaveProfiles; i++)
            {
                ECATProfile profile;
                // Positions line up with the first profile section: position i belongs to
                // Profiles[i], and a profile without EtherCAT data, or a padding slot, gets a
                // blank ECATProfile so later positions do not shift.
                if (i < Profiles.Length && Profiles[i].ECATProfile is ECATProfile prof)
                    profile = prof;

                else
                    profile = new ECATProfile();

                profile.Compile(writer);
            }


            return true;
        }

        #endregion

    }

    #endregion

}
