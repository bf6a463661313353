/*
 * Mirrors a Contact as an XML element of short attributes, copying the same seventeen properties
 * in each direction. Each initializer equals its DefaultValue, so XmlSerializer can omit an
 * attribute holding the default and reading restores the same value. If the two ever differed, a
 * value equal to DefaultValue would be left out on write and come back as the initializer, e.g. a
 * DefaultValue of 1 with an initializer of 0 turns a saved 1 into 0.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Ladder.XML
{
    [Serializable]
    public class XMLContact : IXMLFormat<Contact>, IXMLObject
    {
        [XmlAttribute("LVL"), DefaultValue(1)]
        public int Level { get; set; } = 1;
        
        [XmlAttribute("TYP"), DefaultValue(4)]
        public int ContactType { get; set; } = 4;
        
        [XmlAttribute("POS"), DefaultValue(1)]
        public int Position { get; set; } = 1;

        [XmlAttribute("PA"), DefaultValue(1)]
        public int PointALevel { get; set; } = 1;
        
        [XmlAttribute("PB"), DefaultValue(1)]
        public int PointBLevel { get; set; } = 1;

        [XmlAttribute("TCI"), DefaultValue(0)]
        public int TCIndex { get; set; } = 0;

        [XmlAttribute("TCP"), DefaultValue(0)]
        public int TCPreset { get; set; } = 0;
        
        /// <summary>
        /// With -1 as the default, TCT is written only for contacts holding another TC type.
        /// </summary>
        [XmlAttribute("TCT"), DefaultValue(-1)]
        public int TCType { get; set; } = -1;

        [XmlAttribute("BOP"), DefaultValue(0)]
        public int MathBOP { get; set; } = 0;
        
        [XmlAttribute("UOP"), DefaultValue(0)]
        public int MathUOP { get; set; } = 0;
        
        [XmlAttribute("MSK"), DefaultValue(0)]
        public int MoveMask { get; set; } = 0;
        
        [XmlAttribute("OP"), DefaultValue(0)]
        public int OpCode { get; set; } = 0;

        [XmlAttribute("A1"), DefaultValue("")]
        public string Arg1 { get; set; } = "";
        
        [XmlAttribute("SRC1"), DefaultValue("")]
        public string Source1 { get; set; } = "";

        [XmlAttribute("SRC2"), DefaultValue("")]
        public string Source2 { get; set; } = "";

        [XmlAttribute("DST"), DefaultValue("")]
        public string Destination { get; set; } = "";

        [XmlAttribute("EN"), DefaultValue(true)]
        public bool Enabled { get; set; } = true;

        public XMLContact()
        {

        }

        /// <summary>
        /// Fills every attribute from the contact at construction, for use when writing.
        /// </summary>
        public XMLContact(Contact contact)
        {
            ConvertToXML(contact);
        }

        /// <summary>
        /// Destination, Source1 and Source2 hold Contact's RawDestination, RawSource1 and
        /// RawSource2.
        /// </summary>
        public bool ConvertToXML(Contact obj)
        {
            Arg1 = obj.Arg1;
            ContactType = obj.ContactType;
            Destination = obj.RawDestination;
            Enabled = obj.Enabled;
            Level = obj.Level;
            MathBOP = obj.MathBOP;
            MathUOP = obj.MathUOP;
            MoveMask = obj.MoveMask;
            OpCode = obj.OpCode;
            PointALevel = obj.PointALevel;
            PointBLevel = obj.PointBLevel;
            Position = obj.Position;
            Source1 = obj.RawSource1;
            Source2 = obj.RawSource2;
            TCIndex = obj.TCIndex;
            TCPreset = obj.TCPreset;
            TCType = obj.TCType;

            return true;
        }

        /// <summary>
        /// Always succeeds and never yields null; the mapping is the exact reverse of ConvertToXML.
        /// </summary>
        public bool ConvertFromXML([NotNullWhen(true)] out Contact? obj)
        {
            obj = new Contact()
            {
                Arg1 = Arg1,
                ContactType = ContactType,
                RawDestination = Destination,
                Enabled = Enabled,
                Level = Level,
                MathBOP = MathBOP,
                MathUOP = MathUOP,
                MoveMask = MoveMask,
                OpCode = OpCode,
                PointALevel = PointALevel,
                PointBLevel = PointBLevel,
                Position = Position,
                RawSource1 = Source1,
                RawSource2 = Source2,
                TCIndex = TCIndex,
                TCPreset = TCPreset,
                TCType = TCType
            };

            return true;
        }
    }
}
