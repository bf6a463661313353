/*
 * A ladder move element holding a source and a destination address in the contact data. Both
 * setters trim and upper-case the text and notify the rung only on a real change. Drawing prints
 * both addresses in fixed-size boxes. Find matches either address before falling back to the base
 * search.
 */
using System;
using Studio;
using System.Drawing;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace Ladder
{
    [TypeConverter(typeof(PropertySorter))]
    class MoveCmd : LadderCommand
    {
        [Category("Command: Move")]
        [PropertyOrder(0)]
        [Description("Source Address")]
        public string Source
        {
            get
            {
                    return contactData.RawSource1;
               
            }
            set
            {
                // Normalising first means " n7:0 " and "N7:0" count as the same value, so
                // re-entering an address in different case does nothing.
                value = value.Trim().ToUpper();
                if (contactData.RawSource1 == value)
                    return;

                contactData.RawSource1 = value;
                // Runs only after the stored text has actually changed.
                ValuesChanged(value!=null, true);
            }
        }

        [Category("Command: Move")]
        [PropertyOrder(10)]
        [Description("Destination Address")]
         public string Destination
        {
            get
            {
                return contactData.RawDestination;

            }
            set
            {
                value = value.Trim().ToUpper();
                if (contactData.RawDestination == value)
                    return;

                contactData.RawDestination = value;
                ValuesChanged(value != null, true);
            }
        }

        [Browsable(false)]
        public override bool Valid
        {
            // Both operands must be valid for the move to be valid.
            get { return Source1.Valid && Dest.Valid; }
        }

        public override FunctionType Function
        {
            get { return LadderCommand.FunctionType.OUTPUT; }
        }

        public override LadderControl Copy()
        {
            // The contact data is copied and parameters are not cleared, so the new element keeps
            // both addresses.
            MoveCmd myNewCommand = new MoveCmd(this.rung, this.contactData.Copy(), false);
            return myNewCommand;
        }

        public MoveCmd(LadderRung ladderRung, Contact contactFile,bool clearParameters)
            : base(ladderRung,contactFile,clearParameters)
        {
            Initialize();
        }

        protected override void Initialize()
        {
            contactData.ContactType = (int)LadderElement.MOVE;

            // Height comes from the first vector of the contact design.
            height =Convert.ToInt32( ContactDesign.Vectors[0].Height);
            base.Initialize();
        }


        protected override void DrawDynamicText(Graphics g, Brush drawBrush)
        {
            // Box width is 110 minus the text's X offset, and height is 15. For example, an offset
            // of 10 gives a 100×15 box. Longer text is clipped.
            Size size = new Size((110 - ContactDesign.DynamicTexts[0].Xpos), 15);

            g.DrawString(contactData.RawSource1, SystemFonts.DialogFont, drawBrush, new Rectangle(
                new Point(ContactDesign.DynamicTexts[0].Xpos + LadderRung.LocXpos[contactData.Position - 1],
                ContactDesign.DynamicTexts[0].Ypos + Bound.Y), size));

            g.DrawString(contactData.RawDestination, SystemFonts.DialogFont, drawBrush, new Rectangle(
                new Point(ContactDesign.DynamicTexts[1].Xpos + LadderRung.LocXpos[contactData.Position - 1],
                ContactDesign.DynamicTexts[1].Ypos + Bound.Y), size));

        }


        public override bool Find(string searchString, int findOptions)
        {
            // In whole-match mode, each address must equal the search text, ignoring case. For
            // example, "n7:0" matches "N7:0" but not "N7:0.1".
            if ((findOptions & (int)FindOption.findentire) != 0) //match entire must be true for source/dest
            {
                if (string.Compare(Source, searchString, true) == 0)
                    return true;

                if (string.Compare(Destination, searchString, true) == 0)
                    return true;

            }
            else
            {
                // Otherwise this is a case-insensitive substring search. Escaping makes characters
                // such as '.' and ':' match literally, so "7:0" finds "N7:0".
                if (Regex.IsMatch(Source, Regex.Escape(searchString), RegexOptions.IgnoreCase))
                    return true;

                if (Regex.IsMatch(Destination, Regex.Escape(searchString), RegexOptions.IgnoreCase))
                    return true;
            }

            // Reached only when neither address matched.
            return base.Find(searchString, findOptions);
        }

        public override void UpdateContact()
        {
            // The element just mirrors the power reaching it.
            this.Active =PowerIn;
        }
    }
}
