/*
 * Holds one address, value and comment as XML attributes for serialization.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Ladder.XML
{
    public class XMLLadderValue
    {
        [XmlAttribute("ADDR")]
        public string Address { get; set; } = "";
        [XmlAttribute("VAL"), DefaultValue(0)]
        public string Value { get; set; } = "";
        [XmlAttribute("CMNT")]
        public string Comment { get; set; } = "";

        public XMLLadderValue()
        {

        }

        public XMLLadderValue(string address, string value, string comment)
        {
            Address = address;
            Value = value;
            // A null comment is stored as an empty string, so CMNT is still written.
            Comment = comment ?? "";
        }
    }
}
