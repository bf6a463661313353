namespace MelsaVio
{
    /// <summary>
    /// A text for an index range Start..End (both included), such as the description of a block
    /// of control words. Ranges compare by position, and ranges that overlap compare equal, so a
    /// single index cast to RangeText finds the range holding it in a sorted set.
    /// </summary>
    public class RangeText : IComparable<RangeText>
    {
        public int Start { get; }
        public int End { get; }
        public string Text { get; }

        public RangeText(int index, string text) : this(index, index, text)
        {
        }

        public RangeText(int start, int end, string text)
        {
            Start = Math.Min(start, end);
            End = Math.Max(start, end);
            Text = text;
        }

        /// <summary>
        /// A one-index range with no text, for look-ups.
        /// </summary>
        public static explicit operator RangeText(int index) => new RangeText(index, "");

        public int CompareTo(RangeText? other)
        {
            if (other is null)
                return 1;
            if (End < other.Start)
                return -1;
            if (Start > other.End)
                return 1;
            return 0;
        }

        public override string ToString() => Start == End ? $"{Start}: {Text}" : $"{Start}-{End}: {Text}";
    }
}
