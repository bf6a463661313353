namespace MelsaVio.Ladder;

public class CompileEventArgs
{
    private bool cancel;

    public bool Cancel
    {
        get { return cancel; }
        set { cancel = value; }
    }
}

public static class NumericTypeExtension
{
    /// <summary>
    /// Returns true if the data type passed in is a .NET numeric type
    /// </summary>
    /// <param name="dataType">Type to check</param>
    /// <returns> true, if is a numeric type </returns>
    public static bool IsNumeric(this Type dataType)
    {
        if (dataType is null) throw new ArgumentNullException(nameof(dataType));
        // Several types are listed twice; decimal, ulong's counterpart checks aside, decimal and
        // char are not counted as numeric.
        return dataType == typeof(int)
               || dataType == typeof(double)
               || dataType == typeof(long)
               || dataType == typeof(short)
               || dataType == typeof(float)
               || dataType == typeof(short)
               || dataType == typeof(int)
               || dataType == typeof(long)
               || dataType == typeof(UInt32)
               || dataType == typeof(UInt16)
               || dataType == typeof(uint)
               || dataType == typeof(ulong)
               || dataType == typeof(Byte)
               || dataType == typeof(sbyte)
               || dataType == typeof(float);
    }
}
