/*
 * Carries an AddressDB's comments as a flat list of Entry elements for XML serialization, one
 * address string and comment each, and rebuilds an AddressDB from such a list.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Ladder.XML
{
    public class XMLAddressDB : IXMLFormat<AddressDB>, IXMLObject
    {
        public XMLAddressDB()
        {
        }
        public XMLAddressDB(AddressDB addressDB)
        {
            ConvertToXML(addressDB);
        }

        [XmlElement("Entry")]
        public XMLEntry[]? XMLEntries { get; set; }
        
        public bool ConvertToXML(AddressDB obj)
        {
            List<XMLEntry> entries = new List<XMLEntry>();
            // IndexTracker holds per-file dictionaries; the two loops flatten every stored address
            // into one entry.
            foreach (var fileIndexDB in obj.IndexTracker.Values)
                foreach (var kvp in fileIndexDB)
                    entries.Add(new XMLEntry()
                    { Address = kvp.Key.ToString(), Comment = kvp.Value.Comment });

            XMLEntries = entries.ToArray();
            return true;
        }

        /// <summary>
        /// Always returns true with a new AddressDB; entries whose address FileAddress.TryParse
        /// rejects are skipped, and a missing list yields an empty database.
        /// </summary>
        public bool ConvertFromXML([NotNullWhen(true)] out AddressDB? obj)
        {
            obj = new AddressDB();

            if(XMLEntries != null)
            {
                foreach (var x in XMLEntries)
                {
                    if (FileAddress.TryParse(x.Address, out var address))
                        obj.SetComment(address, x.Comment);
                }
            }

            return true;
        }

        public class XMLEntry
        {
            [XmlAttribute("ADDR")]
            public string Address { get; set; } = "";
            /// <summary>
            /// With DefaultValue, XmlSerializer omits an empty comment, and reading then keeps the
            /// initializer's empty string.
            /// </summary>
            [XmlAttribute("CMNT"), DefaultValue("")]
            public string Comment { get; set; } = "";

            public XMLEntry() { }
        }
    }
}
