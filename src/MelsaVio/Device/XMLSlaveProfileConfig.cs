/*
 * Holds the XML form of a slave profile config: a name and a list of key and value defaults.
 * ConvertToXML appends the config's defaults to that list. ConvertFromXML rebuilds a
 * SlaveProfileConfig from the list and skips defaults that have no key.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
namespace MelsaVio.Device
{
    public class XMLSlaveProfileConfig : IXMLFormat<SlaveProfileConfig>
    {

        public class XMLDefaultValue
        {
            [XmlAttribute("KEY")]
            public string? address;
            [XmlAttribute("VAL")]
            public double value;
        }

        [XmlElement("Defaults")]
        public List<XMLDefaultValue> DefaultValues { get; set; } = [];

        public XMLSlaveProfileConfig() { }

        public XMLSlaveProfileConfig(SlaveProfileConfig profileConfig)
        {
            ConvertToXML(profileConfig);
        }

        [XmlAttribute]
        public string? Name { get; set; }

        /// <summary>
        /// Appends to DefaultValues, so calling this twice on one instance lists each default
        /// twice.
        /// </summary>
        public bool ConvertToXML(SlaveProfileConfig obj)
        {
            this.Name = obj.Name;
            foreach (var (name, def) in obj.DefaultValues)
            {
                this.DefaultValues.Add(new XMLDefaultValue
                {
                    address = name,
                    value = def
                });
            }
            return true;
        }

        public bool ConvertFromXML([NotNullWhen(true)] out SlaveProfileConfig? obj)
        {
            // Only a null name is rejected; an empty name still produces a config, whereas
            // XMLSlaveProfile also rejects an empty name.
            if (this.Name is null)
            {
                obj = null; return false;
            }

            obj = new SlaveProfileConfig
            {
                Name = this.Name
            };

            foreach (var defaultValue in DefaultValues)
            {
                if (defaultValue.address is not null)
                {
                    // Defaults are added in list order with Add rather than the indexer.
                    obj.DefaultValues.Add(defaultValue.address, defaultValue.value);
                }
            }

            return true;
        }

        /// <summary>
        /// Equal when the name and the default values, in order, are equal.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return obj is XMLSlaveProfileConfig config &&
                Name == config.Name &&
                DefaultValues.Select(x => (x.address, x.value)).SequenceEqual(config.DefaultValues.Select(x => (x.address, x.value)));
        }
    }
}
