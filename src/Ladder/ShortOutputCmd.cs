/*
 * A fixed placeholder output with a hard-coded contact type 5 and height 16. It is always valid
 * and always active, shows an empty comment, and Copy returns null, so copying code gets nothing
 * back for it.
 */
using Studio;
using System.ComponentModel;

namespace Ladder
{
    public class ShortOutputCmd : LadderCommand
    {
        [Browsable(false)]
        public override string Comment { get { return ""; } }

        public ShortOutputCmd(LadderRung ladderRung, Contact contactFile, bool clearParameters)
            : base(ladderRung, contactFile, clearParameters)
        {
            Initialize();
        }



        public override FunctionType Function
        {

            get { return LadderCommand.FunctionType.OUTPUT; }
        }

        protected override void Initialize()
        {
            contactData.ContactType = 5;

            height = 16;

            base.Initialize();

        }

        public override LadderControl Copy()
        {
            // Callers that copy elements get null back for this type.
            return null;

        }

        [Browsable(false)]
        public override bool Valid
        {
            get { return true; }
        }

        public override void UpdateContact()
        {
           // Ignores power in, so the element always draws as energised.
           Active = true;
        }
    }
}
