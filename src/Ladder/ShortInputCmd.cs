/*
 * A power-rail element that is always active and always valid, reports a null Comment and returns
 * null from Copy instead of a new instance.
 */
using System.ComponentModel;

namespace Ladder
{
    /// <summary>
    /// The default power rail
    /// </summary>
    public class ShortInputCmd : LadderCommand
    {
        [Browsable(false)] public override string Comment { get { return null; } }

        public ShortInputCmd(LadderRung ladderRung, Contact contactFile, bool clearParameters)
            : base(ladderRung, contactFile, clearParameters)
        {
            Initialize();
        }

        public override FunctionType Function
        {
            get { return FunctionType.INPUT; }
        }

        protected override void Initialize()
        {
            contactData.ContactType = (int)ContactType.PowerRail;

            // It uses a fixed height of 16 rather than a height taken from the contact design.
            height = 16;

            base.Initialize();
        }

        public override LadderControl Copy()
        {
            return null;
        }

        [Browsable(false)] public override bool Valid { get { return true; } }
       
        public override void UpdateContact()
        {
            // The rail is on every cycle, whatever its input.
            this.Active = true;
        }
    }
}
