/*
 * Represents a parsed ladder address as scope, file type, index, attribute and bitmask, alongside
 * the text it came from. TryParse splits text of the form scope-TYPE:index.attribute and lets an
 * optional TagDB supply parts. It fills the remaining parts by enum parsing, then builds the
 * address and runs Validate, which checks the type against the scope and the attribute ranges.
 * Equality, hashing and ordering use the five parsed fields and ignore RawAddress, while ToString
 * returns RawAddress. GetCompileType maps an address to the CLR type its value has.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace MelsaVio.Ladder
{
    // this is the internal representation of an address
    public class LogicalAddress : IEquatable<LogicalAddress>, IComparable<LogicalAddress>, ILadderSymbol
    {
        /// <summary>
        /// TryParse stores the trimmed, upper-cased input here, while the constructors without a
        /// text argument build it with ReconstructAddress.
        /// </summary>
        public required string RawAddress
        {
            get; init;
        }
        public required FileScope Scope
        {
            get; init;
        }
        public required FileType Type
        {
            get; init;
        }
        public byte Index
        {
            get; init;
        } = 0;
        public FileAttribute Attribute
        {
            get; init;
        } = FileAttribute.None;
        /// <summary>
        /// A nonzero Bitmask selects bits of a word, and both GetCompileType and ReconstructAddress
        /// let it take precedence over Attribute.
        /// </summary>
        public uint Bitmask
        {
            get; init;
        } = 0;
        /// <summary>
        /// When this constructor is used, the required Scope, Type and RawAddress must be set in an
        /// object initializer.
        /// </summary>
        public LogicalAddress()
        {
        }
        [SetsRequiredMembers]
        public LogicalAddress(string rawAddress, FileScope scope, FileType type)
        {
            RawAddress = rawAddress;
            Scope = scope;
            Type = type;
        }
        [SetsRequiredMembers]
        public LogicalAddress(FileScope scope, FileType type) : this()
        {
            Scope = scope;
            Type = type;
            // ReconstructAddress reads Scope and Type, so it must run after they are assigned;
            // Index, Attribute and Bitmask keep their defaults of 0, None and 0.
            RawAddress = ReconstructAddress();
        }
        [SetsRequiredMembers]
        public LogicalAddress(string rawAddress, FileScope scope, FileType type, byte index, FileAttribute attribute = FileAttribute.None, uint bitmask = 0)
        {
            RawAddress = rawAddress;
            Scope = scope;
            Type = type;
            Index = index;
            Attribute = attribute;
            Bitmask = bitmask;
        }
        [SetsRequiredMembers]
        public LogicalAddress(FileScope scope, FileType type, byte index, FileAttribute attribute = FileAttribute.None, uint bitmask = 0)
        {
            Scope = scope;
            Type = type;
            Index = index;
            Attribute = attribute;
            Bitmask = bitmask;
            // Assigned last because ReconstructAddress reads every field set above; moving it
            // earlier would build RawAddress from default values.
            RawAddress = ReconstructAddress();
        }

        /// <summary>
        /// These three flags test whether Type is in sets held by LadderSymbol; RequiresMapping is
        /// true when Type is not in GlobalFiles.
        /// </summary>
        public bool RequiresMapping
        {
            get => !LadderSymbol.GlobalFiles.Contains(Type);
        }
        public bool OutputType
        {
            get => LadderSymbol.OutputFiles.Contains(Type);
        }
        public bool InputType
        {
            get => LadderSymbol.InputFiles.Contains(Type);
        }

        /// <summary>
        /// Without a tag database every part must be written out literally.
        /// </summary>
        public static bool TryParse(string address, [NotNullWhen(returnValue: true)] out LogicalAddress? fileAddress, [NotNullWhen(returnValue: false)] out DebugMessage? debugMessage)
        {
            return TryParse(address, null, out fileAddress, out debugMessage);
        }
        public static bool TryParse(string address, TagDB? tagDB, [NotNullWhen(returnValue: true)] out LogicalAddress? fileAddress, [NotNullWhen(returnValue: false)] out DebugMessage? debugMessage)
        {
            // I hate this but it works
            address = address.Trim().ToUpper();
            fileAddress = null;
            debugMessage = null;

            // The test runs after trimming, so input that is only whitespace is also rejected.
            if (string.IsNullOrEmpty(address))
            {
                debugMessage = Compiler.ERROR("Address cannot be empty!");
                return false;
            }

            // tokens holds scope, type, index and attribute in that order, and the splits below
            // peel parts off from the right. Example: "E1-REG:3.B2" gives "E1", "REG", "3" and
            // "B2".
            string[] tokens = new string[4];
            string[] split = address.Split('.');

            switch (split.Length)
            {
                case 2:
                    tokens[^1] = split[1];
                    split = [..split[..^1]];
                    break;
                case > 2:
                    debugMessage = Compiler.ERROR("Address can only contain one period . symbol!");
                    return false;
                default: // 1, don't care
                    break;
            }

            split = split[0].Split(':');
            switch (split.Length)
            {
                case 1:
                    // With no colon the index text defaults to "0". "REG:" splits into two parts
                    // and leaves an empty index string instead, which later falls back to
                    // FileIndex.UP.
                    tokens[^2] = "0"; // Index = "0"
                    break;
                case 2:
                    tokens[^2] = split[1];
                    split = [..split[..^1]];
                    break;
                default: // case 0 cannot exist, case > 2
                    debugMessage = Compiler.ERROR("Address can only contain one colon : symbol!");
                    return false;
            }

            split = split[0].Split('-');
            switch (split.Length)
            {
                case 1:
                    // With no dash an empty scope string is passed on to FileScope.TryParse.
                    tokens[0] = ""; // Remote = ""
                    tokens[1] = split[0];
                    break;
                case 2:
                    tokens[0] = split[0];
                    tokens[1] = split[1];
                    break;
                default: // case 0 cannot exist, case > 2
                    debugMessage = Compiler.ERROR("Address can only contain one dash - symbol!");
                    return false;
            }

            // On failure, the scope parser's message is wrapped with a prefix and replaces
            // debugMessage.
            if (!FileScope.TryParse(tokens[0], out var scope, out debugMessage))
            {
                debugMessage = Compiler.ERROR("Address Scope failed to compile: " + debugMessage.Value.MessageString);
                return false;
            }

            FileType? fileType = null;
            byte? index = null;
            FileAttribute? attribute = null;
            uint? bitmask = null;

            // The tag database gets the type, index and attribute tokens plus the parsed scope.
            // Any part it returns overrides the literal token for that part below.
            if (tagDB != null)
            {
                // this will try and match an address to a fileTag
                if (!tagDB.Evaluate(tokens.AsSpan(1, 3), scope, out fileType, out index, out attribute, out bitmask))
                {
                    debugMessage = Compiler.ERROR("Address contains two different conflicting short tags!");
                    return false;
                }
            }

            FileType type;
            if (fileType == null)
            {
                // Enum.TryParse also accepts a numeric string, so a type can be given by its
                // number.
                if (!Enum.TryParse(tokens[1], out type))
                {
                    debugMessage = Compiler.ERROR(tokens[1] + " is not a valid Type!");
                    return false;
                }
            }
            else
            {
                type = fileType.Value;
            }

            FileIndex _index;
            if (index == null)
            {
                _index = FileIndex.UP; // null index means assumed 0 (UP)
                if (!string.IsNullOrEmpty(tokens[2]))
                {
                    // A numeric index such as "3" parses as enum value 3 whether or not a
                    // FileIndex member is named for it.
                    if (!Enum.TryParse(tokens[2], out _index))
                    {
                        debugMessage = Compiler.ERROR(tokens[2] + " is not a valid Index!");
                        return false;
                    }
                }
            }
            else
            {
                _index = (FileIndex)index.Value;
            }

            FileAttribute _attribute = FileAttribute.None;
            uint _bitmask = 0;

            // check if tag provided attributes and bitmask
            if (attribute != null || bitmask != null)
            {
                if (attribute != null)
                {
                    _attribute = attribute.Value;
                }

                if (bitmask != null)
                {
                    _bitmask = bitmask.Value;
                }
            }
            else if (!string.IsNullOrEmpty(tokens[3]))
            {
                // if not try and convert attribute (could be null)
                Boolean isAttr = Enum.TryParse(tokens[3], out _attribute);
                // A numeric token such as "5" parses as attribute 5, and a token naming a member,
                // such as "B1", becomes that attribute. Only text that is neither a member name
                // nor a number reaches the bitmask branch.
                if (!isAttr)
                {
                    // The failed parse left the attribute at 0 (BIT0); a bitmask has none.
                    _attribute = FileAttribute.None;
                    // if not attribute, is it bitmask?
                    char bitType = char.ToLowerInvariant(tokens[3][0]);
                    // The token was upper-cased, so lowering its first character lets the B and H
                    // prefixes match. Example: "B101" gives bitmask 5 and "H1F" gives 31.
                    switch (bitType)
                    {
                        case 'b':
                            // Bad binary digits or an overflow leave the bitmask at 0 instead of
                            // failing the parse.
                            try { _bitmask = Convert.ToUInt32(tokens[3].Substring(1), 2); } catch (Exception) { _bitmask = 0; }
                            break;
                        case 'h':
                            // A failed hex parse, including a bare "H", also leaves 0 because
                            // TryParse zeroes its out value.
                            uint.TryParse(tokens[3].AsSpan(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _bitmask);
                            break;
                        default:
                            debugMessage = Compiler.ERROR(tokens[3] + " is not a valid Attribute!");
                            return false;
                    }
                }
            }

            fileAddress = new LogicalAddress(address, scope, type, (byte)_index, _attribute, _bitmask);

            // Validate runs on the built object, so text that splits cleanly can still fail here;
            // fileAddress is reset so a false return never comes with an instance.
            if (!fileAddress.Validate(out debugMessage))
            {
                fileAddress = null;
                return false;
            }

            return true;
        }
        /// <summary>
        /// On bit files, FULL means a whole word (int) and anything else a single bit (bool). On
        /// word files, a bitmask or a bit attribute gives bool, B0 to B3 give byte, and None or
        /// FULL give int. Any other type or attribute yields null.
        /// </summary>
        public Type? GetCompileType()
        {
            switch (Type)
            {
                case FileType.FLT:
                    return typeof(float);
                case FileType.BIN:
                case FileType.GBIN:
                case FileType.CB:
                case FileType.IN:
                case FileType.OUT:
                    return Attribute == FileAttribute.FULL ? typeof(int) : typeof(bool);
                case FileType.XLK:
                    return typeof(bool);
                case FileType.REG:
                case FileType.GREG:
                case FileType.CW:
                case FileType.STAT:
                case FileType.INEX:
                case FileType.OUTEX:
                    if (Bitmask > 0)
                    {
                        return typeof(bool);
                    }
                    else
                    {
                        switch (Attribute)
                        {
                            case < FileAttribute.None: // bits 0 - 31
                                return typeof(bool);
                            case FileAttribute.None:
                                return typeof(int);
                            case FileAttribute.B0 or FileAttribute.B1 or FileAttribute.B2 or FileAttribute.B3:
                                return typeof(byte);
                            case FileAttribute.FULL:
                                return typeof(int);
                            default:
                                return null;
                        }
                    }
                case FileType.TC:
                    switch (Attribute)
                    {
                        // This range test relies on DN through EN being contiguous in
                        // FileAttribute.
                        case >= FileAttribute.DN and <= FileAttribute.EN:
                            return typeof(bool);
                        case FileAttribute.AC or FileAttribute.PR:
                            return typeof(int);
                        default:
                            return null;
                    }
                default:
                    return null;
            }
        }
        /// <summary>
        /// Each check assigns errorMessage on its own, so when several fail, the message of the
        /// last one is returned. Example: an IN address that fails both scope checks reports the
        /// scope-prefix message.
        /// </summary>
        public bool Validate([NotNullWhen(returnValue: false)] out DebugMessage? errorMessage)
        {
            // you can use Nullable.HasValue to determine if there is an error
            errorMessage = null;

            switch (Type)
            {
                case FileType.BIN:
                    if (Scope.IsSlaveScope)
                    {
                        errorMessage = Compiler.ERROR(ToString(), Type.ToString() + " is invalid for slave scopes");
                    }
                    break;
                case FileType.STAT:
                case FileType.IN:
                case FileType.OUT:
                case FileType.INEX:
                case FileType.OUTEX:
                    if (!Scope.IsSlaveScope)
                    {
                        errorMessage = Compiler.ERROR(ToString(), Type.ToString() + " is invalid for non-slave scopes");
                    }
                    if (Scope.IsImplicit)
                    {
                        errorMessage = Compiler.ERROR(ToString(), $"{Type} requires a scope prefix, IE: E1-{Type}:{Index}");
                    }
                    break;
                case FileType.GBIN:
                case FileType.CB:
                    if (Scope.IsSlaveScope)
                    {
                        errorMessage = Compiler.ERROR(ToString(), Type.ToString() + " is invalid for slave scopes");
                    }
                    break;
                case FileType.REG:
                case FileType.TC_PR:
                case FileType.TC_AC:
                case FileType.GREG:
                case FileType.CW:
                    // Any attribute ordered after B3 in FileAttribute is rejected.
                    if (Attribute > FileAttribute.B3)
                    {
                        errorMessage = Compiler.ERROR(ToString(), Type.ToString() + " Attribute not one of valid choices: 0 - 31, B0, B1, B2, or B3");
                    }
                    if (Scope.IsSlaveScope)
                    {
                        errorMessage = Compiler.ERROR(ToString(), Type.ToString() + " is invalid for slave scopes");
                    }
                    break;
                case FileType.FLT:
                    if (Attribute != FileAttribute.None)
                    {
                        errorMessage = Compiler.ERROR(ToString(), "Float types do not have Attributes");
                    }
                    if (Scope.IsSlaveScope)
                    {
                        errorMessage = Compiler.ERROR(ToString(), Type.ToString() + " is invalid for slave scopes");
                    }
                    break;
                case FileType.TC:
                    // None is excluded by name, so a plain TC address with no attribute passes.
                    if (Attribute > FileAttribute.PR && Attribute != FileAttribute.None)
                    {
                        errorMessage = Compiler.ERROR(ToString(), "Only Attributes EN, TM, DN, AC, PR, and 0-31 are valid for " + Type.ToString());
                    }
                    if (Scope.IsSlaveScope)
                    {
                        errorMessage = Compiler.ERROR(ToString(), Type.ToString() + " is invalid for slave scopes");
                    }
                    break;
                case FileType.XLK:
                    // Interlock channels are limited to indexes 0 to 15.
                    if (Index > 15)
                    {
                        errorMessage = Compiler.ERROR(ToString(), "Invalid Interlock Channel");
                    }
                    if (Attribute != FileAttribute.None)
                    {
                        if (Attribute < FileAttribute.IN || Attribute > FileAttribute.OMSG5)
                        {
                            errorMessage = Compiler.ERROR(ToString(), "Only Attributes IN, OUT, IMSG, OMSG, IMSG(1-5) and OMSG(1-5) are valid for " + Type.ToString());
                        }
                    }

                    if (Scope.IsSlaveScope)
                    {
                        errorMessage = Compiler.ERROR(ToString(), Type.ToString() + " is invalid for slave scopes");
                    }
                    break;
                // Any file type without a case here is rejected outright.
                default:
                    errorMessage = Compiler.ERROR(ToString(), "Address is invalid");
                    break;
            }

            return !errorMessage.HasValue;
        }

        /// <summary>
        /// Hashing and equality use the same five fields and leave out RawAddress. So "REG:3.B101"
        /// and "REG:3.H5" both carry bitmask 5, are equal and hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(Scope, Type, Index, Attribute, Bitmask);
        }
        public bool Equals(LogicalAddress? other)
        {
            if (other != null && other.Scope.Equals(Scope) && other.Type == Type && other.Index == Index && other.Attribute == Attribute && other.Bitmask == Bitmask)
                return true;
            return false;
        }
        public override bool Equals(object? obj)
        {
            LogicalAddress? q2 = obj as LogicalAddress;
            return q2 != null && Equals(q2);
        }
        /// <summary>
        /// Two nulls are equal, and a null is never equal to a non-null.
        /// </summary>
        public static bool operator ==(LogicalAddress? lhs, LogicalAddress? rhs)
        {
            if (lhs is not null)
                return lhs.Equals(rhs);

            return rhs is null;
        }
        public static bool operator !=(LogicalAddress? lhs, LogicalAddress? rhs)
        {
            return !(lhs == rhs);
        }
        /// <summary>
        /// Ordering goes by type first, then scope, index, attribute and bitmask, so sorting groups
        /// addresses by file type; a null other sorts before this one.
        /// </summary>
        public int CompareTo(LogicalAddress? other)
        {
            if (other is null)
            {
                return 1;
            }
            if (Type != other.Type)
            {
                return Type.CompareTo(other.Type);
            }
            if (!Scope.Equals(other.Scope))
            {
                return Scope.CompareTo(other.Scope);
            }
            if (Index != other.Index)
            {
                return Index.CompareTo(other.Index);
            }
            if (Attribute != other.Attribute)
            {
                return Attribute.CompareTo(other.Attribute);
            }
            return Bitmask.CompareTo(other.Bitmask);
        }

        /// <summary>
        /// Implicit and Instance scopes get no prefix. A bitmask takes precedence over an attribute
        /// and is written in binary, and the index is written as a number. Example: a scope
        /// printing as E1, REG, index 3 and bitmask 5 give "E1-REG:3.b101", which TryParse reads
        /// back as the same bitmask.
        /// </summary>
        public string ReconstructAddress()
        {
            // For the other scope kinds, the scope's own ToString supplies the prefix.
            string scopeRemote = Scope.Type == ScopeType.Implicit || Scope.Type == ScopeType.Instance ? "" : $"{Scope}-";
            string attr = Bitmask != 0 ? $".b{Convert.ToString(Bitmask, 2)}" : (Attribute != FileAttribute.None ? "." + Attribute.ToString() : "");
            return $"{scopeRemote}{Type}:{Index}{attr}";
        }
        public override string ToString()
        {
            return RawAddress;
        }
    }
}
