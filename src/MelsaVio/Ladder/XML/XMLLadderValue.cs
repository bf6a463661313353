/*
 * Carries one data-block value as ADDR, VAL and CMNT attributes, and compares entries by all three
 * strings.
 */
using System.Xml.Serialization;

namespace MelsaVio.Ladder.XML
{
    /// <summary>
    /// Data value entry for a datablock
    /// </summary>
    public class XMLLadderValue
    {
        [XmlAttribute("ADDR")]
        public string Address { get; set; } = "";
        [XmlAttribute("VAL")]
        [System.ComponentModel.DefaultValue(0)]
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
            // A null comment is stored as an empty string, so instances built here never hold a
            // null comment.
            Comment = comment ?? "";
        }

        public override bool Equals(object obj)
        {
            if (obj is not XMLLadderValue instance)
            {
                return false;
            }
            return Address == instance.Address && Value == instance.Value && Comment == instance.Comment;
        }
    }
}
