/*
 * Sorts ListView rows by the text of one column. It compares numerically when both cells parse as
 * integers and by string otherwise, then negates the result for descending order.
 */
using System.Windows.Forms;
using System.Collections;
using System;

namespace MelsaVio
{
	public class ListViewItemComparer : IComparer
	{
		private int col;
		private SortOrder order;
		public ListViewItemComparer()
		{
			col = 0;
			order = SortOrder.Ascending;
		}
		public ListViewItemComparer(int column, SortOrder order)
		{
			col = column;
			this.order = order;
		}

		public int Compare(object x, object y)
		{
			int retVal = -1;
			var itemX = x as ListViewItem;
			var itemY = y as ListViewItem;

			if(itemX == null || itemY == null)
			{
				return 0;
			}

			int xInt;
			int yInt;

			// Mixed cells, such as "10" and "abc", fall back to string comparison.
			if (int.TryParse(itemX.SubItems[col].Text, out xInt)
			&& int.TryParse(itemY.SubItems[col].Text, out yInt))
			{
				retVal = xInt.CompareTo(yInt);
			}
			else
			{
				retVal = String.Compare(
					itemX.SubItems[col].Text,
					itemY.SubItems[col].Text);
			}

			if (order == SortOrder.Descending)
				retVal *= -1;
			return retVal;
		}
	}
}
