/*
 * A minimal output element, 16 px tall, that reports no comment, is always valid and is always
 * active.
 */
namespace MelsaVio.Ladder
{
    public class ShortOutputCmd : LadderCommand
    {
        [System.ComponentModel.Browsable(false)]
        public override string Comment { get => ""; }

        public ShortOutputCmd(LadderRung ladderRung, Contact contactFile, bool clearParameters)
            : base(ladderRung, contactFile, clearParameters)
        {
            Initialize();
        }
        public override FunctionType Function => FunctionType.OUTPUT;
        protected override void Initialize()
        {
            contactData.ContactType = ContactType.ShortOutput;
            // Fixed height, rather than one taken from the design vectors.
            height = 16;
            base.Initialize();
        }
        public override LadderControl Copy()
        {
            return null;
        }
        [System.ComponentModel.Browsable(false)]
        public override bool Valid { get => true; }
        public override void UpdateContact()
        {
            // Active is set regardless of incoming power, unlike outputs that mirror PowerIn.
            Active = true;
        }
    }
}
