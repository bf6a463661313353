/*
 * An output instruction that sends a message and keeps every setting in the shared Contact record:
 * the protocol name in Arg1, the channel as an XLK address in RawDestination, the source in
 * RawSource1 and the file count in RangeSize. Property setters write to that record and call
 * ValuesChanged. Initialize normalizes the record after construction, and drawing reads the values
 * back.
 */
using System.Drawing;
using System.ComponentModel;

namespace MelsaVio.Ladder
{
    [TypeConverter(typeof(PropertySorter))]
    class SendMessageCommand : LadderCommand
    {
        // NOTE: this is for parameter, not the header
        // Anyway, for the generic file type, this should be the tag name
        // kind of a pain, since it has to be updated whenever the main address field updates
        // but it is manageable
        public override string HeaderText1 { get => SourceAddress; set => SourceAddress = value; }

        /// <summary>
        /// Parsed copy of Arg1, loaded in Initialize and written back to Arg1 whenever Protocol
        /// changes.
        /// </summary>
        private MessageProtocol protocol;

        [Category("Command: Send Message")]
        [PropertyOrder(10)]
        [Description("The protocol used when sending the message. Ignored when a user-defined sending format is used.")]
        [System.ComponentModel.DefaultValue(MessageProtocol.Interlock)]
        public MessageProtocol Protocol
        {
            get => protocol;
            set
            {
                // Arg1 is rewritten and ValuesChanged is raised only when the value really
                // changes.
                if(protocol != value)
                {
                    contactData.Arg1 = value.ToString();
                    protocol = value;
                    ValuesChanged();
                }
            }           
        }

        [Category("Command: Send Message")]
        [PropertyOrder(20)]
        [Description("The Interlock Channel to send on.")]
        [System.ComponentModel.DefaultValue(InterlockChannel.DN)]
        public InterlockChannel Channel
        {
            get
            {
                // Reads the channel back from the stored XLK address; unparsable text yields UP,
                // otherwise the address index is cast to the channel.
                if (!LogicalAddress.TryParse(contactData.RawDestination, out var parsedAddress, out _))
                {
                    return InterlockChannel.UP;
                }
                return (InterlockChannel)parsedAddress.Index;
            }
            set
            {
                // Builds an implicit-scope XLK address whose index is the channel's numeric value.
                LogicalAddress channel = new(FileScope.Implicit, Ladder.FileType.XLK, (byte)value, FileAttribute.None, 0);
                contactData.RawDestination = channel.ToString();
                ValuesChanged();
            }
        }

        [Category("Command: Send Message")]
        [PropertyOrder(30)]
        [Description("The starting file to send from when using Interlock message type")]
        [System.ComponentModel.DefaultValue("")]
        public string SourceAddress
        {
            get => contactData.RawSource1;
            set
            {
                // Null becomes empty, and the input is trimmed and upper-cased, so " abc " is
                // stored as "ABC".
                value ??= "";
                contactData.RawSource1 = value.Trim().ToUpper();
                ValuesChanged();
            }
        }

        [Category("Command: Send Message")]
        [PropertyOrder(40)]
        [Description("The number of files to send with this message. The current max is 2.")]
        [System.ComponentModel.DefaultValue(1)]
        public int Count
        {
            get => contactData.RangeSize;
            set
            {
                // Clamped to the range 1 to 2: a value of 0 stores 1, and 5 stores 2.
                contactData.RangeSize = Math.Clamp(value, 1, 2);
                ValuesChanged();
            }
        }

        [Browsable(false)]
        public override bool Valid { get => Source1 is not null; }
        public override FunctionType Function => FunctionType.OUTPUT;

        public override LadderControl Copy()
        {
            // Builds a new command on the same rung from a copy of the contact record.
            return new SendMessageCommand(Rung, contactData.Copy(), false);
        }

        public SendMessageCommand(LadderRung ladderRung, Contact contactFile, bool clearParameters) : base(ladderRung, contactFile, clearParameters)
        {
            Initialize();
        }

        protected override void Initialize()
        {

            contactData.ContactType = ContactType.SendMessage;
            height = Convert.ToInt32(ContactDesign.Vectors[0].Height);
            // If Arg1 does not name a protocol, it is rewritten to the Smart3G name before the
            // base setup runs.
            if(!Enum.TryParse(contactData.Arg1, out protocol))
            {
                contactData.Arg1 = MessageProtocol.Smart3G.ToString();
            }
            base.Initialize();
        }

        protected override void DrawDynamicText(Graphics g, Brush drawBrush)
        {
            // Every line uses this fixed width and a height of BaseHeight minus 26, shifted by the
            // X of its column (Position is 1-based).
            const int width = 105;
            g.DrawString("Type: " + contactData.Arg1, SystemFonts.DialogFont, drawBrush,
                new Rectangle(ContactDesign.DynamicTexts[1].Xpos + LadderRung.LocXpos[contactData.Position - 1],
                ContactDesign.DynamicTexts[1].Ypos + Bound.Y, width, ContactDesign.BaseHeight - 26),
                LadderView.leftAlignFormat);
            // The type line is always drawn; only the Interlock protocol adds the channel line and
            // the source/count line in text slots 2 and 3.
            switch (Protocol)
            {
                case MessageProtocol.Interlock:
                    g.DrawString("XLK: " + Channel.ToString(), SystemFonts.DialogFont, drawBrush,
                        new Rectangle(ContactDesign.DynamicTexts[2].Xpos + LadderRung.LocXpos[contactData.Position - 1],
                        ContactDesign.DynamicTexts[2].Ypos + Bound.Y, width, ContactDesign.BaseHeight - 26),
                        LadderView.leftAlignFormat);
                    g.DrawString($"Src: {contactData.RawSource1}, Cnt:{contactData.RangeSize}", SystemFonts.DialogFont, drawBrush,
                        new Rectangle(ContactDesign.DynamicTexts[3].Xpos + LadderRung.LocXpos[contactData.Position - 1],
                        ContactDesign.DynamicTexts[3].Ypos + Bound.Y, width, ContactDesign.BaseHeight - 26),
                        LadderView.leftAlignFormat);
                    break;
            }
        }

        public override bool Find(string searchString, int findOptions)
        {
            // Adds nothing beyond the base search.
            return base.Find(searchString, findOptions);
        }

        public override void UpdateContact()
        {
            // Active simply follows the incoming power.
            Active = PowerIn;
        }
    }
}
