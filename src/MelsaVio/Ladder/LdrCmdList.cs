/*
 * Holds the ordered ladder commands of one rung. Replacing an item through the indexer, Add and
 * Remove all mark the owning view as needing a save whenever the rung has a view. Add and Remove
 * also call ladderRung.Save unless the view is in Loading mode, so building the list during a load
 * does not save each command. Populate fills the list from a Rung's contacts through LoadContact.
 * Clear leaves the save flag unchanged.
 */
using System.ComponentModel.Design;
using System.Xml.Serialization;

namespace MelsaVio.Ladder
{
    public class LdrCmdList : IEnumerable<LadderCommand>
    {
        public LadderRung ladderRung;
        public List<LadderCommand> ladderCommands = new List<LadderCommand>();

        public LdrCmdList(LadderRung rung)
        {
            ladderRung = rung;
        }

        public void Populate(Rung rung)
        {
            foreach (var contact in rung.Contacts)
            {
                // A contact for which LoadContact returns null is skipped, so Count can end up
                // smaller than rung.Contacts.
                var command = ladderRung.LoadContact(contact.ContactType, contact, false);
                if (command != null)
                    Add(command);
            }
        }

        #region ILIST IMPLEMENTATION

        public LadderCommand this[int index]
        {
            get => ladderCommands[index];
            set
            {
                // Marks a save as required but, unlike Add and Remove, does not call Save.
                ladderCommands[index] = value;
                if (ladderRung.ladderProgramView != null)
                {
                    ladderRung.ladderProgramView.SaveRequired = true;
                }
            }
        }

        public int Count
        {
            get => ladderCommands.Count;
        }

        public void Add(LadderCommand value)
        {
            ladderCommands.Add(value);
            if (ladderRung.ladderProgramView != null)
            {
                ladderRung.ladderProgramView.SaveRequired = true;
                // The Loading check reads the view through the command's own Rung rather than
                // through ladderRung.
                if (value.Rung.ladderProgramView.EditMode != EditMode.Loading)
                {
                    ladderRung.Save();
                }
            }
        }

        public int IndexOf(LadderCommand value)
        {
            return ladderCommands.IndexOf(value);
        }

        public void Remove(LadderCommand value)
        {
            ladderCommands.Remove(value);
            if (ladderRung.ladderProgramView != null)
            {
                ladderRung.ladderProgramView.SaveRequired = true;
                if (value.Rung.ladderProgramView.EditMode != EditMode.Loading)
                {
                    ladderRung.Save();
                }
            }
        }

        public void Clear()
        {
            ladderCommands.Clear();
        }

        public bool Contains(LadderCommand value)
        {
            return ladderCommands.Contains(value);
        }

        /// <summary>
        /// Copies the references into a new array, so later changes to the list do not affect the
        /// returned array.
        /// </summary>
        public LadderCommand[] ToArray()
        {
            var cmd = new LadderCommand[ladderCommands.Count];
            int i = 0;
            foreach (var command in ladderCommands)
            {
                cmd[i++] = command;
            }
            return cmd;
        }

        #endregion

        #region IENUMERABLE IMPLEMENTATION

        /// <summary>
        /// Enumerates the backing list directly; changing the list during enumeration makes List
        /// throw.
        /// </summary>
        public IEnumerator<LadderCommand> GetEnumerator() => ((IEnumerable<LadderCommand>)ladderCommands).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((System.Collections.IEnumerable)ladderCommands).GetEnumerator();

        #endregion
    }
}
