/*
 * Turns ladder addresses into source-text snippets that read or write device data. Each
 * PhysicalAddress subclass wraps the scope expression from CompileScope in a getter or setter call
 * and reports the value type it stands for through GetCompileType. BitMaskAddress expands a mask
 * into one call per set bit. XMLAddressTag maps an AddressTag with nullable fields to XML
 * attributes, pairing each optional value with a Specified flag so a missing field stays missing
 * in both directions.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
namespace MelsaVio.Ladder
{
    public abstract class PhysicalAddress : IReadable, IWriteable
    {
        public required FileScope Scope { get; init; }
        public required FileType Type { get; init; }
        public required byte Index { get; set; }

        /// <summary>
        /// Builds the scope expression that every read and write snippet begins with. For example,
        /// a placeholder ASI scope with ID 18 gives "InstDEV(ASIOffset + 2, ft" followed by the
        /// type name, while an Implicit scope gives only the bare type name.
        /// </summary>
        public string CompileScope()
        {
            // Placeholder scopes are checked before the plain scope types, so a placeholder never
            // reaches the direct JALDANIX, ASI or ECAT forms.
            if (Scope.SubType == ScopeSubType.LadderPlaceholder)
            {
                string offset = Scope.Type switch
                {
                    ScopeType.JALDANIX => "JALDANIXOffset + ",
                    ScopeType.ASI => "ASIOffset + ",
                    ScopeType.ECAT => "ECATOffset + ",
                    _ => ""
                };
                // A scope type outside JALDANIX, ASI and ECAT gets no offset, leaving only the ID
                // modulo 16.
                return $"InstDEV({offset}{Scope.ID % 16}, ft{Type})";
            }

            // An unrecognised scope type does not throw. It returns text that starts with // and
            // names the scope ID, the scope type and the Index, and that text stands in for the
            // scope expression.
            return Scope.Type switch
            {
                ScopeType.Implicit => $"{Type}",
                ScopeType.JALDANIX => $"JALDANIX({Scope.ID}, ft{Type})",
                ScopeType.ASI => $"ASI({Scope.ID}, ft{Type})",
                ScopeType.ECAT => $"ECAT({Scope.ID}, ft{Type})",
                _ => $"//ScopeType Error, Scope: {Scope.ID}, ScopeType: {Scope.Type}, Index: {Index}"
            };
        }
        public abstract string CompileRead();

        public abstract string CompileWrite(string writeData);

        public abstract System.Type GetCompileType();
    }

    /// <summary>
    /// Address that carries no value. Both compile methods return null and the compile type is
    /// void, so callers get null instead of a snippet.
    /// </summary>
    public class VoidAddress : PhysicalAddress
    {
        public override System.Type GetCompileType() => typeof(void);

        public override string? CompileRead()
        {
            return null;
        }
        public override string CompileWrite(string writeData)
        {
            return null;
        }
    }

    public class BoolAddress : PhysicalAddress
    {
        /// <summary>
        /// Bit position passed to GetBool and SetBool after Index.
        /// </summary>
        public required byte BitIndex { get; init; } 

        public override System.Type GetCompileType() => typeof(bool);

        public override string CompileRead()
        {
            return $"GetBool({CompileScope()}, {Index}, {BitIndex})";
        }

        public override string CompileWrite(string writeData)
        {
            // A null writeData gives a null snippet rather than a setter call with an empty
            // argument.
            if (writeData == null)
                return null;
            return $"SetBool({CompileScope()}, {Index}, {BitIndex}, {writeData})";
        }
    }

    public class BitMaskAddress : PhysicalAddress
    {
        public required uint BitMask { get; init; } 

        public override System.Type GetCompileType() => typeof(bool);

        /// <summary>
        /// Builds one GetBool per set bit and joins them with ||, so the read is true if any masked
        /// bit is set. For example, BitMask 0b101 with scope S and Index 3 gives "(GetBool(S, 3, 0)
        /// || GetBool(S, 3, 2))". A mask of 0 gives "()".
        /// </summary>
        public override string CompileRead()
        {
            List<string> reads = new();

            var scope = CompileScope();
            uint bitMask = BitMask;
            uint start = 0;
            // Shifts the mask right while start counts the bit position. The loop stops once no
            // set bits remain, so it runs at most 32 times.
            while (bitMask > 0)
            {
                if ((bitMask & 0b1) != 0)
                {
                    reads.Add($"GetBool({scope}, {Index}, {start})");
                }
                bitMask >>= 1;
                start++;
            }
            return $"({string.Join(" || ", reads)})";
        }

        public override string CompileWrite(string writeData)
        {
            if (writeData == null)
                return null;

            List<string> writes = new();

            var scope = CompileScope();
            uint bitMask = BitMask;
            uint start = 0;
            while (bitMask > 0)
            {
                if ((bitMask & 0b1) != 0)
                {
                    writes.Add($"SetBool({scope}, {Index}, {start}, temp);");
                }
                bitMask >>= 1;
                start++;
            }
            // Emits a braced block that assigns writeData to temp once and then sets each masked
            // bit from temp. The write expression is evaluated a single time however many bits the
            // mask has. temp is not declared in this snippet.
            return $"{{\n" +
                   $"\t\ttemp = {writeData};\n" +
                   $"\t\t{string.Join("\n\t\t", writes)}\n" +
                   $"\t}}";
        }
    }

    public class ByteAddress : PhysicalAddress
    {
        public required byte ByteIndex { get; init; }

        public override System.Type GetCompileType() => typeof(byte);

        public override string CompileRead()
        {
            return $"GetByte({CompileScope()}, {Index}, {ByteIndex})";
        }

        public override string CompileWrite(string writeData)
        {
            if (writeData == null)
                return null;
            return $"SetByte({CompileScope()}, {Index}, {ByteIndex}, {writeData})";
        }
    }

    public class FloatAddress : PhysicalAddress
    {
        public override System.Type GetCompileType() => typeof(float);

        public override string CompileRead()
        {
            return $"GetFloat({CompileScope()},  {Index})";
        }

        public override string? CompileWrite(string writeData)
        {
            if (writeData == null)
                return null;
            return $"SetFloat({CompileScope()}, {Index}, {writeData})";
        }
    }

    public class IntAddress : PhysicalAddress
    {
        public override System.Type GetCompileType() => typeof(int);

        public override string CompileRead()
        {
            return $"GetInt({CompileScope()}, {Index})";
        }

        public override string CompileWrite(string writeData)
        {
            if (writeData == null)
                return null;
            // The emitted (int) cast converts writeData to int inside the generated code.
            return $"SetInt({CompileScope()}, {Index}, (int){writeData})";
        }
    }

    /// <summary>
    /// XML form of an AddressTag, converted in both directions.
    /// </summary>
    public class XMLAddressTag : IXMLFormat<AddressTag>, IXMLObject
    {
        public XMLAddressTag()
        {
        }

        public XMLAddressTag(AddressTag addressTag)
        {
            ConvertToXML(addressTag);
        }

        [XmlAttribute("Text")]
        public string? SearchText { get; set; }

        /// <summary>
        /// XmlSerializer writes each attribute only when its matching Specified flag is true, and
        /// sets that flag when it reads the attribute.
        /// </summary>
        [XmlAttribute("Type")]
        public FileType Type { get; set; }
        [XmlIgnore]
        public bool TypeSpecified { get; set; }
        [XmlAttribute("Index")]
        public byte Index { get; set; }
        [XmlIgnore]
        public bool IndexSpecified { get; set; }
        [XmlAttribute("Attr")]
        public FileAttribute Attribute { get; set; }
        [XmlIgnore]
        public bool AttributeSpecified { get; set; }
        [XmlAttribute("Bitmask")]
        public uint Bitmask { get; set; }
        [XmlIgnore]
        public bool BitmaskSpecified { get; set; }

        /// <summary>
        /// Returns false with a null tag when the Text attribute is absent. Otherwise each optional
        /// field becomes null unless its Specified flag is set.
        /// </summary>
        public bool ConvertFromXML([System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out AddressTag? obj)
        {
            if (SearchText == null)
            {
                obj = null;
                return false;
            }

            obj = new AddressTag()
            {
                SearchText = SearchText,
                Type = TypeSpecified ? Type : null,
                Index = IndexSpecified ? Index : null,
                Attribute = AttributeSpecified? Attribute : null,
                Bitmask = BitmaskSpecified ? Bitmask : null,
            };
            return true;
        }

        /// <summary>
        /// A null field is stored as its default value with its flag cleared. For example, a null
        /// Index becomes Index 0 with IndexSpecified false, so the Index attribute is left out.
        /// </summary>
        public bool ConvertToXML(AddressTag obj)
        {
            SearchText = obj.SearchText;
            Type = obj.Type.GetValueOrDefault();
            TypeSpecified = obj.Type.HasValue;
            Index = obj.Index.GetValueOrDefault();
            IndexSpecified = obj.Index.HasValue;
            Attribute = obj.Attribute.GetValueOrDefault();
            AttributeSpecified = obj.Attribute.HasValue;
            Bitmask = obj.Bitmask.GetValueOrDefault();
            BitmaskSpecified = obj.Bitmask.HasValue;
            return true;
        }

        /// <summary>
        /// Compares each value together with its flag, so tags with equal default values but
        /// different flags are not equal.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return obj is XMLAddressTag other && SearchText == other.SearchText &&
                   Type == other.Type && TypeSpecified == other.TypeSpecified &&
                   Index == other.Index && IndexSpecified == other.IndexSpecified &&
                   Attribute == other.Attribute && AttributeSpecified == other.AttributeSpecified &&
                   Bitmask == other.Bitmask && BitmaskSpecified == other.BitmaskSpecified;
        }
    }
}
