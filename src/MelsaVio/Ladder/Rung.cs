/*
 * Models one ladder rung as a row of contacts, by default five short contacts followed by a short
 * output on level 1. Rungs can be deep-copied and are ordered only by rung number.
 */
using System;
using System.Linq;

namespace MelsaVio.Ladder
{
    public class Rung : IComparable<Rung>
    {
        public Contact[] Contacts { get; set; } = [];
        public string[] Text { get; set; } = [];

        public int ContactCount { get; set; } = 6;

        public int LevelCount { get; set; } = 1;

        public int RungNumber { get; set; } = 1;
        public string Comment { get; set; } = "";
        public bool Enabled { get; set; } = true;
        /// <summary>
        /// The property initializer always leaves Contacts empty here, so every new rung gets
        /// positions 1–5 as Short and position 6 as ShortOutput.
        /// </summary>
        public Rung()
        {
            if (Contacts.Length == 0)
            {
                Contacts = new Contact[6];
                for (int i = 0; i < 5; i++)
                {
                    Contacts[i] = new Contact { ContactType = ContactType.Short, Position = i+1, Level = 1,PointALevel=1,PointBLevel=1 };
                }
                Contacts[5] = new Contact { ContactType = ContactType.ShortOutput, Position =6, Level = 1, PointALevel = 1, PointBLevel = 1 };
            }
        }
        public bool OneShot { get; set; }
        /// <summary>
        /// The constructor's defaults are replaced by copies from Contact.Copy, while the Text
        /// array reference is shared with the original.
        /// </summary>
        public Rung Copy()
        {
            return new Rung
            {
                Comment = Comment,
                ContactCount = ContactCount,
                Contacts = Contacts.Select(x => x.Copy()).ToArray(),
                Enabled = Enabled,
                LevelCount = LevelCount,
                OneShot = OneShot,
                RungNumber = RungNumber,
                Text = Text
            };
        }
        public int CompareTo(Rung? other)
        {
                // With a null other, the int? boxes to null and int.CompareTo returns 1, so null
                // sorts first; rung 3 against rung 5 gives a negative result.
                return RungNumber.CompareTo(other?.RungNumber);
        }
    }

}
