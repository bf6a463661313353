/*
 * Converts a SlaveLibrary to and from the XML layout of profiles, profile configs and the mapped
 * JALDANIX, ASI and ECAT slaves, each stored as a named array. ConvertToXML fills the arrays from
 * a library. ConvertFromXML builds a new library from the arrays, renames profile names found in
 * SlaveLibrary.ProfileAliases and leaves out entries whose own conversion fails. Equals compares
 * the arrays pair by pair, so two XML forms can be checked for differences.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace MelsaVio.Device
{

    public class XMLSlaveLibrary : IXMLFormat<SlaveLibrary>
    {
        [XmlArray("Profiles"), XmlArrayItem("PRF")]
        public XMLSlaveProfile[]? Profiles { get; set; }

        [XmlArray("ProfileConfigs"), XmlArrayItem("PRFCONF")]
        public XMLSlaveProfileConfig[]? ProfileConfigs { get; set; }

        [XmlArray("JALDANIXSlaves"), XmlArrayItem("SLV")]
        public XMLVSIConfig[]? MappedJALDANIX { get; set; }

        [XmlArray("ASISlaves"), XmlArrayItem("SLV")]
        public XMLASIConfig[]? MappedASI { get; set; }

        [XmlArray("ECATSlaves"), XmlArrayItem("SLV")]
        public XMLECATConfig[]? MappedECAT { get; set; }

        public XMLSlaveLibrary() { }
        public XMLSlaveLibrary(SlaveLibrary library)
        {
            ConvertToXML(library);
        }

        public bool ConvertToXML(SlaveLibrary obj)
        {
            Profiles = [.. obj.Profiles.Select(x => new XMLSlaveProfile(x))];

            // Only the dictionary values are saved; on load the keys are rebuilt from each
            // config's Name.
            ProfileConfigs = [.. obj.ProfileConfigs.Select(x => new XMLSlaveProfileConfig(x.Value))];

            // Only JALDANIX slots with a profile are saved. Unmapped slots stay default on load.
            MappedJALDANIX = [.. obj.JALDANIXExplicitConfigs.Where(x => x.Mapped)];

            // The library's ASI and ECAT arrays are stored by reference, not copied.
            MappedASI = obj.MappedASI!;

            MappedECAT = obj.MappedECAT!;

            return true;
        }

        public bool ConvertFromXML([NotNullWhen(true)] out SlaveLibrary? obj)
        {
            // ToArray gives the new library its own ASI and ECAT arrays; a null array stays null.
            obj = new()
            {
                MappedASI = this.MappedASI?.ToArray(),
                MappedECAT = this.MappedECAT?.ToArray()
            };

            // Each saved JALDANIX entry goes back to the slot given by its id. Ids beyond the array
            // length are dropped. A repeated id keeps the last entry.
            if (this.MappedJALDANIX is not null)
                foreach (var config in MappedJALDANIX)
                {
                    if (config.id < obj.JALDANIXExplicitConfigs.Length)
                    {
                        // Renames the profile on the saved config object itself, and that same
                        // object becomes the library's slot entry.
                        if (SlaveLibrary.ProfileAliases.TryGetValue(config.Profile, out var alias))
                            config.Profile = alias;
                        obj.JALDANIXExplicitConfigs[config.id] = config;
                    }
                }

            if (this.Profiles is not null)
            {
                var included = new List<SlaveProfile>();
                // Profiles whose conversion fails, such as one with no name, are left out instead
                // of failing the whole load.
                foreach (var profile in this.Profiles)
                {
                    if (profile.ConvertFromXML(out var val))
                    {
                        if (SlaveLibrary.ProfileAliases.TryGetValue(val.Name, out var alias))
                            val.Name = alias;
                        included.Add(val);
                    }
                }
                obj.Profiles = [.. included];
            }

            if (this.ProfileConfigs is not null)
            {
                var included = new Dictionary<string, SlaveProfileConfig>();
                foreach (var profileConfig in this.ProfileConfigs)
                {
                    if (profileConfig.ConvertFromXML(out var val))
                    {
                        if (SlaveLibrary.ProfileAliases.TryGetValue(val.Name, out var alias))
                            val.Name = alias;
                        // If two configs have the same name after aliasing, the last one is kept.
                        included[val.Name] = val;
                    }
                }
                obj.ProfileConfigs = included;
            }

            // Always reports success, because bad entries are dropped rather than rejected.
            return true;
        }

        /// <inheritdoc/>
        public override bool Equals(object? obj)
        {
            // Each array pair is equal when both are null, or when both hold equal items in the
            // same order; if one is null and the other is not, the libraries are unequal.
            if (obj is not XMLSlaveLibrary library)
                return false;

            if (this.Profiles is not null || library.Profiles is not null)
            {
                if (this.Profiles is null || library.Profiles is null)
                    return false;
                if (!this.Profiles.SequenceEqual(library.Profiles))
                    return false;
            }
            if (this.ProfileConfigs is not null || library.ProfileConfigs is not null)
            {
                if (this.ProfileConfigs is null || library.ProfileConfigs is null)
                    return false;
                if (!this.ProfileConfigs.SequenceEqual(library.ProfileConfigs))
                    return false;
            }
            if (this.MappedJALDANIX is not null || library.MappedJALDANIX is not null)
            {
                if (this.MappedJALDANIX is null || library.MappedJALDANIX is null)
                    return false;
                // Through IEquatable<XMLVSIConfig>, JALDANIX entries compare by address only,
                // while ASI and ECAT entries use the full Equals(object) check.
                if (!this.MappedJALDANIX.AsSpan().SequenceEqual(library.MappedJALDANIX.AsSpan()))
                    return false;
            }
            if (this.MappedASI is not null || library.MappedASI is not null)
            {
                if (this.MappedASI is null || library.MappedASI is null)
                    return false;
                if (!this.MappedASI.SequenceEqual(library.MappedASI))
                    return false;
            }
            if (this.MappedECAT is not null || library.MappedECAT is not null)
            {
                if (this.MappedECAT is null || library.MappedECAT is null)
                    return false;
                if (!this.MappedECAT.SequenceEqual(library.MappedECAT))
                    return false;
            }

            return true;
        }
    }
}
