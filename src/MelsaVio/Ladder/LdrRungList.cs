/*
 * Holds the view's ordered rungs and copies each change into the LadderProgram's rung data, except
 * while the view is Loading, when only the local list changes. Every change that goes through
 * marks the view as needing a save. Outside Loading, changes also refresh the cross-reference
 * search, and removals and replacements refresh addresses. Swap is built from two Removes and two
 * Inserts.
 */
using System.ComponentModel.Design;

namespace MelsaVio.Ladder
{
    public class LdrRungList : IEnumerable<LadderRung>
    {
        public LadderView ladderView;
        private List<LadderRung> rungList = new List<LadderRung>();

        public LdrRungList(LadderView ladderView)
        {
            this.ladderView = ladderView;
        }

        #region ILIST IMPLEMENTATION

        public int Count
        {
            get => rungList.Count;
        }

        public LadderRung this[int index]
        {
            get => rungList[index];
            set
            {
                // The old rung is captured before it is overwritten so its data can be removed
                // from the program. The new data is then inserted at the same index.
                var oldRung = rungList[index];
                this.ladderView.SaveRequired = true;
                rungList[index] = value;
                if (ladderView.EditMode != EditMode.Loading)
                {
                    value.ladderProgramView = ladderView;
                    ladderView.LadderProgram.RemoveRung(oldRung.rungData);
                    ladderView.LadderProgram.InsertRung(index, value.rungData);
                    ladderView.RefreshAddresses();
                    CrossRefWindow.Instance?.SearchReferences();
                }
            }
        }

        public void Add(LadderRung value)
        {
            // Numbers the rung Count + 1 before appending; adding to a list of two gives
            // RungNumber 3. Insert, Remove and Swap do not renumber rungs.
            value.rungData.RungNumber = rungList.Count + 1;
            rungList.Add(value);
            this.ladderView.SaveRequired = true;
            if (ladderView.EditMode != EditMode.Loading)
            {
                ladderView.LadderProgram.AddRung(value.rungData);
                CrossRefWindow.Instance?.SearchReferences();
            }
            ladderView.Redraw = true;
        }

        public int IndexOf(LadderRung value)
        {
            return rungList.IndexOf(value);
        }

        public void Insert(int index, LadderRung value)
        {
            rungList.Insert(index, value);
            if (ladderView.EditMode != EditMode.Loading)
            {
                value.ladderProgramView = ladderView;
                ladderView.LadderProgram.InsertRung(index, value.rungData);
                CrossRefWindow.Instance?.SearchReferences();
            }
            this.ladderView.SaveRequired = true;
            ladderView.Redraw = true;
        }

        public void Remove(LadderRung value)
        {
            // A rung that is not in the list is ignored and does not set the save flag.
            if (!rungList.Contains(value))
                return;

            rungList.Remove(value);
            if (ladderView.EditMode != EditMode.Loading)
            {
                ladderView.LadderProgram.RemoveRung(value.rungData);
                ladderView.RefreshAddresses();
                CrossRefWindow.Instance?.SearchReferences();
            }
            this.ladderView.SaveRequired = true;
            ladderView.Redraw = true;
        }

        public void Swap(int index1, int index2)
        {
            if (index1 == index2)
                return;

            // Orders the indices so that index1 is the smaller one.
            if (index1 > index2)
            {
                var idx = index2;
                index2 = index1;
                index1 = idx;
            }

            // ElementAtOrDefault returns null for an out-of-range index, so such a swap does
            // nothing.
            var rung1 = rungList.ElementAtOrDefault(index1);
            var rung2 = rungList.ElementAtOrDefault(index2);
            if (rung1 != null && rung2 != null)
            {
                // Removing the higher index first keeps index1 valid. With [A,B,C,D] and indices 1
                // and 3, removing D then B gives [A,C], inserting D at 1 gives [A,D,C], and
                // inserting B at 3 gives [A,D,C,B]. Outside Loading, each of these four steps also
                // edits the program.
                Remove(rung2);
                Remove(rung1);
                Insert(index1, rung2);
                Insert(index2, rung1);
            }
        }

        #endregion

        #region IENUMERABLE IMPLEMENTATION

        public IEnumerator<LadderRung> GetEnumerator() => ((IEnumerable<LadderRung>)rungList).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((System.Collections.IEnumerable)rungList).GetEnumerator();

        #endregion
    }
}
