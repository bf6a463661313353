/*
 * A ladder output coil. It holds a destination address, an output opcode chosen by its display
 * name, and a one-character marker drawn on the coil. Setting the address pulls in a comment from
 * another commented element that shares the same base address. In monitoring, UpdateContact takes
 * the coil state from one bit of the monitored destination word and inverts it for the LTF opcode.
 */
using System;
using Studio;
using System.Drawing;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace Ladder
{
    [TypeConverter(typeof(PropertySorter))]
    public class OutputCmd : LadderCommand
    {
        /// <summary>
        /// Routes the generic address text through Address, so normalising and comment lookup also
        /// apply here.
        /// </summary>
        public override string AddressText
        {
            get { return Address; }
            set{Address = value;}
        }

       [Category("Command: Output")]
       [PropertyOrder(0)]
       [Description("Destination Address for the output value")]
        public string Address
        {
            get
            {
                return contactData.RawDestination;
            }
            set
            {
                // Trimmed and upper-cased before comparing, so a change only in case is ignored.
                value = value.Trim().ToUpper();
                if (contactData.RawDestination == value)
                    return;
                
                contactData.RawDestination = value;
                // Comment lookup runs before the base address text is updated and before listeners
                // are notified.
                LookupSameAddress();
                base.AddressText = value;
                ValuesChanged(value!=null, true);
                
            }
        }

        [Category("Command: Output")]
        [PropertyOrder(10)]
        [TypeConverter(typeof(OutputOperations))]
        [Description("The type of output")]
        public string OutputType
        {
            get
            {
                // Maps the stored numeric opcode to its display name.
                return OutputOperations.operators[(OpCode) this.contactData.OpCode];
            }
            set
            {
                value = value.Trim();
                // Looks for an exact, case-sensitive display name after trimming. Picking the
                // current opcode returns without notifying. An unknown name leaves the opcode
                // unchanged but still reaches ValuesChanged below.
                foreach (var item in OutputOperations.operators)
                {
                    if (item.Value == value)
                    {
                        if (contactData.OpCode == (int)item.Key)
                            return;

                        contactData.OpCode = (int)item.Key;

                        // Sets the marker drawn on the coil. FIRST_SCAN leaves the previous marker
                        // in place.
                        switch ((OpCode)contactData.OpCode)
                        {
                            case OpCode.FIRST_SCAN_OPCODE:
                                break;
                            case OpCode.GENERIC_OUTPUT_OPCODE:
                                outputText = "";
                                break;
                            case OpCode.LATCH_OPCODE:
                                outputText = "L";
                                break;
                            case OpCode.UNLATCH_OPCODE:
                                outputText = "U";
                                break;
                            case OpCode.PULSE_OPCODE:
                                outputText = "P";
                                break;
                            case OpCode.LTT_OPCODE:
                                outputText = "^";
                                break;
                            case OpCode.LTF_OPCODE:
                                outputText = "v";
                                break;
                        }
                        // Stops after the first matching name.
                        break;
                    }
                }

                // The second argument is false here, unlike the address setters, which pass true.
                ValuesChanged(value!=null, false);

            }
        }

        [Browsable(false)]
        public override bool Valid
        {
            // Only the destination operand is checked.
            get { return Dest.Valid; }
        }

        public override FunctionType Function
        {
            get { return LadderCommand.FunctionType.OUTPUT; }
        }

        public override LadderControl Copy()
        {
            OutputCmd myNewCommand = new OutputCmd(this.rung, this.contactData.Copy(),false);
            return myNewCommand;
        }

        /// <summary>
        /// Marker drawn on the coil; empty for a plain output.
        /// </summary>
        private String outputText = "";
        public OutputCmd(LadderRung ladderRung, Contact contactFile,bool clearParameters)
            : base(ladderRung, contactFile, clearParameters)
        {
            Initialize();
        }

        protected override void Initialize()
        {
            contactData.ContactType = (int)LadderElement.OUTPUT;
            
            // Uses the second design vector's height, while the other commands here use the first.
            height = Convert.ToInt32(ContactDesign.Vectors[1].Height);

            // An opcode of 0 means none was set, so the element becomes a plain output and the
            // marker stays empty.
            if (contactData.OpCode == 0)
            {
                contactData.OpCode = (int)OpCode.GENERIC_OUTPUT_OPCODE;
            }
            else
            {
                // Sets the same markers as the OutputType setter, so a loaded coil shows the right
                // letter.
                switch ((OpCode)contactData.OpCode)
                {
                    case OpCode.FIRST_SCAN_OPCODE:
                        break;
                    case OpCode.GENERIC_OUTPUT_OPCODE:
                        outputText = "";
                        break;
                    case OpCode.LATCH_OPCODE:
                        outputText = "L";
                        break;
                    case OpCode.UNLATCH_OPCODE:
                        outputText = "U";
                        break;
                    case OpCode.PULSE_OPCODE:
                        outputText = "P";
                        break;
                    case OpCode.LTT_OPCODE:
                        outputText = "^";
                        break;
                    case OpCode.LTF_OPCODE:
                        outputText = "v";
                        break;
                }
            }
           
            base.Initialize();
        }

        protected override void DrawDynamicText(Graphics g, Brush drawBrush)
        {
            // Drawn at a point rather than in a box, so the marker is not clipped.
            g.DrawString(outputText, SystemFonts.DialogFont,
                drawBrush,
                new PointF(LadderRung.LocXpos[contactData.Position - 1] + ContactDesign.DynamicTexts[0].Xpos,
                Bound.Y + ContactDesign.DynamicTexts[0].Ypos));

           

        }

        public override void UpdateContact()
        {
           bool state = Active;

            // Attribute picks a bit in the 32-bit monitored word. For example, Attribute 3 with a
            // word of 0b1010 tests mask 0b1000, which is set, so the coil is on.
            if (Dest.Attribute <= 31) //memory
            {
                UInt32 val;

                val = MonitorData.Dest;

                state = ((val & (1U << Dest.Attribute)) != 0) ? true : false;
            }
            else
            { //Special relay
                state = false;
            }
           
            //Invert if it's a complement
            if (contactData.OpCode == (int)OpCode.LTF_OPCODE)
                state = (state) ? false : true;


            Active = state;
        }

        public override string[] GetContactParameters()
        {
            // Exposes the full address; other elements compare only its part before the first '.'.
            return new string[] { Address };
        }

        /// <summary>
        /// Runs only when this coil has no comment. It scans every rung in order and copies the
        /// comment of the first commented element whose parameter has the same base. For example,
        /// "B3:1.2" and "B3:1.5" both reduce to "B3:1". The coil itself is skipped because its
        /// comment is empty.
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
                        var str1 = Address.Split('.')[0];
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
            // Same two modes as MoveCmd.Find, applied to the single address.
            if ((findOptions & (int)FindOption.findentire) != 0)
            {
                if (string.Compare(Address, searchString, true) == 0)
                    return true;
            }
            else
            {
                if (Regex.IsMatch(Address, Regex.Escape(searchString), RegexOptions.IgnoreCase))
                    return true;
            }

            // Reached only when the address did not match.
            return base.Find(searchString, findOptions);
        }
    }
}
