using System.Diagnostics.CodeAnalysis;
using MelsaVio.Ladder;

namespace MelsaVio;
/// <summary>
/// Holds location information for a bool cell in the ladder program. As of now the Rung and Contact may be null. If we use input overrides on slave devices the compiler will not assign Rung or Contact. 
/// </summary>
public readonly struct DebugLocation : IEquatable<DebugLocation>
{
    /// <summary>
    /// default(DebugLocation) skips the required check, so ladderProgram can still be null, which
    /// ToString allows for.
    /// </summary>
    public DebugLocation()
    {
    }

    /// <summary>
    /// Each constructor fills either the rung and contact or the address, and leaves the others
    /// null.
    /// </summary>
    [SetsRequiredMembers]
    public DebugLocation(LadderProgram ladderProgram, Rung rungData, Contact contactData)
    {
        this.ladderProgram = ladderProgram;
        this.rungData = rungData;
        this.contactData = contactData;
    }

    [SetsRequiredMembers]
    public DebugLocation(LadderProgram ladderProgram, LogicalAddress address)
    {
        this.ladderProgram = ladderProgram;
        this.address = address;
    }

    /// <summary>
    /// For a problem with the whole program, such as a conflicting device map.
    /// </summary>
    [SetsRequiredMembers]
    public DebugLocation(LadderProgram ladderProgram)
    {
        this.ladderProgram = ladderProgram;
    }

    public required LadderProgram ladderProgram { get; init; }
    public Rung? rungData { get; init; }
    public Contact? contactData { get; init; }
    public LogicalAddress? address { get; init; }

    public override bool Equals(object? obj)
    {
        if (obj is DebugLocation d)
            return Equals(d);

        return false;
    }

    public bool Equals(DebugLocation location)
    {
       // Program, rung and contact compare by reference, so two separate Rung objects with the
       // same number are not equal. The hash must stay consistent with whatever equality is used
       // here.
       return ReferenceEquals(ladderProgram, location.ladderProgram) && 
            ReferenceEquals(rungData, location.rungData) && 
            ReferenceEquals(contactData, location.contactData) && 
            address == location.address;
    }

    public override int GetHashCode() =>
        HashCode.Combine(ladderProgram, rungData, contactData, address);

    public static bool operator ==(DebugLocation left, DebugLocation right) =>
        left.Equals(right);

    public static bool operator !=(DebugLocation left, DebugLocation right) =>
        !(left == right);

    /// <summary>
    /// For example, this gives "Main Rung: 3, Level: 1, Position: 2".
    /// </summary>
    public override string ToString()
    {
        string output = "";
        if (ladderProgram != null)
            output += ladderProgram?.Name + " ";
        if (rungData != null)
            output += $"Rung: {rungData.RungNumber}, ";
        if (contactData != null)
            output += $"Level: {contactData?.Level}, Position: {contactData?.Position}";
        if (address is not null)
            output += $"Address: {address}";

        return output;
    }
}
