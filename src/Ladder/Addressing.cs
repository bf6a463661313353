using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Ladder
{
	/// <summary>
	/// A <see cref="FileAddress"/> is the most basic datatype. It references a region of memory.
	/// </summary>
	public class FileAddress : IEquatable<FileAddress>, IComparable<FileAddress>, IReadable, ILadderValue, IWriteable
	{
		#region Properties
		/// <summary>
		/// This indicates where memory is stored, ranging from local instances to the DataStore outside of any instance.
		/// <para/>Each element of the enum corresponds to a different instruction for reading and writing addresses, but they all work the same under the hood.
		/// </summary>
		public required FileScope Scope { get; init; }
		/// <summary>
		/// This indicates what memory is being accessed.
		/// </summary>
		public required FileType Type { get; init; }
		/// <summary>
		/// All address types are based around a 32-byte indexing scheme.
		/// <code>
		/// File:Index.FullAttribute
		/// - IN:0.0 == row 1, bit 0
		/// - IN:0.31 == row 1, bit 31
		/// - STAT:0 == row 1
		/// - IN:1.1 == row 33, bit 1
		/// - IN:3.0 == row 97, bit 0
		/// </code>
		/// </summary>
		public byte Index { get; init; }
		/// <summary>
		/// Each memory address has sub-addresses that can be used to access a specific byte or bit of memory.
		/// <code>
		/// File:Index.Attribute
		/// - IN:0.0 == row 1, bit 0
		/// - IN:0.31 == row 1, bit 31
		/// - STAT:0 == row 1
		/// - IN:1.1 == row 33, bit 1
		/// - IN:3.0 == row 97, bit 0
		/// </code>
		/// </summary>
		public FileAttribute Attribute { get; init; } = FileAttribute.None;
		#endregion

		#region Property Resolution 

		/// <summary>
		/// Init constructor that does not set properties. Probably only useful for deserialization.
		/// </summary>
		public FileAddress() { }

		/// <summary>
		/// This being a constructor with only scope and type means that it is handled internally to remove the need to have safety checks everywhere if we are initializing using strings from the scripter/user.
		/// <para/> This should never be used as a = operator downcast from string.
		/// </summary>
		[SetsRequiredMembers]
		public FileAddress(FileScope scope, FileType type) { Scope = scope; Type = type; }

		/// <summary>
		/// not for general usage as safety not guaranteed. Use Address.TryParse instead.
		/// </summary>
		[SetsRequiredMembers]
		public FileAddress(FileScope scope, FileType type, byte index, FileAttribute attribute = FileAttribute.None) { Scope = scope; Type = type; Index = index; Attribute = attribute; }

		/// <summary>
		/// Ladder global and CB addresses are treated as if they are in scope "0" by default, so special checking can be done
		/// </summary>
		public bool RequiresScopeMapping => Address.GlobalFiles.Contains(Type) || !Scope.IsImplicit
			? Scope.IsSlaveMapping
			: true;

		/// <summary>
		/// Attempts to convert a <see cref="FileType"/> to another <see cref="FileAddress"/> type if such a representation exists.
		/// </summary>
		public static bool DoTypeMapping(FileScope scope, FileType type, byte index, FileAttribute attribute, [NotNullWhen(true)] out FileAddress? address)
		{
			// Bit-addressed types take a flat bit number and split it into a 32-bit row and a bit.
			// For example, 33 becomes Index 1 and Attribute 1. Because index is a byte, the
			// highest row reachable this way is 255 / 32 = 7. FULL maps to attribute 32, which
			// marks a whole-row access.
			switch (type)
			{
				case FileType.BIN:
				case FileType.GBIN:
				case FileType.CB:
				case FileType.IN:
				case FileType.OUT:
					address = new FileAddress(scope, type)
					{
						Index = (byte)(index / 32),
						Attribute = (FileAttribute)(byte)(attribute == FileAttribute.FULL ? 32 : index % 32),
					};
					return true;
				// STAT always has Index 0, whatever index was given, and keeps the attribute
				// as-is.
				case FileType.STAT:
					address = new FileAddress(scope, type, 0, attribute);
					return true;
				// Interlocks keep Index 0 and pack the number and direction into Attribute.
				// Numbers 0-15 are IN and 16-31 are OUT. For example, index 5 with OUT gives 21,
				// and index 21 with IN also gives 5 because of the modulo.
				case FileType.XLK:
					address = new FileAddress(scope, type)
					{
						Attribute = (FileAttribute)(byte)(index % 16 + (attribute == FileAttribute.OUT ? 16 : 0)),
					};
					return true;
				case FileType.REG:
				case FileType.FLT:
				case FileType.TC_PR:
				case FileType.TC_AC:
				case FileType.GREG:
				case FileType.CW:
				case FileType.INEX:
				case FileType.OUTEX:
					address = new FileAddress(scope, type, index, attribute);
					return true;
				// TC with AC or PR is retyped to TC_AC or TC_PR with no attribute. Attributes of
				// 40 or more are shifted down by 40, so 41 is stored as 1.
				case FileType.TC:
					var tcAddress = new FileAddress()
					{
						Scope = scope,
						Index = index,
						Type = attribute switch
						{
							FileAttribute.AC => FileType.TC_AC,
							FileAttribute.PR => FileType.TC_PR,
							_ => FileType.TC,
						},
						Attribute = attribute switch
						{
							FileAttribute.PR or FileAttribute.AC => FileAttribute.None,
							_ => (byte)attribute >= 40 ? (FileAttribute)((byte)attribute - 40) : attribute,
						},
					};
					address = tcAddress;
					return true;
			}

			// Unmapped types, including Exception, make parsing fail rather than produce an
			// address.
			address = null;
			return false;
		}



		/// <summary>
		/// This is the inverse of DoTypeMapping for printing. Index 1 with Attribute 1 on IN prints
		/// as "IN:33", and an attribute of 32 or more contributes 0 to the flat number.
		/// </summary>
		private string ReconstructAddress()
		{
			return Type switch
			{
				FileType.BIN or FileType.GBIN or FileType.CB or FileType.IN or FileType.OUT => $"{Scope}{Type}:{Index * 32 + ((byte)Attribute >= 32 ? 0 : (byte)Attribute)}{((byte)Attribute >= 32 ? ".FULL" : "")}",
				FileType.STAT => $"{Scope}{Type}.{Attribute}",
				FileType.XLK => $"{Scope}{Type}:{(byte)Attribute % 16}.{((byte)Attribute < 16 ? FileAttribute.IN : FileAttribute.OUT)}",
				_ => $"{Scope}{Type}:{Index}{(Attribute == FileAttribute.None ? "" : "." + Attribute.ToString())}",
			};
		}

		/// <summary>
		/// Are the theoretical permutations for parsing file paths mind-numbing?
		/// <para/>Who cares! So long as the parse finalizes a <see cref="FileAddress"/> type conversion at the end so it's all literal bits and bytes.
		/// </summary>
		public static bool TryParse(string address, [NotNullWhen(true)] out FileAddress? fileAddress)
			=> TryParse(address, null, out fileAddress);

		public static bool TryParse(string address, TagDB? tagDB, [NotNullWhen(true)] out FileAddress? fileAddress)
		{
			// Uppercasing happens before any parsing, so enum names, tag search text and scope
			// text are all matched in uppercase.
			address = address.Trim().ToUpper();
			fileAddress = null;
			if (string.IsNullOrEmpty(address))
				return false;


			// The slots are 0 for scope, 1 for type, 2 for index and 3 for attribute. Slots 1-3
			// are handed to the tag database, so this layout must stay fixed.
			string[] data = new string[4];

			// Split Path and Attribute
			var dotSplit = address.Split('.');
			// The attribute is split off first, so "0-IN:33.FULL" has ".FULL" removed before the
			// colon and dash are looked at. More than one dot is rejected.
			switch (dotSplit.Length)
			{
				case 1:
					break;
				case 2:
					data[3] = dotSplit[1];
					dotSplit = [dotSplit[0]];
					break;
				default:
					return false;
			}

			// Split Path and Index
			var colonSplit = dotSplit[0].Split(':');
			switch (colonSplit.Length)
			{
				case 1:
					// With no colon the index text is "0", so "STAT.x" and "STAT:0.x" parse the
					// same.
					data[2] = "0"; // implicit index is 0
					break;
				case 2:
					data[2] = colonSplit[1];
					colonSplit = [colonSplit[0]];
					break;
				default:
					return false;
			}

			// Split Scope and Type
			var dashSplit = colonSplit[0].Split('-');
			switch (dashSplit.Length)
			{
				case 1:
					// With no dash the scope text is empty, which FileScope.TryParse must accept
					// for the implicit scope.
					data[0] = "";
					data[1] = dashSplit[0];
					break;
				case 2:
					data[0] = dashSplit[0];
					data[1] = dashSplit[1];
					break;
				default:
					return false;
			}

			// Step 1: Parse Scope since thats required to get context for potential tag evaluations and type coersions
			if (!FileScope.TryParse(data[0], out var scope))
				return false;


			// Step 2: Evalutate tag database if one was provided and mutate parameters accordingly. They parameters start as null, but we can insert smart-blanks when forming the name, thats how the scoping works.
			FileType? tagType = null;
			byte? tagIndex = null;
			FileAttribute? tagAttribute = null;
			// Scope is parsed before the tags are consulted, because the tag lookup receives it.
			// An overlap between tags fails the whole parse.
			if (tagDB != null && !tagDB.Evaluate(data.AsSpan(1), scope, out tagType, out tagIndex, out tagAttribute))
				return false;


			// Step 3: Parse Type, use default if not found and tag not available
			FileType type;
			if (tagType is null)
			{
				if (!Enum.TryParse(data[1], out type))
					return false;
			}
			else type = tagType.Value;


			// Step 4: Parse Index, use default if not found and tag not available
			FileIndex index;
			// Enum.TryParse also accepts numeric text, so "33" parses even when FileIndex has no
			// member with that name.
			if (tagIndex is null)
			{
				index = FileIndex.UP;
				// The FileIndex.UP default applies only when the index text is empty, which cannot
				// happen through the no-colon path because that path sets "0".
				if (!(string.IsNullOrEmpty(data[2]) || Enum.TryParse(data[2], out index)))
					return false;
			}
			else index = (FileIndex)tagIndex;


			// Step 5: Parse Attribute, use default if not found and tag not available
			FileAttribute attribute;
			if (tagAttribute is null)
			{
				attribute = FileAttribute.None;
				if (!(string.IsNullOrEmpty(data[3]) || Enum.TryParse(data[3], out attribute)))
					return false;
			}
			else attribute = (FileAttribute)tagAttribute;

			// Step 6: Forward off to type-coercion, it'll tell us when the data is already pointing at "raw physical memory", and it'll remap when the address is "virtualized"
			return DoTypeMapping(scope, type, (byte)index, attribute, out fileAddress);
		}

		/// <summary>
		/// Invalid address, but guaranteed to wipe all memory
		/// </summary>
		public static FileAddress Exception { get; } = new FileAddress() { Scope = FileScope.Implicit, Type = FileType.Exception, Index = 255, Attribute = FileAttribute.None };

		public bool Valid => Type != FileType.Exception;

		/// <summary>
		/// Checks for various potential issues with the address.
		/// </summary>
		public bool Validate(out string? error)
		{
			error = null;

			// Each check overwrites error, so when several checks fail only the last message is
			// kept.
			switch (Type)
			{
				case FileType.BIN:
					if (Scope.IsSlaveScope) error = Compiler.ERROR(ToString(), Type.ToString() + " is invalid for slave scopes");
					break;
				case FileType.STAT:
				case FileType.IN:
				case FileType.OUT:
				case FileType.INEX:
				case FileType.OUTEX:
					if (!Scope.IsSlaveScope) error = Compiler.ERROR(ToString(), Type.ToString() + " is invalid for non-slave scopes");
					if (Scope.IsImplicit) error = Compiler.ERROR(ToString(), $"{Type} requires a scope prefix, IE: 0-{Type}:{Index}");
					break;
				case FileType.GBIN:
				case FileType.CB:
					if (Scope.IsSlaveScope) error = Compiler.ERROR(ToString(), Type.ToString() + " is invalid for slave scopes");
					break;
				case FileType.REG:
				case FileType.TC_PR:
				case FileType.TC_AC:
				case FileType.GREG:
				case FileType.CW:
					if (Attribute != FileAttribute.None && (byte)Attribute > 31) error = Compiler.ERROR(ToString(), Type.ToString() + " Bits can only be numbered 0 - 31");
					if (Scope.IsSlaveScope) error = Compiler.ERROR(ToString(), Type.ToString() + " is invalid for slave scopes");
					break;
				case FileType.FLT:
					if (Attribute != FileAttribute.None) error = Compiler.ERROR(ToString(), "Float registers do not have Attributes");
					if (Scope.IsSlaveScope) error = Compiler.ERROR(ToString(), Type.ToString() + " is invalid for slave scopes");
					break;
				case FileType.TC:
					if ((byte)Attribute > 42 && Attribute != FileAttribute.None) error = Compiler.ERROR(ToString(), "Only Attributes EN, TM, DN, AC, PR, and 0-31 are valid for " + Type.ToString());
					if (Scope.IsSlaveScope) error = Compiler.ERROR(ToString(), Type.ToString() + " is invalid for slave scopes");
					break;
				case FileType.XLK:
					// The interlock index limit is rounded up to whole groups of 16. For example,
					// 20 instances allow an index up to (20 + 15) / 16 = 2.
					if (Index > (Device.Platform.Current.SyncedProperties.maxInstances + 15) / 16) error = Compiler.ERROR(ToString(), "Invalid Interlock index");
					if ((byte)Attribute > 32) error = Compiler.ERROR(ToString(), "Only Attributes IN and OUT are valid for " + Type.ToString());
					if (Scope.IsSlaveScope) error = Compiler.ERROR(ToString(), Type.ToString() + " is invalid for slave scopes");
					break;
				default:
					error = Compiler.ERROR("'" + ToString() + "' Address is invalid");
					break;
			}

			return !string.IsNullOrEmpty(error);
		}

		#endregion

		#region Object Overrides and Comparability

		/// <summary>
		/// The hash covers the same four fields that Equals compares, so equal addresses always
		/// hash alike.
		/// </summary>
		public override int GetHashCode() => HashCode.Combine(Scope, Type, Index, Attribute);

		public bool Equals(FileAddress? other) => other is not null
			? other.Scope.Equals(Scope) && other.Type == Type && other.Index == Index && other.Attribute == Attribute
			: false;

		public override bool Equals(object? obj) => obj is FileAddress f && Equals(f);

		/// <summary>
		/// Sorting groups addresses by type first, then by scope, index and attribute. A null
		/// address sorts before any address.
		/// </summary>
		public int CompareTo(FileAddress? other)
			=> other == null
				? 1
				: Type != other.Type
					? Type.CompareTo(other.Type)
					: !Scope.Equals(other.Scope)
						? Scope.CompareTo(other.Scope)
						: Index != other.Index
							? Index.CompareTo(other.Index)
							: Attribute.CompareTo(other.Attribute);

		public override string ToString() => ReconstructAddress();

		#endregion

		#region ILadderValue Interface

		/// <summary>
		/// Attributes below 32 select a single bit and compile as bool. Attribute 32 (FULL) and
		/// above compile as the whole int row.
		/// </summary>
		public Type? GetCompileType()
			=> Type switch
			{
				FileType.FLT => typeof(float),
				FileType.BIN or
				FileType.REG or
				FileType.TC or
				FileType.TC_PR or
				FileType.TC_AC or
				FileType.XLK or
				FileType.GBIN or
				FileType.GREG or
				FileType.CB or
				FileType.CW or
				FileType.STAT or
				FileType.IN or
				FileType.OUT or
				FileType.INEX or
				FileType.OUTEX =>
					(byte)Attribute < 32
						? typeof(bool)
						: typeof(int),
				_ => null,
			};

		/// <summary>
		/// InstDev scopes use only the low four bits of the ID, so IDs 3 and 19 emit the same
		/// address.
		/// </summary>
		private string CompileAddr()
			=> Scope.Type switch
			{
				ScopeType.Implicit => $"{Type}, {Index}",
				ScopeType.InstDev => $"InstDEV({Scope.ID % 16}, ft{Type}), {Index}",
				ScopeType.JALDANIX => $"JALDANIX({Scope.ID}, ft{Type}), {Index}",
				ScopeType.ASI => $"ASI({Scope.ID}, ft{Type}), {Index}",
				ScopeType.ECAT => $"ECAT({Scope.ID}, ft{Type}), {Index}",
				_ => $"//ScopeType Error, Scope: {Scope.ID}, ScopeType: {Scope.Type}, Index: {Index}, Attribute: {(byte)Attribute}",
			};

		public string? CompileRead()
		{
			var location = CompileAddr();
			return System.Type.GetTypeCode(GetCompileType()) switch
			{
				TypeCode.Boolean => $"GetBool({location}, {(byte)Attribute})",
				TypeCode.Int32 => $"GetInt({location})",
				TypeCode.Single => $"GetFloat({location})",
				_ => null,
			};
		}
		/// <summary>
		/// A null writeData yields an empty string instead of a write call.
		/// </summary>
		public string CompileWrite(string? writeData)
		{
			if (writeData == null)
				return "";

			switch (Type)
			{
				// On timers, only the preset accepts writes; every other TC attribute produces no
				// write.
				case FileType.TC:
					return Attribute == FileAttribute.PR
						? $"SetReg({CompileAddr()}, {writeData})"
						: "";
				// Inputs are read-only, so writes to them compile to nothing.
				case FileType.IN:
				case FileType.INEX:
					return "";
			}

			var type = GetCompileType();
			if (type == typeof(bool))
				return $"SetBool({CompileAddr()}, {(byte)Attribute}, {writeData})";
			else if (type == typeof(int))
				return $"SetInt({CompileAddr()}, (int){writeData})";
			else if (type == typeof(float))
				return $"SetFloat({CompileAddr()}, {writeData})";

			return "";
		}

		/// <summary>
		/// The conversion copies scope, type and index only. Monitor addresses lose the bit or
		/// attribute.
		/// </summary>
		public static implicit operator MonitorAddress(FileAddress address)
			=> new()
			{
				Scope = address.Scope,
				Type = address.Type,
				Index = address.Index,
			};
		#endregion
	}

	/// <summary>
	/// Maps a textual representation of an address to an explicit <see cref="FileAddress"/>, at least partially.
	/// </summary>
	public class AddressTag : IEquatable<AddressTag>
	{
		[SetsRequiredMembers]
		public AddressTag()
			=> SearchText = "";

		public required string SearchText { get; set; }
		public FileType? Type { get; set; }
		public byte? Index { get; set; }
		public FileAttribute? Attribute { get; set; }

		/// <summary>
		/// Identity is the search text alone, so TagDB holds at most one tag per text, and Add
		/// returns false for a second tag with the same text.
		/// </summary>
		public bool Equals(AddressTag? other)
			=> SearchText == other?.SearchText;

		public override int GetHashCode()
			=> HashCode.Combine(SearchText);

		public override string ToString()
			=> $"{SearchText} => {Type?.ToString() ?? " "}:{Index?.ToString() ?? " "}.{Attribute?.ToString() ?? " "}";
	}

	/// <summary>
	/// Converts <see cref="AddressTag"/> to an xml-serializable form.
	/// </summary>
	public class XMLAddressTag : IXMLFormat<AddressTag>
	{
		/// <summary>
		/// Init constructor just sets defaults
		/// </summary>
		public XMLAddressTag()
		{

		}

		/// <summary>
		/// Value constructor just directly converts
		/// </summary>
		public XMLAddressTag(AddressTag addressTag)
		{
			ConvertToXML(addressTag);
		}

		[XmlAttribute("Text")]
		public string? SearchText { get; set; }

		/// <summary>
		/// The paired Specified properties let XmlSerializer omit attributes that are null on the
		/// tag, so a missing field round-trips as null rather than as the enum or byte default.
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

		public bool ConvertFromXML([NotNullWhen(true)] out AddressTag? obj)
		{
			// A tag without text cannot be keyed in TagDB, so it is rejected.
			if (SearchText == null)
			{
				obj = null;
				return false;
			}

			obj = new AddressTag()
			{
				SearchText = SearchText,
				Type = TypeSpecified
					? Type
					: null,
				Index = IndexSpecified
					? Index
					: null,
				Attribute = AttributeSpecified
					? Attribute
					: null,
			};

			return true;
		}

		public bool ConvertToXML(AddressTag obj)
		{
			SearchText = obj.SearchText;
			Type = obj.Type ?? default;
			TypeSpecified = obj.Type != null;
			Index = obj.Index ?? default;
			IndexSpecified = obj.Index != null;
			Attribute = obj.Attribute ?? default;
			AttributeSpecified = obj.Attribute != null;
			return true;
		}
	}

	/// <summary>
	/// Maintains a collection of <see cref="AddressTag"/>, which simplifies lookup for path compilation.
	/// </summary>
	public class TagDB : IEnumerable<AddressTag>
	{
		private HashSet<AddressTag> Tags = [];

		public bool Add(AddressTag tag)
			=> Tags.Add(tag);


		public bool Remove(AddressTag tag)
			=> Tags.Remove(tag);

		public void Clear() => Tags.Clear();

		/// <summary>
		/// Takes a scope, the raw unparsed address parts, the output parameters.
		/// </summary>
		/// <returns>False when tags overlap and parsing cannot be performed.</returns>
		public bool Evaluate(Span<string> addressText, FileScope scope, out FileType? type, out byte? index, out FileAttribute? attribute)
		{
			type = null;
			index = null;
			attribute = null;
			var error = false;

			// Contains compares whole address parts, not substrings, so a tag matches only when it
			// equals the type, index or attribute text exactly. Tags are compared uppercased
			// because the address was uppercased.
			foreach (var tag in Tags)
			{
				// if the tag element is present in the address text, it takes a portion
				if (addressText.Contains(tag.SearchText.ToUpper()))
				{
					// check for overlaps between tag elements and initialized data from higher tags
					if ((type.HasValue && tag.Type.HasValue)
						|| (index.HasValue && tag.Index.HasValue)
						|| (attribute.HasValue && tag.Attribute.HasValue)
					)
						error = true;

					type ??= tag.Type;
					index ??= tag.Index;
					attribute ??= tag.Attribute;
				}
			}

			return !error;
		}

		public IEnumerator<AddressTag> GetEnumerator() => Tags.GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Tags.GetEnumerator();
	}

	/// <summary>
	/// Compilation-related address-related convenience functions.
	/// </summary>
	public static class Address
	{
		/// <inheritdoc cref="FileAddress.TryParse(string, TagDB?, out FileAddress?)"/>
		public static bool TryParse(string addressText, TagDB? tagDB, [NotNullWhen(true)] out IReadable? readable)
		{
			// Constants are tried first, so any text that ConstValue accepts never reaches address
			// parsing.
			if (ConstValue.TryParse(addressText, out var constValue))
			{
				readable = constValue;
				return true;
			}
			else if (FileAddress.TryParse(addressText, tagDB, out var fileAddress))
			{
				readable = fileAddress;
				return true;
			}

			readable = null;
			return false;
		}

		/// <summary>
		/// High-tier comparison to ensure that device limits are not exceeded, ensures the compile will go off without error, so this prevents limits in the compiler.
		/// </summary>
		public static Dictionary<FileType, int> InstanceFiles { get; } = new()
		{
			{ FileType.IN, 4 },
			{ FileType.OUT, 4 },
			{ FileType.BIN, 4 },
			{ FileType.REG, 12 },
			{ FileType.GREG, 0 },
		};

		/// <summary>
		/// Memory types that, when prefixed with "0-", allow remote memory access from within a jaldanix
		/// </summary>
		public static HashSet<FileType> SlaveFiles { get; } = new()
		{
			FileType.IN,
			FileType.OUT,
			FileType.INEX,
			FileType.OUTEX,
		};

		/// <summary>
		/// Exclusive to implicit scope, slave scopes cannot use these files
		/// </summary>
		public static HashSet<FileType> GlobalFiles { get; } = new()
		{
			FileType.GBIN,
			FileType.GREG,
			FileType.CB,
			FileType.CW,
		};
	}

	/// <summary>
	/// Indicates the context being passed to the widget so that something like the scanner will know what to show
	/// </summary>
	public class AddressFilter
	{
		public HashSet<FileType> Types { get; set; } = new();
		public string CategoryName { get; set; } = "";

		public AddressFilter()
		{ }

		public AddressFilter(IEnumerable<FileType> types, string categoryName = "")
		{
			CategoryName = categoryName;
			// A null types argument leaves the set empty, and an empty filter accepts every
			// address.
			if (types is not null)
				Types = new(types);
		}

		public static AddressFilter Empty => new();

		public bool Apply(FileAddress address)
			=> Types.Count == 0
				? true
				: Types.Contains(address.Type);
	}
}
