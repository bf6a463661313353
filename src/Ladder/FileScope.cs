/*
 * Represents the scope prefix of a tag name as a kind plus a numeric ID. It is parsed from text
 * such as "3" or "A12", and ToString writes it back as a prefix such as "3-" or "A12-". TryParse
 * tries plain numbers first, then the ASI, JALDANIX and ECAT prefixes, each kind with its own
 * upper bound on the ID. Equality, hashing and ordering all use both Type and ID, so sorted scopes
 * are grouped by Type. Null or empty text yields the Implicit scope.
 */
using System;
using Device = MelsaVio.Tools.Device;

namespace Ladder;

// notation for local instance is 00-TAGNAME
// notation for local ASI is A00-TAGNAME
// local instance is 0-15
// local ASI is 0-63
// local JALDANIX is 0-63
public struct FileScope : IEquatable<FileScope>, IComparable<FileScope> {

    public ScopeType Type { get; set; }
    public byte ID     { get; set; }
    /// <summary>
    /// Each access builds a new value, and Equals treats any scope with Implicit type and ID 255 as
    /// equal to it.
    /// </summary>
    public static FileScope Implicit => new FileScope(ScopeType.Implicit, 255);

    public FileScope(ScopeType type, byte ID) {
        Type = type;
        this.ID = ID;
    }


    /// <summary>
    /// Unknown protocols fall to Implicit but keep the given ID, so the result differs from
    /// Implicit unless the ID is 255.
    /// </summary>
    public FileScope(Device.SlaveProtocol protocol, byte ID) {
        Type = protocol switch {
            Device.SlaveProtocol.JALDANIX => ScopeType.JALDANIX,
            Device.SlaveProtocol.ASIStandard or Device.SlaveProtocol.ASIExtended => ScopeType.ASI,
            Device.SlaveProtocol.ECAT => ScopeType.ECAT,
            _ => ScopeType.Implicit,
        };
        this.ID = ID;
    }


    public static bool TryParse(string rawScope, out FileScope scope) {
        scope = Implicit;
        // N.B. - if rawScope is null or empty the scope is implicit
        if (string.IsNullOrEmpty(rawScope)) return true;

        // try instance
        if (byte.TryParse(rawScope, out var value) && value < 16) {
            scope.ID = value;
            scope.Type = ScopeType.InstDev;
            return true;
        }
        // then ASI
        foreach (string prefix in new[]{ "A", "ASI" }) {
            if (rawScope.StartsWith(prefix) && byte.TryParse(rawScope.AsSpan(prefix.Length), out value) && value < 64) {
                scope.ID = value;
                scope.Type = ScopeType.ASI;
                return true;
            }
        }
        // then JALDANIX
        foreach (string prefix in new[]{ "3G", "OCTO", "V" }) {
            if (rawScope.StartsWith(prefix) && byte.TryParse(rawScope.AsSpan(prefix.Length), out value) && value < 64) {
                scope.ID = value;
                scope.Type = ScopeType.JALDANIX;
                return true;
            }
        }

        // and lastly ECAT
        foreach (string prefix in new[]{ "E", "EC", "ECAT" }) {
            if (rawScope.StartsWith(prefix) && byte.TryParse(rawScope.AsSpan(prefix.Length), out value) && value < 128) {
                scope.ID = value;
                scope.Type = ScopeType.ECAT;
                return true;
            }
        }

        return false;
    }
    
    public bool IsImplicit => Type == ScopeType.Implicit;
    public bool IsExternal => Type == ScopeType.Instance;
    public bool IsSlaveScope => (byte)Type >= 10; // i.e. all instDev are slaves
    public bool IsSlaveMapping => Type == ScopeType.InstDev;

    public override bool Equals(object obj) {
        if (obj is FileScope fs) return Equals(fs);
        else                     return false;
    }
    public bool Equals(FileScope other) => (Type == other.Type) && (ID == other.ID);
    public override int GetHashCode() => ((17 * 23) + Type.GetHashCode()) * 23 + ID.GetHashCode();

    public int CompareTo(FileScope other) {
        // Sorting compares Type first and then ID, so ASI 3 comes before ASI 7.
        if (Type == other.Type) return ID.CompareTo(other.ID);
        else                    return Type.CompareTo(other.Type);
    }

    public static bool operator == (FileScope lhs, FileScope rhs) => lhs.Equals(rhs);
    public static bool operator != (FileScope lhs, FileScope rhs) => !lhs.Equals(rhs);
    
    public override string ToString() {
        // Output uses the shortest prefix TryParse accepts for each kind, followed by a dash;
        // Instance and Implicit produce an empty string.
        return Type switch {
            ScopeType.Instance   => "",
            ScopeType.Implicit   => "",
            ScopeType.InstDev    => $"{ID}-",
            ScopeType.ASI        => $"A{ID}-",
            ScopeType.JALDANIX        => $"V{ID}-",
            ScopeType.ECAT       => $"E{ID}-",
            _ => $"ERROR_{Type}_{ID}-",
        };
    }
}
