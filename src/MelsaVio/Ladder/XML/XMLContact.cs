/*
 * Mirrors one ladder contact as a single XML element whose settings are short attributes,
 * converting to and from the Contact model field by field. XmlSerializer omits an attribute whose
 * value equals its DefaultValue. On reading, a missing attribute keeps the property initializer,
 * so each initializer must match its DefaultValue for a round trip to restore the same value.
 * Equality compares the serialized properties one by one.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace MelsaVio.Ladder.XML
{
    [System.Serializable]
    public class XMLContact : IXMLFormat<Contact>
    {
        /// <summary>
        /// Level 1 is both the initializer and the DefaultValue, so a first-level contact writes no
        /// LVL attribute and reads back as 1.
        /// </summary>
        [XmlAttribute("LVL")]
        [DefaultValue(1)]
        public int Level { get; set; } = 1;
        [XmlAttribute("TYP")]
        [DefaultValue(4)]
        public int ContactType { get; set; } = 4;
        [XmlAttribute("POS")]
        [DefaultValue(1)]
        public int Position { get; set; } = 1;
        [XmlAttribute("PA")]
        [DefaultValue(1)]
        public int PointALevel { get; set; } = 1;
        [XmlAttribute("PB")]
        [DefaultValue(1)]
        public int PointBLevel { get; set; } = 1;
        /// <summary>
        /// TCType is -1 in both the initializer and DefaultValue, so -1 is the value implied
        /// whenever TCT is absent.
        /// </summary>
        [XmlAttribute("TCT")]
        [DefaultValue(-1)]
        public int TCType { get; set; } = -1;
        [XmlAttribute("A1")]
        [DefaultValue("")]
        public string Arg1 { get; set; } = "";
        [XmlAttribute("SRC1")]
        [DefaultValue("")]
        public string Source1 { get; set; } = "";
        [XmlAttribute("SRC2")]
        [DefaultValue("")]
        public string Source2 { get; set; } = "";
        [XmlAttribute("DST")]
        [DefaultValue("")]
        public string Destination { get; set; } = "";
        [XmlAttribute("RNG")]
        [DefaultValue(1)]
        public int RangeSize { get; set; } = 1;
        [XmlAttribute("EN")]
        [DefaultValue(true)]
        public bool Enabled { get; set; } = true;
        [XmlAttribute("CMT")]
        [DefaultValue("")]
        public string Comment { get; set; } = "";

        public XMLContact() { }

        /// <summary>
        /// Fills every mapped property from the contact at once, so a contact list can be mapped
        /// with new XMLContact(x).
        /// </summary>
        public XMLContact(Contact contact)
        {
            ConvertToXML(contact);
        }

        /// <summary>
        /// These integer properties have no initializer. Their implicit zero matches
        /// DefaultValue(0), so absent attributes read back as 0.
        /// </summary>
        [XmlAttribute("TCI")]
        [DefaultValue(0)]
        public int TCIndex { get; set; }

        [XmlAttribute("TCP")]
        [DefaultValue(0)]
        public int TCPreset { get; set; }

        [XmlAttribute("BOP")]
        [DefaultValue(0)]
        public int MathBOP { get; set; }

        [XmlAttribute("UOP")]
        [DefaultValue(0)]
        public int MathUOP { get; set; }
        [XmlAttribute("MSK")]
        [DefaultValue(0)]
        public int MoveMask { get; set; }
        /// <summary>
        /// OpCode is kept as a plain integer and assigned to and from Contact.OpCode without a
        /// cast.
        /// </summary>
        [XmlAttribute("OP")]
        [DefaultValue(0)]
        public int OpCode { get; set; }

        public bool ConvertToXML(Contact obj)
        {
            Arg1 = obj.Arg1;
            ContactType = (int)obj.ContactType;
            // The Raw* properties are copied, so the file holds the unresolved address text, which
            // the reverse conversion writes back through the same Raw* setters.
            Destination = obj.RawDestination;
            Enabled = obj.Enabled;
            Level = obj.Level;
            MathBOP = obj.MathBOP;
            MathUOP = obj.MathUOP;
            OpCode = obj.OpCode;
            PointALevel = obj.PointALevel;
            PointBLevel = obj.PointBLevel;
            Position = obj.Position;
            Source1 = obj.RawSource1;
            Source2 = obj.RawSource2;
            RangeSize = obj.RangeSize;
            TCIndex = obj.TCIndex;
            TCPreset = obj.TCPreset;
            TCType = obj.TCType;
            Comment = obj.Comment;
            return true;

        }

        public bool ConvertFromXML([NotNullWhen(true)] out Contact obj)
        {
            // ContactType is stored as an int but cast through byte, so only its low eight bits
            // survive; for example, a stored 260 becomes 4.
            obj = new Contact()
            {
                Arg1 = Arg1,
                ContactType = (ContactType)(byte)ContactType,
                RawDestination = Destination,
                Enabled = Enabled,
                Level = Level,
                MathBOP = MathBOP,
                MathUOP = MathUOP,
                OpCode = OpCode,
                PointALevel = PointALevel,
                PointBLevel = PointBLevel,
                Position = Position,
                RawSource1 = Source1,
                RawSource2 = Source2,
                RangeSize = RangeSize,
                TCIndex = TCIndex,
                TCPreset = TCPreset,
                TCType = TCType,
                Comment = Comment
            };
            // Always reports success, and the out value is never null.
            return true;
        }

        /// <summary>
        /// Properties are compared with == in a fixed order, and the first difference returns
        /// false. String comparisons are ordinal and case-sensitive.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is not XMLContact contact)
            {
                return false;
            }
            if (Level != contact.Level)
            {
                return false;
            }
            if (ContactType != contact.ContactType)
            {
                return false;
            }
            if (Position != contact.Position)
            {
                return false;
            }
            if (PointALevel != contact.PointALevel)
            {
                return false;
            }
            if (PointBLevel != contact.PointBLevel)
            {
                return false;
            }
            if (TCType != contact.TCType)
            {
                return false;
            }
            if (TCIndex != contact.TCIndex)
            {
                return false;
            }
            if (TCPreset != contact.TCPreset)
            {
                return false;
            }
            if (MathBOP != contact.MathBOP)
            {
                return false;
            }
            if (MathUOP != contact.MathUOP)
            {
                return false;
            }
            if (Arg1 != contact.Arg1)
            {
                return false;
            }
            if (Source1 != contact.Source1)
            {
                return false;
            }
            if (Source2 != contact.Source2)
            {
                return false;
            }
            if (Destination != contact.Destination)
            {
                return false;
            }
            if (RangeSize != contact.RangeSize)
            {
                return false;
            }
            if (MoveMask != contact.MoveMask)
            {
                return false;
            }
            if (OpCode != contact.OpCode)
            {
                return false;
            }
            if (Enabled != contact.Enabled)
            {
                return false;
            }
            if (Comment != contact.Comment)
            {
                return false;
            }

            return true;
        }
    }
}
