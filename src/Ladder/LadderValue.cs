/*
 * Turns a raw operand string into a ladder value. It tries a literal constant first and falls back
 * to a file address, which can be resolved against an optional tag database. A constant keeps its
 * original text, the type it was parsed as, and its number stored as a float. The conversion
 * operators read that float back as a float, int or bool.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Ladder;

public static class LadderValue
{
    /// <summary>
    /// Same as the overload below, but with no tag database. Address parsing then has no tags to
    /// look names up in.
    /// </summary>
    public static bool TryParse(string rawAddress, [NotNullWhen(true)] out ILadderValue? address)
    {
        return TryParse(rawAddress, null, out address);
    }
    /// <summary>
    /// Order matters here: anything that parses as a constant is never tried as an address. For
    /// example, "1" always becomes a ConstValue.
    /// </summary>
    public static bool TryParse(string rawAddress, TagDB? tagDB, [NotNullWhen(true)] out ILadderValue? address)
    {
        if (ConstValue.TryParse(rawAddress, out var constValue))
        {
            address = constValue;
            return true;
        }
        if(FileAddress.TryParse(rawAddress, tagDB, out var fileAddress))
        {
            address = fileAddress;
            return true;
        }
        address = null;
        return false;
    }
}
public class ConstValue : IReadable, ILadderValue
{
    public static bool TryParse(string rawAddress, [NotNullWhen(true)] out ConstValue? address)
    {
        // float.TryParse runs first, so a plain integer such as "5" is stored with Type float. The
        // int branch is reached for text that float rejects, such as "0x1F", which the hex parse
        // turns into 31. "true" becomes Type bool with Value 1.
        if (float.TryParse(rawAddress, out float floatValue))
             address = new ConstValue { RawString = rawAddress, Type = typeof(float), Value = floatValue };
        else if (int.TryParse(rawAddress, out int intValue) || (rawAddress.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase) && int.TryParse(rawAddress.AsSpan(2), System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.CultureInfo.InvariantCulture, out intValue)))
            address = new ConstValue { RawString = rawAddress, Type = typeof(int), Value = intValue };
        else if (bool.TryParse(rawAddress, out bool boolValue))
            address = new ConstValue { RawString = rawAddress, Type = typeof(bool), Value = boolValue ? 1 : 0 };
        else
            address = null;
        return address is not null;
    }

    /// <summary>
    /// Private constructor since this must be instantiated with a TryParse
    /// </summary>
    private ConstValue() { }
    public required string RawString { get; init; }
    public required Type Type { get; init; }
    public float Value { get; init; }

    public static implicit operator float(ConstValue cValue) => cValue.Value;
    /// <summary>
    /// The cast truncates toward zero, so a stored 2.7 gives 2.
    /// </summary>
    public static explicit operator int(ConstValue cValue) => (int)cValue.Value;
    /// <summary>
    /// Any non-zero value is true, including negative values and fractions.
    /// </summary>
    public static explicit operator bool(ConstValue cValue) => cValue.Value != 0;

    public bool Valid => Type is not null;
    public bool Validate(out string errorString)
    {
        errorString = Type is null? $"'{RawString}' is not a valid value" : null;
        return Valid;
    }
    /// <summary>
    /// Emits the text exactly as written, so a hex literal stays in hex form in the compiled
    /// output.
    /// </summary>
    public string? CompileRead() => Valid ? RawString : null;

    public Type GetCompileType() => Type;

    public override string ToString() => RawString;

}
