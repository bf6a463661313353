/*
 * Models a ladder math command that writes Arg1 and Arg2 into a destination address. The two
 * arguments are joined by an optional binary operator, and the whole expression can be wrapped by
 * an optional unary operator. Each setter normalizes its input, stores it in the shared
 * contactData record, rebuilds the cached equation text and reports the change through
 * ValuesChanged. DrawDynamicText only paints that cached text, so Initialize and every operand or
 * operator setter must call UpdateEquation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text.RegularExpressions;


namespace MelsaVio.Ladder
{
    [TypeConverter(typeof(PropertySorter))]
    class MathCmd : LadderCommand
    {
        /// <summary>
        /// Cached display text built by UpdateEquation and painted by DrawDynamicText; it is not
        /// recomputed at draw time.
        /// </summary>
        string equation = string.Empty;


//===========================================================
// PROPERTIES
//===========================================================

        public override string HeaderText1
        {
            // The header slots map to the first argument, the second argument and the destination.
            // Header edits therefore get the same trimming, uppercasing and equation refresh as
            // the property grid.
            get { return Arg1; }
            set { Arg1 = value; }
        }

        public override string HeaderText2
        {
            get { return Arg2; }
            set { Arg2 = value; }
        }

        public override string HeaderText3
        {
            get { return Destination; }
            set { Destination = value; }
        }


        [Category("Command: Math"), PropertyOrder(0), TypeConverter(typeof(UnaryOperations)), Description("The operation on the result of the two parameters")]
        public string UnaryOp
        {
            get
            {
                // The stored byte is cast to the enum and shown as a key/value pair, whose
                // ToString form "[Key, Value]" is the text the setter parses back.
                MathUnOp index = (MathUnOp)contactData.MathUOP;
                return new KeyValuePair<MathUnOp,string>(index, UnaryOperations.operators[index]).ToString();
            }

            set
            {
                MathUnOp index;

                // Cuts the key out of "[Key, Value]": for "[ABC, xyz]", IndexOf(',') is 4, so
                // Substring(1, 3) yields "ABC". Text without a comma gives a negative length,
                // which Substring rejects with an exception.
                string str = value.Substring(1, value.IndexOf(',') -1);

                // An unparsable name, or the operator already stored, leaves everything untouched
                // and raises no change.
                if (Enum.TryParse(str, out index) && contactData.MathUOP != (byte)index)
                {
                    contactData.MathUOP = (byte)index;

                    UpdateEquation();
                    ValuesChanged(value != null ? true : false);
                }
            }
        }

        [Category("Command: Math"), PropertyOrder(10), Description("First Argument")]
        public string Arg1
        {
            get { return contactData.RawSource1; }

            set
            {
                // Operands are stored trimmed and uppercased, so assigning " d10 " after "D10"
                // changes nothing.
                value = value.Trim().ToUpper();

                if(contactData.RawSource1 != value)
                {
                    contactData.RawSource1 = value;

                    UpdateEquation();
                    ValuesChanged(value != null ? true : false);
                }
            }
        }


        [Category("Command: Math"), PropertyOrder(20), TypeConverter(typeof(BinaryOperations)), Description("The operation between the two parameters")]
        public string BinaryOp
        {
            get
            {
                MathBinOp index = (MathBinOp)contactData.MathBOP;
                return new KeyValuePair<MathBinOp, string>(index, BinaryOperations.operators[index]).ToString();
            }

            set
            {
                MathBinOp index;

                string str = value.Substring(1, value.IndexOf(',') - 1);

                if (Enum.TryParse(str, out index) && contactData.MathBOP != (byte)index)
                {
                    contactData.MathBOP = (byte)index;

                    UpdateEquation();
                    ValuesChanged(value != null ? true : false);
                }
            }
        }

        [Category("Command: Math"), PropertyOrder(30), Description("Second Argument")]
        public string Arg2
        {
            get { return contactData.RawSource2; }

            set
            {
                value = value.Trim().ToUpper();

                if(contactData.RawSource2 != value)
                {
                    contactData.RawSource2 = value;

                    UpdateEquation();
                    ValuesChanged(value != null ? true : false);
                }
            }
        }

        [Category("Command: Math"), PropertyOrder(40), Description("Destination Address")]
        public string Destination
        {
            // Unlike the argument getters, this getter also uppercases on read.
            get { return contactData.RawDestination.ToUpper(); }

            set 
            {
                value = value.Trim().ToUpper();

                if (contactData.RawDestination != value)
                {
                    contactData.RawDestination = value;

                    UpdateEquation();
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
                // Null is ignored. Any other value is applied even when unchanged, and it is
                // written into the last dynamic text slot of the design.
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

                    // Inside a shown rung, the view is flagged for saving, quick editing is ended
                    // and the view is repainted; the rung is then marked for a full update.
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
            // Needs both sources and the destination to be non-null, and the destination's
            // OutputType must be true. This holds even when the binary code is 0.
            get { return (Source1 != null) && (Source2 != null) && (Dest != null) && (Dest.OutputType); }
        }

        public override LadderCommand.FunctionType Function
        {
            get { return (LadderCommand.FunctionType.OUTPUT); }
        }


//===========================================================


        public MathCmd(LadderRung ladderRung, Contact contactFile, bool clearParameters)
            : base(ladderRung, contactFile, clearParameters)
        {
            Initialize();
        }


        protected override void Initialize()
        {
            // The cached equation is built before base.Initialize, so it already exists for the
            // first paint.
            contactData.ContactType = ContactType.Math;
            height = Convert.ToInt32(ContactDesign.Vectors[0].Height);
            UpdateEquation();
            base.Initialize();

        }

        protected override void DrawDynamicText(Graphics g, Brush drawBrush)
        {
            // The rectangle is static and shared by all instances, so it is moved to 16 pixels
            // below this block's corner on every call.
            dynamicTextRectangle.Location = Bound.Location + new Size(0, 16);
            g.DrawString(equation, SystemFonts.DialogFont, drawBrush, dynamicTextRectangle, LadderView.leftAlignFormat);
        }


        private void UpdateEquation()
        {
            equation = contactData.RawDestination + " = ";

            // Unary code 13 with no binary operator is written in function style. With destination
            // D, operator text f, Arg1 A and Arg2 B this gives "D = f(A, B)"; an empty Arg2 gives
            // "D = f(A)".
            if (contactData.MathUOP == 13 && contactData.MathBOP == 0)
            {
                equation += UnaryOperations.operators[(MathUnOp)contactData.MathUOP] + "(" + Arg1;

                if (!string.IsNullOrEmpty(Arg2))
                {
                    equation += ", " + Arg2;
                }
                equation += ")";
            }
            
            else 
            {
                // Otherwise a nonzero unary code wraps the expression and a zero binary code drops
                // Arg2. Unary text u and binary text b give "D = u(A b B)", while both codes 0
                // give "D = A".
                if (contactData.MathUOP != 0)
                {
                    equation += UnaryOperations.operators[(MathUnOp)contactData.MathUOP] + "(";
                }

                equation += Arg1;

                if (contactData.MathBOP != 0)
                {
                    equation += " " + BinaryOperations.operators[(MathBinOp)contactData.MathBOP] + " " + Arg2;
                }

                if (contactData.MathUOP != 0)
                {
                    equation += ")";
                }
            }
        }

        #region ILadderCommand Member

        public override bool Find(string searchString, int findOptions)
        {
            // Bit 1 of findOptions selects a whole-value, case-insensitive comparison. Otherwise
            // the escaped search text may appear anywhere, still ignoring case. Both operands and
            // the destination are tried before the base search.
            if ((findOptions & 1) != 0)
            {
                if (String.Compare(Arg1, searchString, true) == 0)
                {
                    return (true);
                }
                if (String.Compare(Arg2, searchString, true) == 0)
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
                if (Regex.IsMatch(Arg1, Regex.Escape(searchString), RegexOptions.IgnoreCase))
                {
                    return (true);
                }
                if (Regex.IsMatch(Arg2, Regex.Escape(searchString), RegexOptions.IgnoreCase))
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
            // Activity mirrors incoming power; no operand values are read here.
            Active = PowerIn;
        }

        /// <summary>
        /// Only its Location is changed, in DrawDynamicText; the 110 by 46 size stays fixed.
        /// </summary>
        static Rectangle dynamicTextRectangle = new Rectangle(Point.Empty, new Size(110, 46));


        #region ILadderCommand Member


        public override LadderControl Copy()
        {
            // The constructor re-runs Initialize, so the copy rebuilds its equation from the
            // copied contact data.
            return new MathCmd(this.Rung, contactData.Copy(), false);
        }

        #endregion

    }

}
