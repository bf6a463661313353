/*
 * Maps one rung to an XML element with count, number, comment and flag attributes, CTC child
 * elements for its contacts, and its text lines as element text. Conversion in each direction
 * copies the same eight fields and delegates each contact to XMLContact. Equality checks contacts
 * and text element by element before the scalar settings.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Serialization;

namespace MelsaVio.Ladder.XML
{

    [System.Serializable]
    public class XMLRung : IXMLFormat<Rung>
    {
        /// <summary>
        /// ContactCount 6, LevelCount 1 and RungNumber 1 are both initializers and defaults, so
        /// rungs with those values omit the attributes and read back unchanged.
        /// </summary>
        [XmlAttribute("Cnt")]
        [DefaultValue(6)]
        public int ContactCount { get; set; } = 6;
        [XmlAttribute("Lvl")]
        [DefaultValue(1)]
        public int LevelCount { get; set; } = 1;
        [XmlAttribute("Num")]
        [DefaultValue(1)]
        public int RungNumber { get; set; } = 1;
        [XmlAttribute("Cmt")]
        [DefaultValue("")]
        public string Comment { get; set; } = "";
        [XmlAttribute("EN")]
        [DefaultValue(true)]
        public bool Enabled { get; set; } = true;

        public XMLRung() { }
        public XMLRung(Rung rung)
        {
            ConvertToXML(rung);
        }

        [XmlElement("CTC")]
        public XMLContact[] Contacts { get; set; }
        [XmlText]
        public string[] Text { get; set; }

        [XmlAttribute("1SH")]
        [DefaultValue(false)]
        public bool OneShot { get; set; }

        public bool ConvertToXML(Rung obj) 
        {
            Comment = obj.Comment;
            ContactCount = obj.ContactCount;
            Contacts = obj.Contacts.Select(x => new XMLContact(x)).ToArray();
            Enabled = obj.Enabled;
            LevelCount = obj.LevelCount;
            OneShot = obj.OneShot;
            RungNumber = obj.RungNumber;
            // Empty text is stored as null, so no text node is written.
            Text = (obj.Text.Length > 0) ? obj.Text : null;
            return true;
        }
        public bool ConvertFromXML([NotNullWhen(true)] out Rung obj) 
        {
            obj = new Rung()
            {
                Comment = Comment, ContactCount = ContactCount, Contacts = Contacts?.Select(x => x.ConvertFromXML(out Contact o) ? o : new()).ToArray() ?? [], RungNumber = RungNumber, Text = Text ?? [], Enabled = Enabled,
                LevelCount =  LevelCount, OneShot = OneShot,
            };
            return true;
        }

        public override bool Equals(object obj)
        {
            if (obj is not XMLRung rung)
            {
                return false;
            }

            // Contacts and text are compared only if either side has them; null against an empty
            // array counts as a difference.
            if (Contacts != null || rung.Contacts != null)
            {
                if (Contacts == null || rung.Contacts == null)
                {
                    return false;
                }
                if (!Contacts.SequenceEqual(rung.Contacts))
                {
                    return false;
                }
            }
            if (Text != null || rung.Text != null)
            {
                if (Text == null || rung.Text == null)
                {
                    return false;
                }
                // Text lines are compared in order with ordinal string equality.
                if (!Text.AsSpan().SequenceEqual(rung.Text.AsSpan()))
                {
                    return false;
                }
            }




            if (ContactCount != rung.ContactCount)
            {
                return false;
            }

            if (LevelCount != rung.LevelCount)
            {
                return false;
            }
            
            if (RungNumber != rung.RungNumber)
            {
                return false;
            }
            if (OneShot != rung.OneShot)
            {
                return false;
            }
            if (Comment != rung.Comment)
            {
                return false;
            }
            if (Enabled != rung.Enabled)
            {
                return false;
            }
            return true;
        }
    }
}
