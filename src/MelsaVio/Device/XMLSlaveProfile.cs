/*
 * Holds the XML form of a slave profile: its name, display name, protocols value, address tags,
 * initial default values and one protocol profile entry per protocol. ConvertToXML copies a
 * SlaveProfile into these lists. ConvertFromXML rebuilds a SlaveProfile from them, applies the
 * alias table to the name and skips entries it cannot use. The nested types are the list items,
 * and each has its own Equals so whole profiles can be compared item by item.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using MelsaVio.Ladder;

namespace MelsaVio.Device
{
    public class XMLSlaveProfile : IXMLFormat<SlaveProfile>
    {
        public class XMLInitialDefaultValue
        {
            [XmlAttribute]
            public string? Key { get; set; }
            [XmlAttribute]
            public double Value { get; set; }

            /// <inheritdoc/>
            public override bool Equals(object? obj)
            {
                return obj is XMLInitialDefaultValue value &&
                       this.Key == value.Key &&
                       this.Value == value.Value;
            }
        }

        public class XMLProtocolEntry
        {
            [XmlAttribute("PROTO")]
            public SlaveProtocol Protocol;

            [XmlElement("Profile")]
            public ProtocolProfile Profile;

            private XMLProtocolEntry() {}

            public XMLProtocolEntry(SlaveProtocol protocol, ProtocolProfile profile)
            {
                this.Protocol = protocol;
                this.Profile = profile;
            }

            /// <inheritdoc/>
            public override bool Equals(object? obj)
            {
                // Only the protocol is compared, so two entries for the same protocol with
                // different profiles count as equal.
                return obj is XMLProtocolEntry entry &&
                       this.Protocol == entry.Protocol;
            }
        }

        [XmlElement("Tag")]
        public List<XMLAddressTag> AddressTags { get; set; } = [];

        [XmlElement("InitialDefault")]
        public List<XMLInitialDefaultValue> InitialDefaults { get; set; } = [];

        [XmlElement("Profile")]
        public List<XMLProtocolEntry> Profiles { get; set; } = [];

        public XMLSlaveProfile() {}

        public XMLSlaveProfile(SlaveProfile profile)
        {
            ConvertToXML(profile);
        }

        [XmlAttribute("Name")]
        public string? Name { get; set; }

        [XmlAttribute("DisplayName")]
        public string? DisplayName { get; set; }

        [XmlAttribute("Protocols")]
        public SlaveProtocol Protocols { get; set; }

        /// <summary>
        /// Appends to Profiles and InitialDefaults. Calling this on a non-empty instance duplicates
        /// entries. DisplayName is written with the name.
        /// </summary>
        public bool ConvertToXML(SlaveProfile obj)
        {
            this.Name = obj.Name;
            this.DisplayName = obj.DisplayName;
            // AddressTags is replaced with a new list, whereas Profiles and InitialDefaults are
            // added to.
            this.AddressTags = [.. obj.AddressTags.Select(x => new XMLAddressTag(x))];
            this.Protocols = obj.Protocols;
            foreach (var profile in obj.ProtocolProfiles)
            {
                this.Profiles.Add(new(profile.Key, profile.Value));
            }
            foreach (var (key, value) in obj.InitialDefaults)
            {
                this.InitialDefaults.Add(new XMLInitialDefaultValue
                {
                    Key = key,
                    Value = value
                });
            }
            return true;
        }

        public bool ConvertFromXML([NotNullWhen(true)] out SlaveProfile? obj)
        {
            // A null or empty name rejects the entry, and XMLSlaveLibrary then leaves that profile
            // out.
            if (string.IsNullOrEmpty(this.Name))
            {
                obj = null;
                return false;
            }

            // The alias is written back to this.Name, so the XML object itself is renamed as well.
            if (SlaveLibrary.ProfileAliases.TryGetValue(this.Name, out var alias))
                this.Name = alias;

            obj = new SlaveProfile
            {
                Name = this.Name,
                DisplayName = this.DisplayName,
                Protocols = this.Protocols
            };

            foreach (var tag in this.AddressTags)
            {

                // Tags that fail their own conversion are dropped without an error.
                if (tag.ConvertFromXML(out var addressTag))
                {
                    obj.AddressTags.Add(addressTag);
                }
            }

            foreach (var profile in this.Profiles)
            {
                if (profile.Profile is not null)
                {
                    // Entries without a profile are skipped; if a protocol is repeated, its last
                    // profile is kept.
                    obj.ProtocolProfiles[profile.Protocol] = profile.Profile;
                }
            }

            foreach (var initialDefault in this.InitialDefaults)
            {
                if (initialDefault.Key is not null)
                {
                    // Null keys are skipped; if a key is repeated, its last value is kept.
                    obj.InitialDefaults[initialDefault.Key] = initialDefault.Value;
                }
            }

            return true;
        }

        /// <inheritdoc/>
        public override bool Equals(object? obj)
        {
            // All three lists are compared in order, so the same items in a different order make
            // the profiles unequal.
            return obj is XMLSlaveProfile profile &&
                this.Name == profile.Name &&
                this.DisplayName == profile.DisplayName &&
                Enumerable.SequenceEqual(this.AddressTags, profile.AddressTags) &&
                Enumerable.SequenceEqual(this.InitialDefaults, profile.InitialDefaults) &&
                this.Protocols == profile.Protocols &&
                Enumerable.SequenceEqual(this.Profiles, profile.Profiles);
        }
    }
}
