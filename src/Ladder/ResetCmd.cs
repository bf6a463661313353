/*
 * A ladder reset element naming the timer or counter to reset, stored as the contact's destination
 * text. Setting the address normalises it, pulls in a comment from an element with the same
 * address, and notifies the rung. Drawing prints the address, and Find matches it before deferring
 * to the base search. While running it is active whenever power reaches it.
 */
using System;
using Studio;
using System.Drawing;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace Ladder
{
    [TypeConverter(typeof(PropertySorter))]
    class ResetCmd : LadderCommand
    {
        [Category("Command: Reset")]
        [PropertyOrder(0)]
        [Description("The timer/counter to reset")]
        public string Address
        {
            get
            {
                return contactData.RawDestination;
            }
            set
            {
                // Trimmed and upper-cased so that case-only edits are ignored.
                value = value.Trim().ToUpper();
                if (contactData.RawDestination == value)
                    return;
                
                contactData.RawDestination = value;
                // Comment lookup runs before listeners are notified of the change.
                LookupSameAddress();
                ValuesChanged(value!=null, true);
               
            }
        }

        [Browsable(false)]
        public override bool Valid
        {
            // Only the target operand is checked.
            get { return Dest.Valid; }
        }

        public override FunctionType Function
        {
            get { return LadderCommand.FunctionType.OUTPUT; }
        }

        public override LadderControl Copy()
        {
            // Parameters are not cleared, so the copy keeps its target address.
            ResetCmd myNewCommand = new ResetCmd(this.rung, this.contactData.Copy(),false);
            return myNewCommand;
        }

        public ResetCmd(LadderRung ladderRung, Contact contactFile,bool clearParameters)
            : base(ladderRung, contactFile, clearParameters)
        {
            Initialize();
        }

        protected override void Initialize()
        {
            contactData.ContactType = (int)LadderElement.RESET;

            // Height comes from the first design vector.
            height = Convert.ToInt32(ContactDesign.Vectors[0].Height);

            base.Initialize();
        }

        protected override void DrawDynamicText(Graphics graphics, Brush drawBrush)
        {
            // Drawn at a point with no bounding box, so long addresses are not clipped.
            graphics.DrawString(contactData.RawDestination, SystemFonts.DialogFont,
                drawBrush,
                LadderRung.LocXpos[contactData.Position - 1] + ContactDesign.DynamicTexts[0].Xpos,
                Bound.Y + ContactDesign.DynamicTexts[0].Ypos);

           

        }

        public override string[] GetContactParameters()
        {
            // Returns the single address so other elements can match comments against it.
            return new string[] { Address };
        }

        /// <summary>
        /// Runs only when this element has no comment of its own. It takes the comment from the
        /// first commented element, scanning every rung in order, that has a matching parameter.
        /// </summary>
        public override void LookupSameAddress()
        {
            //Determine if we need to lookup a comment
            if (!string.IsNullOrEmpty(Comment))
                return;

            //Loop through all rungs and find a comment on a NO/NC same address contact.
            foreach (LadderRung rungItem in rung.ladderProgramView.rungList)
            {
                foreach (LadderCommand item in rungItem.ladderCommandList)
                {
                    if (string.IsNullOrEmpty(item.Comment))
                        continue;

                    string[] parameters = item.GetContactParameters();
                    if (parameters == null) continue;
                    foreach (string parameter in parameters)
                    {
                        // The whole address is compared with the other element's text before the
                        // first '.'. "TC:3" matches a timer's "TC:3" or a "TC:3.AC", but an
                        // address of "TC:3.AC" here matches neither.
                        var str1 = Address;
                        var str2 = parameter.Split('.')[0];
                        if (string.Compare(str1, str2, true) == 0)
                        {
                            Comment = item.Comment;
                            return;
                        }
                    }
                }
            }

        }

        public override bool Find(string searchString, int findOptions)
        {
            // Whole-match mode compares the full address, ignoring case.
            if ((findOptions & (int)FindOption.findentire) != 0)
            {
                if (string.Compare(Address, searchString, true) == 0)
                    return true;
            }
            else
            {
                // Substring mode escapes the search text so '.' and ':' match literally.
                if (Regex.IsMatch(Address, Regex.Escape(searchString), RegexOptions.IgnoreCase))
                    return true;
            }

            // Reached only when the address did not match.
            return base.Find(searchString, findOptions);
        }

        public override void UpdateContact()
        {
            // The element just mirrors the power reaching it.
            this.Active = PowerIn;
        }
    }
}
