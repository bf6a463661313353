/*
 * Parses, formats, compares and classifies ladder-file scope text such as A3, E2.5 or V(4) as a
 * small value made of a type, a subtype, a channel and an ID. TryParse takes the scope type from
 * the first matching entry of the static prefix table. It then reads an optional channel before a
 * period, treats a number in parentheses as a ladder placeholder stored one lower, and checks
 * absolute IDs against a limit for each type. ToString writes a one-letter prefix and the ID,
 * adding the one back for placeholders, and leaves the channel out. Equality and ordering use all
 * four fields, while the hash uses three.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace MelsaVio.Ladder
{
    public struct FileScope : IEquatable<FileScope>, IComparable<FileScope>
    {        
        /// <summary>
        /// The getters are readonly, so they can be read on readonly instances without defensive
        /// copies, and the setters let TryParse fill its out value one field at a time.
        /// </summary>
        public ScopeType Type { readonly get; set; }
        public ScopeSubType SubType { readonly get; set; }
        public byte Channel { readonly get; set; }
        /// <summary>
        /// For placeholders this holds the written number minus one, so (1) is stored as 0.
        /// </summary>
        public byte ID { readonly get; set; }            

        /// <summary>
        /// TryParse returns this for empty input and also uses it as the starting value of its out
        /// parameter; the channel is zero and the ID is 0xFF.
        /// </summary>
        public static FileScope Implicit => new(
            ScopeType.Implicit, ScopeSubType.Absolute, 0xFF);
        static FileScope()
        {
            // Order matters because TryParse takes the first prefix the text starts with: ASI
            // comes before A, and ECAT before EC before E, since otherwise ECAT5 would match E and
            // leave CAT5, which fails as a number.
            ScopePrefixes = [
                ("ASI", ScopeType.ASI),
                ("A", ScopeType.ASI),
                ("3G", ScopeType.JALDANIX),
                ("OCTO", ScopeType.JALDANIX),
                ("V", ScopeType.JALDANIX),
                ("ECAT", ScopeType.ECAT),
                ("EC", ScopeType.ECAT),
                ("E", ScopeType.ECAT)
            ];
        }

        /// <summary>
        /// Channel starts at zero; neither constructor takes a channel.
        /// </summary>
        public FileScope(ScopeType type, ScopeSubType subType, byte ID)
        {
            Channel = 0;
            Type = type;
            SubType = subType;
            this.ID = ID;               
        }

        public FileScope(
            Device.SlaveProtocol protocol, 
            ScopeSubType subType,
            byte ID)
        {
            Channel = 0;
            
            // JALDANIX, both ASI variants and ECAT map to their scope types, and any other
            // protocol becomes Implicit.
            ScopeType type = protocol switch
            {
                    Device.SlaveProtocol.JALDANIX => ScopeType.JALDANIX,
                    Device.SlaveProtocol.ASIStandard or Device.SlaveProtocol.ASIExtended => ScopeType.ASI,
                    Device.SlaveProtocol.ECAT => ScopeType.ECAT,
                    _ => ScopeType.Implicit
            };            

            Type = type;
            SubType = subType;
            this.ID = ID;
        }        

        /// <summary>
        /// Returns true with Implicit for empty text, true with the parsed scope on success, and
        /// false with an error message otherwise.
        /// </summary>
        public static bool TryParse(
            string rawScope, 
            out FileScope scope,
            [NotNullWhen(false)]out DebugMessage? debugMessage)
        {
            scope = Implicit;
            debugMessage = default;

            // a hot-swap range such as A1-A5 keeps only its first scope
            var rawScopes = rawScope.Split('-');
            // Only a split into exactly two parts is shortened. A1-A2-A3 stays whole and fails the
            // number parse, and -A5 leaves an empty first part, which returns Implicit.
            rawScope = rawScopes.Length == 2 ? rawScopes[0] : rawScope;

            if (string.IsNullOrEmpty(rawScope))
                return true;            

            ScopeType? scopeTypeToCheck = null;
            string rawScopeNumber = "";

            foreach (var pair in ScopePrefixes)
            {
                if (rawScope.StartsWith(pair.Token))
                {
                    scopeTypeToCheck = pair.Type;
                    rawScopeNumber = rawScope[pair.Token.Length..];
                    break;
                }
            }

            if (scopeTypeToCheck == null)
            {
                debugMessage = Compiler.ERROR(
                    "Prefix is invalid! Must start with one of these: (E, EC, ECAT, V, 3G, OCTO)");
                return false;
            }

            // Example: A2.7 leaves 2.7, which splits into channel 2 and ID 7; the part before the
            // period is the channel.
            rawScopes = rawScopeNumber.Split('.');

            if (rawScopes.Length > 2)
            {
                debugMessage = Compiler.ERROR(
                    "Only one period . symbol allowed in scope to specify channel!");
                return false;
            }

            byte channel = 0;
            if (rawScopes.Length == 2)
            {
                if (!byte.TryParse(rawScopes[0], out channel))
                {
                    debugMessage = Compiler.ERROR(
                        "Channel Text following period must be a valid number!");
                    return false;
                }

                rawScopes = [rawScopes[1]];
            }

            ScopeSubType scopeSubType = ScopeSubType.Absolute;
            // Parentheses are recognised only around the ID part, after any channel has been split
            // off, so V(4) and V2.(4) both mark a placeholder.
            if (rawScopes[0].StartsWith('(') && rawScopes[0].EndsWith(')'))
            {
                scopeSubType = ScopeSubType.LadderPlaceholder;
                rawScopes[0] = rawScopes[0].Trim(['(', ')']);
            }

            // Text above 255 fails the byte parse and falls through to the not-a-valid-number
            // error.
            if (byte.TryParse(rawScopes[0], out var ID))
            {
                // Zero is rejected for both subtypes, so the placeholder decrement never wraps:
                // (1) is the smallest and becomes 0.
                if (ID == 0)
                {
                    debugMessage = Compiler.ERROR(
                        "Scope indexing starts from 1, not 0. 0 is not a valid scope index!");
                    return false;
                }

                // assumes that the subscope is indexed starting from 1,
                // as in the first scopeEx is A1, second is A2... so scopeEx(A3) == ID 2
                // to not confuse the ID zero with 'Ignore this scope element'                
                if (scopeSubType == ScopeSubType.LadderPlaceholder)                
                    ID = (byte)(ID - 1); 
                else if (scopeTypeToCheck != null)
                {
                    // Only absolute IDs are checked: ASI up to 64, ECAT up to 128 and JALDANIX up
                    // to 250. Placeholders skip these limits, so V(255) is accepted as ID 254.
                    switch (scopeTypeToCheck)
                    {
                        case ScopeType.JALDANIX:
                            if (ID > 250)
                            {
                                debugMessage = Compiler.ERROR(
                                    $"Scope ID specified exceeds max allowable value. Index:{ID} Max:{250}!");
                                return false;
                            }
                            break;
                        case ScopeType.ASI:
                            if (ID > 64)
                            {
                                debugMessage = Compiler.ERROR(
                                    $"Scope ID specified exceeds max allowable value. Index:{ID} Max:{64}!");
                                return false;
                            }
                            break;
                        case ScopeType.ECAT:
                            if (ID > 128)
                            {
                                debugMessage = Compiler.ERROR(
                                    $"Scope ID specified exceeds max allowable value. Index:{ID} Max:{128}!");
                                return false;
                            }
                            break;                        
                    }
                }

                // The fields are written only after every check passes, so on failure scope is
                // still Implicit.
                scope.ID = ID;
                scope.Type = scopeTypeToCheck.Value;
                scope.SubType = scopeSubType;
                scope.Channel = channel;

                return true;
            }
            else
            {
                debugMessage = Compiler.ERROR(
                    "Scope ID " + rawScopes[0] + " is not a valid number!");
                return false;
            }                       
        }

        public override string ToString()
        {
            // Adding one undoes the decrement in TryParse, so a stored placeholder ID of 2 prints
            // as (3).
            string idString = SubType == ScopeSubType.LadderPlaceholder ? $"({ID + 1})" : $"{ID}";

            // Instance and Implicit both print as empty text, which TryParse reads back as
            // Implicit. Any other unlisted type prints an ERROR_ marker with its type name.
            return Type switch
            {
                ScopeType.Instance => "",
                ScopeType.Implicit => "",
                ScopeType.ASI => "A" + idString,
                ScopeType.JALDANIX => "V" + idString,
                ScopeType.ECAT => "E" + idString,
                _ => $"ERROR_{Type}" + idString,
            };
        }

        public bool IsImplicit => Type == ScopeType.Implicit;
        public bool IsSlaveScope => Type.IsSlaveScope();

        public Device.SlaveProtocol SlaveProtocol
        {
            get
            {
                // Falls back to Invalid when GetSlaveProtocol reports no protocol for this scope
                // type.
                if (!Type.GetSlaveProtocol(out var result))
                    return Device.SlaveProtocol.Invalid;

                return result;
            }
        }

        public Device.PlaceholderIndex? PlaceholderIndex
        {
            get
            {
                // Only placeholder scopes whose type has a slave protocol give an index, and it
                // carries the stored zero-based ID; all other scopes give null.
                if (SlaveProtocol != Device.SlaveProtocol.Invalid &&
                    SubType == ScopeSubType.LadderPlaceholder)
                {
                    return new Device.PlaceholderIndex()
                    {
                        Index = ID
                    };
                }

                return null;
            }
        }

        public override bool Equals([NotNullWhen(true)] object? obj)
        {
            if (obj is FileScope scope) return Equals(scope);
            else return false;
        }

        public bool Equals(FileScope other)
        {
            return Type == other.Type &&
                   SubType == other.SubType &&
                   Channel == other.Channel &&
                   ID == other.ID;
        }

        /// <summary>
        /// Orders by type, then subtype, then channel, then ID, with enums compared by their
        /// underlying values; zero is returned exactly when Equals is true.
        /// </summary>
        public int CompareTo(FileScope other)
        {
            if (Type != other.Type) return Type.CompareTo(other.Type);
            if (SubType != other.SubType) return SubType.CompareTo(other.SubType);
            if (Channel != other.Channel) return Channel.CompareTo(other.Channel);
            return ID.CompareTo(other.ID);
        }

        public static bool operator ==(FileScope lhs, FileScope rhs) => lhs.Equals(rhs);
        public static bool operator !=(FileScope lhs, FileScope rhs) => !lhs.Equals(rhs);

        /// <summary>
        /// Channel is left out of the hash, so scopes that differ only in channel are unequal yet
        /// share a hash code, which the Equals contract allows.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Type, SubType, ID);


        /// <summary>
        /// The static constructor fills this once, and TryParse reads it.
        /// </summary>
        private static List<(string Token, ScopeType Type)> ScopePrefixes;
    }
}
