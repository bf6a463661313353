/*
 * Models a ladder move command that copies a source address into a destination address. The
 * setters trim and uppercase the text, store it in the shared contactData record and report
 * changes through ValuesChanged. Drawing reads those raw strings straight from contactData, so
 * there is no cached display text to refresh.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text.RegularExpressions;


namespace MelsaVio.Ladder
{
    [TypeConverter(typeof(PropertySorter))]
    class MoveCmd : LadderCommand
    {
//===========================================================
// PROPERTIES
//===========================================================

        public override string HeaderText1
        {
            // The header slots route to Source and Destination, so header edits get the same
            // normalization and change reporting.
            get { return Source; }
            set { Source = value; }
        }

        public override string HeaderText2
        {
            get { return Destination; }
            set { Destination = value; }
        }


        [Category("Command: Move"), PropertyOrder(0), Description("Source Address")]
        public string Source
        {
            get { return contactData.RawSource1; }

            set
            {
                // The input is normalized before the compare, so re-entering the same address with
                // other casing or surrounding spaces raises no change.
                value = value.Trim().ToUpper();

                if (contactData.RawSource1 != value)
                {
                    contactData.RawSource1 = value;
                    ValuesChanged(value != null ? true : false);
                }
            }
        }


        [Category("Command: Move"), PropertyOrder(10), Description("Destination Address")]
        public string Destination
        {
            get { return contactData.RawDestination; }

            set
            {
                value = value.Trim().ToUpper();

                if (contactData.RawDestination != value)
                {
                    contactData.RawDestination = value;
                    ValuesChanged(value != null ? true : false);
                }
            }
        }

        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public override string Comment
        {
            get
            {
                return (contactData.Comment);
            }
            set
            {
                // Null is ignored. Any other value, even an unchanged one, updates the last
                // dynamic text slot and requests a redraw. It also flags the view for saving, ends
                // quick editing and marks the rung for a full update.
                if (value != null)
                {
                    contactData.Comment = value;
                    if (ContactDesign != null)
                    {
                        if (ContactDesign.DynamicTexts != null)
                        {
                            ContactDesign.DynamicTexts[ContactDesign.DynamicTexts.Length - 1].Text = value;
                        }
                    }
                    Redraw = true;

                    if (Rung != null)
                    {
                        if (Rung.ladderProgramView != null)
                        {
                            Rung.ladderProgramView.SaveRequired = true;
                            Rung.ladderProgramView.QuickEditEnd(true, false);
                            Rung.ladderProgramView.Invalidate();
                        }
                        Rung.FullUpdate = true;
                    }
                }
            }
        }


        [Browsable(false)]
        public override bool Valid
        {
            // Needs a non-null source and destination, and the destination's OutputType must be
            // true.
            get { return (Source1 != null) && (Dest != null) && (Dest.OutputType); }
        }

        public override LadderCommand.FunctionType Function
        {
            get { return (LadderCommand.FunctionType.OUTPUT); }
        }

        public override LadderControl Copy()
        {
            // Builds a new command over copied contact data on the same rung; its constructor runs
            // Initialize again.
            return new MoveCmd(this.Rung, contactData.Copy(), false);
        }


//===========================================================


        public MoveCmd(LadderRung ladderRung, Contact contactFile, bool clearParameters)
            : base(ladderRung, contactFile, clearParameters)
        {
            Initialize();
        }


        protected override void Initialize()
        {
            // The height is taken from the design's first vector before the base initialization
            // runs.
            contactData.ContactType = ContactType.Move;
            height = Convert.ToInt32(ContactDesign.Vectors[0].Height);
            base.Initialize();

        }

        protected override void DrawDynamicText(Graphics g, Brush drawBrush)
        {
            // Both texts share a box 15 pixels high and 110 minus the first slot's X offset wide;
            // an offset of 20 gives 90 pixels, and longer text is clipped. Position is 1-based, so
            // LocXpos[Position - 1] is this column's X coordinate.
            Size size = new Size(110 - ContactDesign.DynamicTexts[0].Xpos, 15);
            Point pt = new Point(ContactDesign.DynamicTexts[0].Xpos + LadderRung.LocXpos[contactData.Position - 1], ContactDesign.DynamicTexts[0].Ypos + Bound.Y);
            g.DrawString(contactData.RawSource1, SystemFonts.DialogFont, drawBrush, new Rectangle(pt, size));

            // The destination goes to the second text slot but reuses the first slot's box size.
            pt = new Point(ContactDesign.DynamicTexts[1].Xpos + LadderRung.LocXpos[contactData.Position - 1], ContactDesign.DynamicTexts[1].Ypos + Bound.Y);
            g.DrawString(contactData.RawDestination, SystemFonts.DialogFont, drawBrush, new Rectangle(pt, size));
        }


        #region ILadderCommand Member

        public override bool Find(string searchString, int findOptions)
        {
            // Bit 1 of findOptions requests a whole, case-insensitive match against the source or
            // destination. Otherwise the escaped search text may appear anywhere in either. A miss
            // falls through to the base search.
            if ((findOptions & 1) != 0)
            {
                if (String.Compare(Source, searchString, true) == 0)
                {
                    return (true);
                }
                if (String.Compare(Destination, searchString, true) == 0)
                {
                    return (true);
                }

            }

            else
            {
                if (Regex.IsMatch(Source, Regex.Escape(searchString), RegexOptions.IgnoreCase))
                {
                    return (true);
                }
                if (Regex.IsMatch(Destination, Regex.Escape(searchString), RegexOptions.IgnoreCase))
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
