/*
 * A math output command. It stores a unary operator, a binary operator, two source operands and a
 * destination in the contact record, and draws a one-line equation built from them. Every setter
 * that changes a stored value rebuilds the equation before calling ValuesChanged, so the drawn
 * text follows each edit. When evaluated, it only copies its incoming power to Active.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

namespace Ladder
{
    [TypeConverter(typeof(PropertySorter))]
    class MathCmd : LadderCommand
    {
        /// <summary>
        /// The getter shows KeyValuePair.ToString, which has the form "[K, T]". The setter takes
        /// the text between the '[' and the first ',', so "[K, T]" yields "K", and parses it as an
        /// enum name or number. A failed parse leaves the operator unchanged.
        /// </summary>
        [Category("Command: Math"), PropertyOrder(0), Description("The operation on the result of the two parameters"), TypeConverter(typeof(UnaryOperations))]
        public string UnaryOp {
            get { return new KeyValuePair<MathUnOp, string>((MathUnOp)contactData.MathUOP, UnaryOperations.operators[(MathUnOp)contactData.MathUOP]).ToString(); }
            set { MathUnOp op; if (Enum.TryParse<MathUnOp>(value.Substring(1, value.IndexOf(',') - 1), out op))
                    if ((byte)contactData.MathUOP != (byte)op) { contactData.MathUOP = (byte)op; UpdateEquation(); ValuesChanged(value != null, false); } }
        }
        /// <summary>
        /// The value is trimmed and upper-cased before the change check.
        /// </summary>
        [Category("Command: Math"), PropertyOrder(10), Description("First Argument")]
        public string Arg1 { get { return contactData.RawSource1; } set { if (contactData.RawSource1 == (value = value.Trim().ToUpper())) return; contactData.RawSource1 = value; UpdateEquation(); ValuesChanged(value != null, true); } }
        /// <summary>
        /// This works the same way as UnaryOp, but for the binary operator table and the MathBOP
        /// field.
        /// </summary>
        [Category("Command: Math"), PropertyOrder(20), Description("The operation between the two parameters"), TypeConverter(typeof(BinaryOperations))]
        public string BinaryOp 
        { 
            get { return new KeyValuePair<MathBinOp, string>((MathBinOp)contactData.MathBOP, BinaryOperations.operators[(MathBinOp)contactData.MathBOP]).ToString(); }
            set { MathBinOp op; if (Enum.TryParse<MathBinOp>(value.Substring(1, value.IndexOf(',') - 1), out op))
                    if ((byte)contactData.MathBOP != (byte)op) {contactData.MathBOP = (byte)op; UpdateEquation(); ValuesChanged(value != null, false); } }
        }
        /// <summary>
        /// Arg2 is trimmed and upper-cased like Arg1.
        /// </summary>
        [Category("Command: Math"), PropertyOrder(30), Description("Second Argument")]
        public string Arg2 { get { return contactData.RawSource2; } set { if (contactData.RawSource2 == (value = value.Trim().ToUpper())) return; contactData.RawSource2 = value; UpdateEquation(); ValuesChanged(value != null, true); } }
        /// <summary>
        /// The getter also upper-cases on read, so the search and display text stay upper case
        /// whatever is stored.
        /// </summary>
        [Category("Command: Math"), PropertyOrder(40), Description("Destination Address")]
        public string Destination { get { return contactData.RawDestination.ToUpper(); } set { if (contactData.RawDestination == (value = value.Trim().ToUpper())) return; contactData.RawDestination = value; UpdateEquation(); ValuesChanged(value != null, true); } }

        /// <summary>
        /// The command is valid only when both sources and the destination are valid.
        /// </summary>
        [Browsable(false)] public override bool Valid { get { return Source1.Valid && Source2.Valid && Dest.Valid; } }
        public override FunctionType Function
        {
            get { return FunctionType.OUTPUT; }
        }
        public override LadderControl Copy()
        {
            return new MathCmd(rung, contactData.Copy(), false);
        }

        /// <summary>
        /// The equation text is cached here and rebuilt by UpdateEquation. The draw routine only
        /// reads it.
        /// </summary>
        private string equation = string.Empty;
        /// <summary>
        /// This rectangle is static, so every MathCmd shares it. Each draw moves it to its own
        /// bound first.
        /// </summary>
        private static Rectangle dynamicTextRectangle = new Rectangle(Point.Empty, new Size(110,46));

        public MathCmd(LadderRung ladderRung, Contact contactFile, bool clearParameters) : base(ladderRung, contactFile, clearParameters) { Initialize(); }

        protected override void Initialize()
        {
            contactData.ContactType = (int)ContactType.Math;
            height = Convert.ToInt32(ContactDesign.Vectors[0].Height);

            UpdateEquation();
            base.Initialize();
        }

        protected override void DrawDynamicText(Graphics g, Brush drawBrush)
        {
            // The text box sits 16 pixels below the top of the bound and is 110 by 46 pixels.
            dynamicTextRectangle.Location = Bound.Location + new Size(0, 16);
            g.DrawString(equation, SystemFonts.DialogFont, drawBrush, dynamicTextRectangle, Studio.LadderView.leftAlignFormat);
        }

        private void UpdateEquation()
        {
            // The raw destination is used here as stored, not through the upper-casing Destination
            // getter.
            equation = contactData.RawDestination + " = ";
            // When the unary code is 13 and there is no binary operator, the equation uses call
            // form: "D = U(A1, A2)", or "D = U(A1)" when Arg2 is empty.
            if(contactData.MathUOP == 13 && contactData.MathBOP == 0)
                equation += UnaryOperations.operators[(MathUnOp)contactData.MathUOP] + "(" + Arg1 + ((!string.IsNullOrEmpty(Arg2) == true) ? ", " + Arg2 : "" )+ ")";
            else
            {
                // Otherwise, a nonzero unary code wraps the expression. With unary text U and
                // binary text B, the result is "D = U(A1 B A2)". With both codes at zero, it is
                // just "D = A1".
                if(contactData.MathUOP != 0)  
                    equation += UnaryOperations.operators[(MathUnOp)contactData.MathUOP] + "(";
                equation += Arg1;
                if (contactData.MathBOP != 0)
                    equation += " " + BinaryOperations.operators[(MathBinOp)contactData.MathBOP] + " " + Arg2; 
                if (contactData.MathUOP != 0)  
                    equation += ")";
            }
        }

        public override bool Find(string searchString, int findOptions)
        {
            // Matching follows the same rules as the compare command, and covers both sources and
            // the destination.
            if ((findOptions & LadderProgramFind.WholeWordOnly) != 0)
            {
                if (string.Compare(Arg1, searchString, true) == 0)
                    return true;

                if (string.Compare(Arg2, searchString, true) == 0)
                    return true;
                    
                if (string.Compare(Destination, searchString, true) == 0)
                    return true;
            }
            else
            {
                if (Regex.IsMatch(Arg1, Regex.Escape(searchString), RegexOptions.IgnoreCase))
                    return true;

                if (Regex.IsMatch(Arg2, Regex.Escape(searchString), RegexOptions.IgnoreCase))
                    return true;

                if (Regex.IsMatch(Destination, Regex.Escape(searchString), RegexOptions.IgnoreCase))
                    return true;
            }

            return base.Find(searchString, findOptions);
        }

        public override void UpdateContact()
        {
            // The active state mirrors the incoming power. The math itself is not done here.
            Active = PowerIn;
        }
    }
}
