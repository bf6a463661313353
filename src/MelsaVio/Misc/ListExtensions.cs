namespace MelsaVio.Misc
{
    public static class ListExtensions
    {
        /// <summary>
        /// Binary search of a sorted list, like List&lt;T&gt;.BinarySearch: the index of the item,
        /// or, when it is missing, the bitwise complement of the index of the first larger item
        /// (of Count when none is larger).
        /// </summary>
        public static int BinarySearch<T>(this IList<T> list, T item)
        {
            var comparer = Comparer<T>.Default;
            int low = 0;
            int high = list.Count - 1;
            while (low <= high)
            {
                int mid = low + ((high - low) >> 1);
                int order = comparer.Compare(list[mid], item);
                if (order == 0)
                    return mid;
                if (order < 0)
                    low = mid + 1;
                else
                    high = mid - 1;
            }
            return ~low;
        }
    }
}
