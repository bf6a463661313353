/*
 * A ladder output element that sends a message. Its protocol lives in two places: the contact's
 * Arg1 text, which is what gets stored, and a typed field. Initialize parses Arg1 back into that
 * field. The setter writes both and then notifies the rung. When drawn, it shows the protocol name
 * and, for protocols other than Smart3G, the message source text. While running it is active
 * whenever power reaches it.
 */
using System;
using Studio;
using System.Drawing;
using System.ComponentModel;

namespace Ladder
{
    [TypeConverter(typeof(PropertySorter))]
    class MessageCommand : LadderCommand
    {
        /// <summary>
        /// Typed copy of contactData.Arg1; the Protocol setter keeps the two in step.
        /// </summary>
        private MessageProtocol protocol;

        [Category("Command: Send Message")]
        [PropertyOrder(20)]
        [Description("The protocol used when sending the message. Ignored when a user-defined sending format is used.")]
        [DefaultValue(MessageProtocol.SmartASI)]

        public MessageProtocol Protocol
        {
            get
            {
                return protocol;
            }
            set
            {
                // Arg1 is written before the field and before ValuesChanged. Any listener
                // therefore sees the new protocol name already stored.
                if (protocol != value)
                {
                    contactData.Arg1 = value.ToString();
                    protocol = value;
                    ValuesChanged(true);
                }
            }
        }

        [Browsable(false)]
        public override bool Valid
        {
            // Validity depends only on the message source operand; the protocol is not checked.
            get { return Source1.Valid; }
        }

        public override FunctionType Function
        {
            get { return LadderCommand.FunctionType.OUTPUT; }
        }

        public override LadderControl Copy()
        {
            // clearParameters is false, so the copied contact keeps its source and protocol text.
            MessageCommand myNewCommand = new MessageCommand(this.rung, this.contactData.Copy(), false);
            return myNewCommand;
        }

        public MessageCommand(LadderRung ladderRung, Contact contactFile, bool clearParameters)
            : base(ladderRung, contactFile, clearParameters)
        {
            Initialize();
        }

        protected override void Initialize()
        {
            contactData.ContactType = (int)LadderElement.MESSAGE;

            height = Convert.ToInt32(ContactDesign.Vectors[0].Height);

            // If Arg1 is empty or not an enum name, Arg1 is rewritten to the Smart3G name. Saved
            // data then always holds a readable protocol.
            if (!Enum.TryParse(contactData.Arg1, out protocol))
            {
                contactData.Arg1 = MessageProtocol.Smart3G.ToString();
            }

            base.Initialize();
        }

        protected override void DrawDynamicText(Graphics g, Brush drawBrush)
        {
            // Fixed text box width, used for both lines. Text beyond it is clipped by the
            // rectangle.
            int width = 105; // Size of box to draw contents 

            // The X position is the rung column offset plus the design's text offset. Position is
            // 1-based, so column 1 reads LocXpos[0].
            g.DrawString("Type: " + contactData.Arg1, SystemFonts.DialogFont, drawBrush, new Rectangle(
                ContactDesign.DynamicTexts[1].Xpos + LadderRung.LocXpos[contactData.Position - 1],
                ContactDesign.DynamicTexts[1].Ypos + Bound.Y, width, this.ContactDesign.BaseHeight - 26),
                LadderView.leftAlignFormat);

            //only show the message or variable name to send if we're not using the default protocol.
            //when using a default protocol that value is used, and this parameter's ignored.
            if (Protocol != MessageProtocol.Smart3G)
            {
                g.DrawString("Msg: " + contactData.RawSource1, SystemFonts.DialogFont, drawBrush, new Rectangle(
                    ContactDesign.DynamicTexts[2].Xpos + LadderRung.LocXpos[contactData.Position - 1],
                    ContactDesign.DynamicTexts[2].Ypos + Bound.Y, width, this.ContactDesign.BaseHeight - 26),
                    LadderView.leftAlignFormat);
            }

        }

        /// <summary>
        /// Only the base search runs, so the protocol and message text are not matched here.
        /// </summary>
        public override bool Find(string searchString, int findOptions)
        {
            return base.Find(searchString, findOptions);
        }

        public override void UpdateContact()
        {
            // The element just mirrors the power reaching it.
            this.Active = PowerIn;
        }
    }
}
