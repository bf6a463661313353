/*
 * Holds the XML form of a scaling descriptor: a name, a unit, a multiplier and offset, and a
 * default minimum and maximum, each stored as an attribute.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace MelsaVio.Device
{
    /// <summary>
    /// Decodes and encodes floating point values from a raw byte.
    /// </summary>
    public class XMLExtFormat
    {
        [XmlAttribute("MUL"), DefaultValue(1)]
        public float multiplier;

        [XmlAttribute("OFF"), DefaultValue(0)]
        public float offset;

        [XmlAttribute("DEFMIN"), DefaultValue(0)]
        public float defaultMin;

        [XmlAttribute("DEFMAX"), DefaultValue(0)]
        public float defaultMax;

        [XmlAttribute("NAME"), DefaultValue("")]
        public string name = "";

        [XmlAttribute("UNIT"), DefaultValue("")]
        public string units = "";

        public static XMLExtFormat Empty { get; } = new("", "", 0, 0, 0, 0);

        /// <summary>
        /// XmlSerializer uses this constructor, which starts multiplier at 1 to match its
        /// DefaultValue, so an omitted MUL attribute reads back as 1; Empty, by contrast, uses 0.
        /// </summary>
        public XMLExtFormat() : this("", "", 1, 0, 0, 0)
        {
        }

        public XMLExtFormat(string name, string units, float multiplier, float offset, float defaultMin, float defaultMax)
        {
            this.name = name;
            this.units = units;
            this.multiplier = multiplier;
            this.offset = offset;
            this.defaultMin = defaultMin;
            this.defaultMax = defaultMax;
        }
    }
}
