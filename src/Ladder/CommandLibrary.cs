/*
 * Holds a cancellable flag for compile events and an extension that checks whether a Type is in a
 * fixed set of integer and floating-point CLR types.
 */
using System;

namespace Ladder
{
    public class CompileEventArgs
    {
        private bool cancel;
        public bool Cancel { get { return cancel; } set { cancel = value; } }
    }

    public static class NumericTypeExtension
    {
        public static bool IsNumeric(this Type dataType)
        {
            if (dataType == null)
            {
                throw new ArgumentNullException(nameof(dataType));
            }

            // Int16, Int32, Int64 and Single are the same types as short, int, long and float.
            // Types outside this set, such as byte, decimal and char, return false.
            return dataType == typeof(int)
                || dataType == typeof(double)
                || dataType == typeof(long)
                || dataType == typeof(short)
                || dataType == typeof(float)
                || dataType == typeof(Int16)
                || dataType == typeof(Int32)
                || dataType == typeof(Int64)
                || dataType == typeof(UInt16)
                || dataType == typeof(UInt32)
                || dataType == typeof(UInt64)
                || dataType == typeof(SByte)
                || dataType == typeof(Single);
        }
    }
}
