/*
 * A compare contact for a ladder rung. It keeps two operand strings, a comparison opcode and an
 * ignore-case flag in the shared contactData record, draws them as three stacked text lines,
 * matches them in searches and sets Active from the monitored source values. Each setter writes
 * straight into contactData and calls ValuesChanged only when the stored value really changes. The
 * constructor replaces an unknown stored opcode with the equality opcode before Initialize sets
 * the contact type and height and runs the base initialization.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace Ladder
{
    [TypeConverter(typeof(PropertySorter))]
    public class CompareCmd : LadderCommand
    {
        /// <summary>
        /// The setter trims and upper-cases the value before comparing it, so " x1 " and "X1" count
        /// as the same value and do not raise a change.
        /// </summary>
        [Category("Command: Compare"), PropertyOrder(0), Description("First Argument")]
        public string Arg1 { get { return contactData.RawSource1; } set { if (contactData.RawSource1 == (value = value.Trim().ToUpper())) return; contactData.RawSource1 = value; ValuesChanged(value != null, true); } }

        [Category("Command: Compare"), PropertyOrder(10), Description("The operation to check between the two parameters"), TypeConverter(typeof(LogicalOperations))]
        public string Operation { get { return LogicalOperations.operations[(OpCode)contactData.OpCode]; } 
                                  // Finds the opcode by a linear scan of the display strings in
                                  // LogicalOperations. A string that is not in the table leaves
                                  // the opcode unchanged. The second ValuesChanged argument is
                                  // false here, while the argument setters pass true.
                                  set { foreach (KeyValuePair<OpCode, string> op in LogicalOperations.operations) if (op.Value == value) 
                                        { if(contactData.OpCode == (int)op.Key) return; 
                                          contactData.OpCode = (int)op.Key; 
                                          ValuesChanged(value != null, false); 
                                          return;
                                        } 
                                  } 
                                }

        /// <summary>
        /// Arg2 is only trimmed, not upper-cased, so unlike Arg1 it keeps the case it was typed in.
        /// </summary>
        [Category("Command: Compare"), PropertyOrder(20), Description("Second Argument")]
        public string Arg2 { get { return contactData.RawSource2; } set { if (contactData.RawSource2 == (value = value.Trim())) return; contactData.RawSource2 = value; ValuesChanged(value != null, true); } }

        /// <summary>
        /// The flag is stored in the MathUOP field as 1 or 0. The getter treats any nonzero value
        /// as true.
        /// </summary>
        [Category("Command: Compare"), PropertyOrder(30), Description("Second Argument")]
        public bool IgnoreCase { get { return contactData.MathUOP != 0; } set { int val = value ? 1 : 0; if(contactData.MathUOP == val) return; contactData.MathUOP = val; ValuesChanged(true, true); } }

        public override FunctionType Function
        {
            get { return FunctionType.INPUT; }
        }

        public override LadderControl Copy()
        {
            return new CompareCmd(rung, contactData.Copy(), false);
        }

        public CompareCmd(LadderRung ladderRung, Contact contactFile, bool clearParameters)
            : base(ladderRung, contactFile, clearParameters)
        {
            // Guards the Operation getter and the drawing code: both index the operations
            // dictionary by this opcode, and an unknown key would throw.
            if(!LogicalOperations.operations.ContainsKey((OpCode)contactData.OpCode))
                contactData.OpCode = (int)OpCode.CompareEqualOpCode;
            Initialize();
        }

        protected override void Initialize()
        {
            contactData.ContactType = (int)ContactType.Compare;
            // The height comes from the first vector of the contact design.
            height = Convert.ToInt32(ContactDesign.Vectors[0].Height);
            base.Initialize();
        }

        protected override void DrawDynamicText(Graphics g, Brush drawBrush)
        {
            // One rectangle is reused for all three lines and only its Y changes. X comes from the
            // command's slot column; LocXpos is indexed by Position - 1, so Position is 1-based.
            int textWidth = Bound.Width - ContactDesign.DynamicTexts[1].Xpos;
            Rectangle textPoint = new Rectangle(new Point(ContactDesign.DynamicTexts[0].Xpos + LadderRung.LocXpos[contactData.Position - 1],
                                                          ContactDesign.DynamicTexts[0].Ypos + Bound.Y), new Size(textWidth, 15));
            
            g.DrawString(Arg1, SystemFonts.DialogFont, drawBrush, textPoint);
            textPoint.Y = ContactDesign.DynamicTexts[1].Ypos + Bound.Y;
            g.DrawString(LogicalOperations.operations[(OpCode)contactData.OpCode], SystemFonts.DialogFont, drawBrush, textPoint);
            textPoint.Y = ContactDesign.DynamicTexts[2].Ypos + Bound.Y;
            g.DrawString(Arg2, SystemFonts.DialogFont, drawBrush, textPoint);
        }

        public override bool Find(string searchString, int findOptions)
        {
            // In whole-word mode the whole operand must equal the search text, ignoring case.
            // Otherwise any case-insensitive substring matches. For example, "X1" matches "x1" in
            // both modes, but it matches "X10" only in substring mode.
            if ((findOptions & LadderProgramFind.WholeWordOnly) != 0)
            {
                if (string.Compare(Arg1, searchString, true) == 0)
                    return true;

                if (string.Compare(Arg2, searchString, true) == 0)
                    return true;
            }
            else
            {
                // Regex.Escape makes characters such as '.' or '[' in the search text match
                // literally.
                if (Regex.IsMatch(Arg1, Regex.Escape(searchString), RegexOptions.IgnoreCase))
                    return true;

                if (Regex.IsMatch(Arg2, Regex.Escape(searchString), RegexOptions.IgnoreCase))
                    return true;
            }

            // When neither operand matches, the base class decides.
            return base.Find(searchString, findOptions);
        }

        /// <summary>
        /// The compare is valid only when both parsed sources are valid.
        /// </summary>
        [Browsable(false)]
        public override bool Valid { get { return Source1.Valid && Source2.Valid; } }
        /// <summary>
        /// Evaluates against the monitored values. All tests cast both sides to double.
        /// </summary>
        public override void UpdateContact()
        {
            bool state;
            // For example, with Src1 = 3 and Src2 = 5, the less opcode gives true and the
            // greater-or-equal opcode gives false.
            switch((OpCode)contactData.OpCode)
            {
                case OpCode.CompareEqualOpCode:
                    state = (double)MonitorData.Src1 == (double)MonitorData.Src2;                    
                    break;
                case OpCode.CompareGreaterOpCode:
                    state = (double)MonitorData.Src1 > (double)MonitorData.Src2;
                    break;
                case OpCode.CompareGreaterOrEqualOpCode:
                    state = (double)MonitorData.Src1 >= (double)MonitorData.Src2;
                    break;
                case OpCode.CompareLessOpCode:
                    state = (double)MonitorData.Src1 < (double)MonitorData.Src2;
                    break;
                case OpCode.CompareLessOrEqualOpCode:
                    state = (double)MonitorData.Src1 <= (double)MonitorData.Src2;
                    break;
                case OpCode.CompareNotEqualOpCode:
                    state = (double)MonitorData.Src1 != (double)MonitorData.Src2;
                    break;
                // Any opcode outside the six comparisons leaves the contact inactive.
                default:
                    state = false;
                    break;
            }
            // Active is assigned once, after the result is chosen.
            Active = state;
        }
    }
}
