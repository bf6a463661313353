/*
 * Models a ladder output coil acting on one destination address. An op code picks the kind of
 * output, and a short marker for it is drawn inside the coil. Setting OutputType maps the chosen
 * display text back to an op code through OutputOperations.Operators and refreshes the marker, and
 * Initialize derives the same marker for loaded data. While monitoring, UpdateContact takes the
 * coil state from the monitored destination value rather than from rung power.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace MelsaVio.Ladder
{
    [TypeConverter(typeof(PropertySorter))]
    public class OutputCmd : LadderCommand
    {
        /// <summary>
        /// The marker is drawn centered on the coil. It stays empty until an op code with a marker
        /// is applied.
        /// </summary>
        string outputText = "";

        //===========================================================
        // PROPERTIES
        //===========================================================

        public override bool DisplayHeaderText
        {
            get { return true; }
        }

        public override string HeaderText1
        {
            get { return Address; }
            set { Address = value; }
        }

        [Category("Command: Output"), PropertyOrder(0), Description("Destination Address for the output value")]
        public string Address
        {
            get { return contactData.RawDestination; }

            set
            {
                // On an actual change the base header text is also updated before the change is
                // reported.
                value = value.Trim().ToUpper();

                if (contactData.RawDestination != value)
                {
                    contactData.RawDestination = value;
                    base.HeaderText1 = value;
                    ValuesChanged(value != null ? true : false);

                }
            }
        }

        [Category("Command: Output"), PropertyOrder(10), TypeConverter(typeof(OutputOperations)), Description("The type of output")]
        public string OutputType
        {
            get
            {
                string value;
                // Op codes missing from the operator table show as an empty string.
                if (!OutputOperations.Operators.TryGetValue((OpCode)contactData.OpCode, out value))
                    return "";
                return value;
            }

            set
            {
                if (value == null) return;

                value = value.Trim();

                // Reverse lookup by display text. With no match FirstOrDefault yields a default
                // pair whose Value is null, and the setter returns without changes.
                var kvp = OutputOperations.Operators.FirstOrDefault(x => x.Value == value);

                if (kvp.Value == null) return;

                if (contactData.OpCode != (int)kvp.Key)
                {
                    contactData.OpCode = (int)kvp.Key;
                    // Codes not listed here keep the previous marker.
                    switch ((OpCode)contactData.OpCode)
                    {
                        case OpCode.GENERIC_OUTPUT_OPCODE: outputText = ""; break;
                        case OpCode.LATCH_OPCODE: outputText = "L"; break;
                        case OpCode.UNLATCH_OPCODE: outputText = "U"; break;
                        case OpCode.PULSE_OPCODE: outputText = "P"; break;
                        case OpCode.LTT_OPCODE: outputText = "L^"; break;
                        case OpCode.LTF_OPCODE: outputText = "Lv"; break;
                        case OpCode.UTT_OPCODE: outputText = "U^"; break;
                        case OpCode.UTF_OPCODE: outputText = "Uv"; break;
                        case OpCode.TOGGLE_RISING_OPCODE: outputText = "T^"; break;
                        case OpCode.TOGGLE_FALLING_OPCODE: outputText = "Tv"; break;
                    }

                    ValuesChanged(true);
                }
            }
        }

        [Browsable(false)]
        public override bool Valid
        {
            get { return (Dest != null) && (Dest.OutputType); }
        }


        [Browsable(false)]
        public override LogicalAddress PrimaryAddress
        {
            // The destination serves as the command's primary address, both resolved and as raw
            // text.
            get { return Dest; }
        }

        [Browsable(false)]
        public override string PrimaryAddressString
        {
            get { return contactData.RawDestination; }
        }

        
        [Browsable(false)]
        public override bool DoCommentLookup
        {
            get { return true; }
        }


        public override FunctionType Function
        {
            get { return (LadderCommand.FunctionType.OUTPUT); }
        }

        public override LadderControl Copy()
        {
            return new OutputCmd(this.Rung, contactData.Copy(), false);
        }



//===========================================================


        public OutputCmd(LadderRung ladderRung, Contact contactFile, bool clearParameters)
            : base(ladderRung, contactFile, clearParameters)
        {
            Initialize();
        }

        protected override void Initialize()
        {
            contactData.ContactType = ContactType.Output;
            // The height comes from the design's second vector, unlike the other commands.
            height = Convert.ToInt32(ContactDesign.Vectors[1].Height);

            // A zero op code is replaced by 1, and the marker keeps its empty initial value. Any
            // other code selects its marker through the same mapping as the OutputType setter.
            if (contactData.OpCode == 0) contactData.OpCode = 1;
            
            else
            {
                switch ((OpCode)contactData.OpCode)
                {
                    case OpCode.GENERIC_OUTPUT_OPCODE: outputText = ""; break;
                    case OpCode.LATCH_OPCODE: outputText = "L"; break;
                    case OpCode.UNLATCH_OPCODE: outputText = "U"; break;
                    case OpCode.PULSE_OPCODE: outputText = "P"; break;
                    case OpCode.LTT_OPCODE: outputText = "L^"; break;
                    case OpCode.LTF_OPCODE: outputText = "Lv"; break;
                    case OpCode.UTT_OPCODE: outputText = "U^"; break;
                    case OpCode.UTF_OPCODE: outputText = "Uv"; break;
                    case OpCode.TOGGLE_RISING_OPCODE: outputText = "T^"; break;
                    case OpCode.TOGGLE_FALLING_OPCODE: outputText = "Tv"; break;
                }
            }
            base.Initialize();
        }

        protected override void DrawDynamicText(Graphics g, Brush drawBrush)
        {
            // Centers the marker horizontally on the first slot: a marker 12 pixels wide starts 6
            // pixels left of the slot's X offset within the column.
            SizeF size = g.MeasureString(outputText, SystemFonts.DialogFont);
            PointF pt = new PointF(LadderRung.LocXpos[contactData.Position - 1] + ContactDesign.DynamicTexts[0].Xpos - size.Width / 2, Bound.Y + ContactDesign.DynamicTexts[0].Ypos);
            g.DrawString(outputText, SystemFonts.DialogFont, drawBrush, new RectangleF(pt, size));
        }

        public override void UpdateContact()
        {
            // Starts from the current state. With no active project, no destination, or an address
            // that resolves to neither a BoolAddress nor a BitMaskAddress, the coil keeps its
            // previous Active value.
            bool active = Active;
            if (FileManager.ActiveProject != null)
            {
                PhysicalAddress destAddress = Dest != null ? LadderProgram.Resolve(FileManager.ActiveProject, Dest, out _) : null;

                if (destAddress is BoolAddress boolAddress)
                {
                    active = MonitorData.Dest.GetActive(boolAddress);
                    // Op code 4 shows the inverse of the monitored value; the mask branch below
                    // does the same.
                    if (contactData.OpCode == 4)
                    {
                        active = !active;
                    }
                }
                else if (destAddress is BitMaskAddress maskAddress)
                {
                    active = MonitorData.Dest.GetActive(maskAddress);
                    if (contactData.OpCode == 4)
                    {
                        active = !active;
                    }
                }
            }

            Active = active;
        }

        public override bool Find(string searchString, int findOptions)
        {
            // Only the address is searched. Matching is whole and case-insensitive when bit 1 of
            // findOptions is set, and an escaped substring otherwise; then the base search runs.
            if ((findOptions & 1) != 0)
            {
                if (string.Compare(Address, searchString, true) == 0)
                {
                    return true;
                }
            }
            else
            {
                if (Regex.IsMatch(Address, Regex.Escape(searchString), RegexOptions.IgnoreCase))
                {
                    return true;
                }
            }

            return base.Find(searchString, findOptions);
        }


    }
}
