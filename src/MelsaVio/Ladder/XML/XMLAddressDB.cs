/*
 * Holds an address comment table as a flat list of Entry elements for XML serialization, and
 * rebuilds an AddressDB from it. Reading parses each entry's address text and attaches the comment
 * only when parsing succeeds, so entries with unparsable addresses are dropped. Equality compares
 * the entry arrays element by element.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace MelsaVio.Ladder.XML;

public class XMLAddressDB : IXMLFormat<AddressDB>
{
    public XMLAddressDB() { }

    public XMLAddressDB(AddressDB addressDB)
    {
        ConvertToXML(addressDB);
    }

    [XmlElement("Entry")]
    public XMLEntry[] XMLEntries { get; set; }

    public bool ConvertToXML(AddressDB obj)
    {
        return true;
    }

    public bool ConvertFromXML([NotNullWhen(true)] out AddressDB obj)
    {
        obj = new AddressDB();
        // A missing entry list still yields an empty AddressDB and a true result.
        if (XMLEntries != null)
        {
            foreach (var ent in XMLEntries)
            {
                if (LogicalAddress.TryParse(ent.Address, out var addr, out var _))
                {
                    obj.SetComment(addr, ent.Comment);
                }

            }
        }
        return true;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(XMLEntries);
    }

    public override bool Equals(object obj)
    {
        if (obj is not XMLAddressDB instance)
        {
            return false;
        }

        // Two null lists are equal, but a null list and an empty array are not.
        if (XMLEntries == null && instance.XMLEntries == null)
        {
            return true;
        }

        if (XMLEntries == null || instance.XMLEntries == null)
        {
            return false;
        }

        return XMLEntries.SequenceEqual(instance.XMLEntries);
    }

    public class XMLEntry
    {
        [XmlAttribute("ADDR")]
        public string Address { get; set; } = "";

        [XmlAttribute("CMNT")]
        [DefaultValue("")]
        public string Comment { get; set; } = "";

        /// <summary>
        /// Entries compare by exact, case-sensitive text of both address and comment.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is not XMLEntry instance)
            {
                return false;
            }

            return Address == instance.Address && Comment == instance.Comment;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Address, Comment);
        }
    }
}
