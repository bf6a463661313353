/*
 * Models a ladder command that moves a block of Count consecutive addresses from a source start to
 * a destination start. The address setters trim, uppercase and store into contactData. Count is
 * clamped to at least 1 and stored as RangeSize, and every change goes through ValuesChanged. The
 * read-only SrcRange and DestRange derive each block's last address from its resolved start and
 * Count, and the grid re-reads them whenever Count changes.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text.RegularExpressions;


namespace MelsaVio.Ladder
{
    [TypeConverter(typeof(PropertySorter))]
    class MoveRangeCmd : LadderCommand
    {
//===========================================================
// PROPERTIES
//===========================================================

        public override string HeaderText1
        {
            // The three header slots carry the source start, the destination start and the count
            // as text.
            get { return SourceStart; }
            set { SourceStart = value; }
        }

        public override string HeaderText2
        {
            get { return DestinationStart; }
            set { DestinationStart = value; }
        }

        public override string HeaderText3
        {
            get { return CountString; }
            set { CountString = value; }
        }

        [Category("Command: MoveRange"), PropertyOrder(0), Description("Source Address")]
        public string SourceStart
        {
            get { return contactData.RawSource1; }

            set
            {
                // The input is normalized before the compare, so a difference in case or
                // whitespace alone raises no change.
                value = value.Trim().ToUpper();

                if (contactData.RawSource1 != value)
                {
                    contactData.RawSource1 = value;
                    ValuesChanged(value != null ? true : false);
                }
            }
        }


        [Category("Command: MoveRange"), PropertyOrder(10), Description("Destination Address")]
        public string DestinationStart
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

        [Browsable(false)]
        public string CountString 
        {
            get { return Count.ToString(); }
            // Text that is not an integer is ignored and the count is kept. Parsed values go
            // through Count and its clamp.
            set
            {
                int n;
                if (int.TryParse(value, out n))
                {
                    Count = n;
                }
            }
        }

        /// <summary>
        /// RefreshProperties.All makes the grid re-read every property after an edit, so SrcRange
        /// and DestRange follow the new count.
        /// </summary>
        [Category("Command: MoveRange"), PropertyOrder(30), Description("Count")]
        [RefreshProperties(RefreshProperties.All)]
        public int Count
        {
            get { return contactData.RangeSize; }

            set
            {
                // Values below 1 become 1, so 0 or -5 both store a size of 1. Only an actual
                // change raises ValuesChanged.
                value = Math.Max(1, value);

                if (contactData.RangeSize != value)
                {
                    contactData.RangeSize = value;
                    ValuesChanged(true);
                }
            }
        }

        [Category("Command: MoveRange"), PropertyOrder(40), Description("From")]
        public string SrcRange
        {
            get
            {
                // If the resolved source is not a LogicalAddress, the range shows "--".
                LogicalAddress srcAddress = contactData.Source1 as LogicalAddress;

                if (srcAddress == null) return "--";

                // The end index is Index + Count - 1, cut to a byte, with scope and type copied
                // from the start. Index 10 with count 4 ends at 13. Index 250 with count 10 gives
                // 259, which wraps to 3.
                LogicalAddress endAddr = new LogicalAddress(srcAddress.Scope, srcAddress.Type, (byte)(srcAddress.Index + Count - 1), (FileAttribute)32, 0u);
                // A stored size of 0 or less shows "--". Otherwise the start and end are joined by
                // "  -  ".
                return Count > 0 ? srcAddress + "  -  " + endAddr : "--";
            }
        }

        [Category("Command: MoveRange"), PropertyOrder(50), Description("To")]
        public string DestRange
        {
            get 
            {
                LogicalAddress destAddress = contactData.Dest;
                // Same derivation as SrcRange, but from the resolved destination start.
                if (destAddress == null) return "--"; 

                LogicalAddress endAddr = new LogicalAddress(destAddress.Scope, destAddress.Type, (byte)(destAddress.Index + Count - 1), (FileAttribute)32, 0u);
                return Count > 0 ? destAddress + "  -  " + endAddr : "--";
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
                // Null is ignored. Any other value is written to the last dynamic text slot and
                // forces a redraw, a save flag on the view, the end of quick editing and a full
                // rung update.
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
            // Needs a resolved source and destination, and the destination's OutputType must be
            // true. Count plays no part.
            get { return (Source1 != null) && (Dest != null) && (Dest.OutputType); }
        }

        public override LadderCommand.FunctionType Function
        {
            get { return (LadderCommand.FunctionType.OUTPUT); }
        }

        public override LadderControl Copy()
        {
            return new MoveRangeCmd(this.Rung, contactData.Copy(), false);
        }


//===========================================================


        public MoveRangeCmd(LadderRung ladderRung, Contact contactFile, bool clearParameters)
            : base(ladderRung, contactFile, clearParameters)
        {
            Initialize();
        }


        protected override void Initialize()
        {
            contactData.ContactType = ContactType.MoveRange;
            height = Convert.ToInt32(ContactDesign.Vectors[0].Height);
            base.Initialize();
        }

        protected override void DrawDynamicText(Graphics g, Brush drawBrush)
        {
            // Every slot uses a box 15 pixels high and 110 minus the first slot's X offset wide. X
            // comes from the 1-based column's LocXpos plus the slot offset. The source,
            // destination and count use slots 0, 1 and 2.
            Size size = new Size(110 - ContactDesign.DynamicTexts[0].Xpos, 15);
            Point pt = new Point(ContactDesign.DynamicTexts[0].Xpos + LadderRung.LocXpos[contactData.Position - 1], ContactDesign.DynamicTexts[0].Ypos + Bound.Y);
            g.DrawString(contactData.RawSource1, SystemFonts.DialogFont, drawBrush, new Rectangle(pt, size));

            pt = new Point(ContactDesign.DynamicTexts[1].Xpos + LadderRung.LocXpos[contactData.Position - 1], ContactDesign.DynamicTexts[1].Ypos + Bound.Y);
            g.DrawString(contactData.RawDestination, SystemFonts.DialogFont, drawBrush, new Rectangle(pt, size));

            pt = new Point(ContactDesign.DynamicTexts[2].Xpos + LadderRung.LocXpos[contactData.Position - 1], ContactDesign.DynamicTexts[2].Ypos + Bound.Y);
            // The count is drawn from the stored RangeSize.
            g.DrawString(contactData.RangeSize.ToString(), SystemFonts.DialogFont, drawBrush, new Rectangle(pt, size));
        }


        #region ILadderCommand Member

        public override bool Find(string searchString, int findOptions)
        {
            // Only the source start and destination start are searched, never the count. Matching
            // is whole and case-insensitive when bit 1 of findOptions is set, and an escaped
            // substring match otherwise; the base search follows.
            if ((findOptions & 1) != 0)
            {
                if (String.Compare(SourceStart, searchString, true) == 0)
                {
                    return (true);
                }
                if (String.Compare(DestinationStart, searchString, true) == 0)
                {
                    return (true);
                }

            }

            else
            {
                if (Regex.IsMatch(SourceStart, Regex.Escape(searchString), RegexOptions.IgnoreCase))
                {
                    return (true);
                }
                if (Regex.IsMatch(DestinationStart, Regex.Escape(searchString), RegexOptions.IgnoreCase))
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
