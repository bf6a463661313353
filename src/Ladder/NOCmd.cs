/*
 * A normally open contact. It reads one source, a monitored address or a constant, and is active
 * when that source is on. Setting the address normalizes it, borrows a comment from another
 * commented command that uses the same base address, and then notifies the base class.
 * ClearParameters keeps the address across the base reset, and GetContactParameters offers it to
 * the comment lookup run by other contacts.
 */
using System;
using System.ComponentModel;

namespace Ladder
{
    public class NOCmd : LadderCommand
    {
        /// <summary>
        /// This routes through Address, so the text gets the same trimming and upper-casing.
        /// </summary>
        public override string AddressText
        {
            get { return Address; }
            set { Address = value.ToUpper(); }
        }

        [Category("Command: Normally Open"), Description("Source Address for the command")]
        public string Address
        {
            get { return contactData.RawSource1; }
            set
            {
                // Setting an equal address after normalization does nothing: no comment lookup and
                // no ValuesChanged.
                if (contactData.RawSource1 == (value = value.Trim().ToUpper()))
                    return;
                contactData.RawSource1 = value;
                
                // The comment is borrowed before notification, so listeners see it.
                LookupSameAddress();

                base.AddressText = value;
                ValuesChanged(value != null, true);
            }
        }

        [Browsable(false)] public override bool Valid { get { return Source1.Valid; } }
        public override FunctionType Function
        {
            get { return FunctionType.INPUT; }
        }

        public override LadderControl Copy()
        {
            return new NOCmd(rung, contactData.Copy(), false);
        }

        public NOCmd(LadderRung ladderRung, Contact contactFile, bool clearParameters)
            : base(ladderRung, contactFile, clearParameters)
        {
            Initialize();
        }

        #region Methods

        protected override void Initialize()
        {
            contactData.ContactType = (int)ContactType.NormallyOpen;

            height = Convert.ToInt32(ContactDesign.Vectors[1].Height);
            base.Initialize();
        }

        public override void UpdateContact()
        {
            // Starting from the current Active keeps the state unchanged when the source is
            // neither an address nor a constant.
            bool state = Active;

            if (Source1 is FileAddress)
            {
                state = MonitorData.Src1.GetActive((FileAddress)Source1);
            }
            else if (Source1 is ConstValue)
            {
                state = (bool)((ConstValue)Source1);
            }
            // The source state is used as is, with no inversion.
            Active = state;
        }


        public override void ClearParameters()
        {
            // The address is kept only when the stored type is normally open or normally closed.
            // Any other type gets an empty string after the base reset.
            string tempAdvParam1 = "";

            if (contactData.ContactType == (int)ContactType.NormallyOpen ||
                contactData.ContactType == (int)ContactType.NormallyClosed)
            {
                tempAdvParam1 = contactData.RawSource1;

            }
            base.ClearParameters();
            contactData.RawSource1 = tempAdvParam1;
        }

        public override string[] GetContactParameters()
        {
            return new string[] { Address };
        }

        public override void LookupSameAddress()
        {
            // An existing comment is never overwritten.
            if (!string.IsNullOrEmpty(Comment))
                return;

            // Commands without a comment or without parameters are skipped. The first matching
            // base address wins.
            foreach (LadderRung tmpRung in rung.ladderProgramView.rungList)
            {
                foreach (LadderCommand cmd in tmpRung.ladderCommandList)
                {
                    if (string.IsNullOrEmpty(cmd.Comment))
                        continue;

                    string[] paramList = cmd.GetContactParameters();

                    if (paramList == null)
                    {
                        continue;
                    }

                    foreach (string param in paramList)
                    {
                        // This compares the text before the first '.', ignoring case, so "Y2.1"
                        // matches "y2.7".
                        string ctl = Address.Split('.')[0];
                        string param_ = param.Split('.')[0];

                        if (string.Compare(ctl, param_, true) == 0)
                        {
                            Comment = cmd.Comment;
                            return;
                        }
                    }
                }
            }
        }

        public override bool Find(string searchString, int findOptions)
        {
            if ((findOptions & LadderProgramFind.WholeWordOnly) != 0)
            {
                if (string.Compare(Address, searchString, true) == 0)
                    return true;
            }
            else
            {
                // This is a plain case-insensitive substring test with no regex, so the search
                // text needs no escaping.
                if (Address.IndexOf(searchString, 0, StringComparison.InvariantCultureIgnoreCase) != -1)
                    return true;
            }


            // When the address does not match, the base class decides.
            return base.Find(searchString, findOptions);
        }
        #endregion
    }
}
