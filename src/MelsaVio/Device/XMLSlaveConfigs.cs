/*
 * Keeps the saved configuration of each slave slot in XML form. The abstract base holds the slot
 * id, bus address, description and profile name, and the three subclasses fix the protocol and add
 * a Copy. A slot counts as mapped when it names a profile. Compile turns a slot into the binary
 * SlaveConfig by looking its profile name up in a profile list, and DisplayName builds the text
 * shown for a slot from the profile, address, description and mapped ladder sections.
 */
using System.ComponentModel;
using System.Text;
using System.Xml.Serialization;
using MelsaVio.Ladder;

namespace MelsaVio.Device
{
    public abstract class XMLSlaveConfig
    {
        [XmlAttribute, DefaultValue(0)]
        public byte id;

        [XmlIgnore]
        public abstract SlaveProtocol Protocol { get; }

        [XmlAttribute (AttributeName = "desc"), DefaultValue("")]
        public string Description
        {
            get => this.desc;
            // Null is stored as an empty string, so Description and Profile are never null and
            // Mapped depends only on whether the profile is empty.
            set => this.desc = value ?? "";
        }

        [XmlAttribute (AttributeName = "prof"), DefaultValue("")]
        public string Profile
        {
            get => this.profile;
            set => this.profile = value ?? "";
        }

        [XmlAttribute, DefaultValue(0)]
        public byte address;

        [XmlIgnore]
        public bool Mapped => !string.IsNullOrEmpty(this.Profile);

        private string desc = "";
        private string profile = "";
        
        [XmlIgnore]
        public List<LadderInstance> MappedSections { get; init; } = [];

        public XMLSlaveConfig() { }

        public XMLSlaveConfig(byte id, string description = "", string profile = "")
        {
            this.id = id;
            this.Description = description;
            this.Profile = profile;
        }

        public override string ToString() => this.Description ?? "";

        /// <summary>
        /// Returns a shallow copy of itself.
        /// </summary>
        [XmlIgnore]
        public XMLSlaveConfig Self => this;

        [XmlIgnore]
        public SlaveIndex SlaveIndex => new(id);

        [XmlIgnore]
        public string DisplayName
        {
            get
            {
                // For profile P, address 3 and description "pump" this gives "P-3: pump"; any
                // mapped sections follow after a run of spaces as "[ a, b ]", using each section's
                // ToString text.
                var builder = new StringBuilder();

                builder.Append($"{Profile}-{address}");

                if (!string.IsNullOrEmpty(Description))
                    builder.Append($": {Description}");

                if (this.MappedSections.Count > 0)
                {
                    builder.Append("               [ ");
                    builder.AppendJoin(", ", this.MappedSections);
                    builder.Append(" ]");
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Profile becomes the index of the first profile in profileList with the same name; when
        /// none matches, FindIndex returns -1 and, in an unchecked context, the cast yields 255,
        /// the same profile byte as SlaveConfig.Empty. The reserved bytes stay 0.
        /// </summary>
        public SlaveConfig Compile(SlaveProfile[] profileList)
            => new()
            {
                profile = (byte)Array.FindIndex(profileList, x => x.Name == Profile),
                address = this.address
            };

        /// <inheritdoc/>
        public override bool Equals(object? obj)
        {
            // Compares every field plus the derived values, and compares the mapped sections item
            // by item in order, so the two lists need not be the same instance.
            return obj is XMLSlaveConfig config &&
                   this.Mapped == config.Mapped &&
                   this.id == config.id &&
                   this.address == config.address &&
                   this.Protocol == config.Protocol &&
                   this.desc == config.desc &&
                   this.profile == config.profile &&
                   this.Description == config.Description &&
                   this.Profile == config.Profile &&
                   this.SlaveIndex.Equals(config.SlaveIndex) &&
                   Enumerable.SequenceEqual(this.MappedSections, config.MappedSections) &&
                   this.DisplayName == config.DisplayName;
        }

    }

    public class XMLVSIConfig : XMLSlaveConfig, IEquatable<XMLVSIConfig>, IComparable<XMLVSIConfig>
    {
        public XMLVSIConfig() { }

        public XMLVSIConfig(byte id, byte address, string description = "", string profile = "") : base(id, description, profile)
        {
            this.address = address;
        }

        public override SlaveProtocol Protocol => SlaveProtocol.JALDANIX;

        /// <summary>
        /// The copy gets its own MappedSections list, so adding or removing sections on one leaves
        /// the other unchanged, but the LadderInstance items themselves are shared.
        /// </summary>
        public XMLVSIConfig Copy()
        {
            return new XMLVSIConfig(id, address, Description, Profile)
            {
                MappedSections = new List<LadderInstance>(this.MappedSections)
            };
        }

        /// <summary>
        /// Typed equality looks only at the address, unlike Equals(object), so two slots at the
        /// same address with different profiles are equal here; a null other is never equal.
        /// </summary>
        public bool Equals(XMLVSIConfig? other)
        {
            return this.address == other?.address;
        }

        /// <summary>
        /// Orders by address; a null other sorts before any instance.
        /// </summary>
        public int CompareTo(XMLVSIConfig? other)
        {
            if (other is not null)
                return this.address.CompareTo(other.address);
            return 1;
        }
    }

    public class XMLASIConfig : XMLSlaveConfig
    {
        public XMLASIConfig() { }

        public XMLASIConfig(byte id, string description = "", string profile = "") : base(id, description, profile) { }

        public override SlaveProtocol Protocol => SlaveProtocol.ASIStandard;

        public XMLASIConfig Copy()
        {
            return new XMLASIConfig(id, Description, Profile)
            {
                MappedSections = new List<LadderInstance>(this.MappedSections)
            };
        }
    }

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
            // Copies id, address, description and profile, and gives the copy a new MappedSections
            // list holding the same items.
            return new XMLECATConfig(id, address, Description, Profile)
            {
                MappedSections = new List<LadderInstance>(this.MappedSections)
            };
        }
    }
}
