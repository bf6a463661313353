/*
 * Models a ladder reset command that names one destination address. The Address setter trims,
 * uppercases and stores the address in contactData. That stored text also serves as the primary
 * address and is read again by drawing and search.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace MelsaVio.Ladder
{
    [TypeConverter(typeof(PropertySorter))]
    class ResetCmd : LadderCommand
    {
        //===========================================================
        // PROPERTIES
        //===========================================================

        public override string HeaderText1
        {
            // The header slot routes to Address, so header edits are normalized and reported the
            // same way.
            get { return Address; }
            set { Address = value; }
        }

        [Category("Command: Reset"), PropertyOrder(0), Description("The timer/counter to reset")]
        public string Address
        {
            get { return contactData.RawDestination; }

            set
            {
                // The input is normalized before the compare, so a difference in case or
                // whitespace alone raises no change.
                value = value.Trim().ToUpper();

                if (contactData.RawDestination != value)
                {
                    contactData.RawDestination = value;
                    ValuesChanged(value != null ? true : false);
                }
            }
        }

        [Browsable(false)]
        public override bool Valid
        {
            // Needs a resolved destination whose OutputType is true.
            get { return (Dest != null) && (Dest.OutputType); }
        }

        [Browsable(false)]
        public override LogicalAddress PrimaryAddress
        {
            get { return Dest; }
        }

        [Browsable(false)]
        public override string PrimaryAddressString
        {
            get { return contactData.RawDestination; }
        }


        public override FunctionType Function
        {
            get { return (LadderCommand.FunctionType.OUTPUT); }
        }

        public override LadderControl Copy()
        {
            return new ResetCmd(this.Rung, contactData.Copy(), false);
        }

        //===========================================================


        public ResetCmd(LadderRung ladderRung, Contact contactFile, bool clearParameters)
            : base(ladderRung, contactFile, clearParameters)
        {
            Initialize();
        }


        protected override void Initialize()
        {
            contactData.ContactType = ContactType.Reset;
            height = Convert.ToInt32(ContactDesign.Vectors[0].Height);

            base.Initialize();
        }

        protected override void DrawDynamicText(Graphics graphics, Brush drawBrush)
        {
            // The text is drawn at a point rather than into a box, so the address is not clipped
            // to a width.
            graphics.DrawString(contactData.RawDestination, SystemFonts.DialogFont, drawBrush, LadderRung.LocXpos[contactData.Position - 1] + ContactDesign.DynamicTexts[0].Xpos, Bound.Y + ContactDesign.DynamicTexts[0].Ypos);
        }

        #region ILadderCommand Member

        public override bool Find(string searchString, int findOptions)
        {
            // Bit 1 of findOptions asks for a whole, case-insensitive match. Otherwise the escaped
            // text may appear anywhere in the address. The base search follows a miss.
            if ((findOptions & 1) != 0)
            {
                if (String.Compare(Address, searchString, true) == 0)
                {
                    return (true);
                }

            }

            else
            {
                if (Regex.IsMatch(Address, Regex.Escape(searchString), RegexOptions.IgnoreCase))
                {
                    return (true);
                }

            }

            return (base.Find(searchString, findOptions));
        }

        #endregion


        public override void UpdateContact()
        {
            // Activity mirrors incoming power only.
            Active = PowerIn;
        }
    }
}
