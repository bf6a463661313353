/*
 * Converts a legacy ladder project into a LadderLibrary by walking programs and then subroutines,
 * rung by rung and contact by contact, copying fields across and rewriting each address string
 * into the new notation. Convert stores the project's tag database in a static field first, so
 * address parsing can substitute tag names. One BuildData instance spans the whole run and carries
 * the ladder being filled plus a table that maps legacy timer/counter numbers to compact TC
 * indexes. Addresses that cannot be converted come back with a trailing "?". Each handled contact
 * registers one address, with its comment, in its ladder's AddressDB.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace MelsaVio.Ladder.XML
{
	public static class LadderConverter
	{
		public static LadderLibrary Convert(Legacy.LegacyProject project){
			//This really only supports Version 1.0.0 to 1.0.0 but thats mostly for testing.
			//I dont expect to support anythings before 1.0.0.
			return LegacyTo100.Convert(project); 
		}

		private static class LegacyTo100
		{
			/// <summary>
			/// ConvertAddress parses the uppercased type text against these names, and only REG,
			/// FLT, BIN, IN, OUT, CB, TMR and CNT lead to a converted address; any other type ends
			/// with "?" appended.
			/// </summary>
			public enum OldFileType : byte
			{
				REG = 0,//Integers
				FLT = 1,//Floats
				BIN = 2,//BitStrings
				TMR = 3,
				CNT = 4,
				DEV = 5,
				CMF = 6,//Messages
				XLK = 7,
				IN = 10,
				OUT = 11,
				CW = 12,
				OFC = 26,// Used for data chunks of media drive data.
				CB = 13,
				BAR = 14,
				MCI_FILE = 30,
				AXIS = 31,
				ENC = 32,// Encoder File
				ADC = 33,
				DAC = 34,
				REM_IN = 20,
				REM_OUT = 21,
				REM_CW = 22,
				RXOUT = 23,
				ONLINE = 24,
				RXRPI = 25,
				PARAM = 60,
				CONST_BIN = 61,
				CONST_INT32 = 62,
				CONST_FLT = 63,
				EXCEPTION = 254,	// High Priority Exception Task 
				NULL = 255
			}
			/// <summary>
			/// Set by Convert before any ladder is processed and read by LegacyParse; being static,
			/// it keeps the last converted project's tags between calls.
			/// </summary>
			static Legacy.TagDB tagDB;

			public static LadderLibrary Convert(Legacy.LegacyProject project){
				var library = new LadderLibrary();
				if (project is null)
					return library;
				// Programs come before subroutines in the library, each in its original order.
				var ps = new List<Legacy.LegacyLadder>();
				if (project.LadderLibrary.Programs is not null)
					ps.AddRange(project.LadderLibrary.Programs);
				if (project.LadderLibrary.Subroutines is not null)
					ps.AddRange(project.LadderLibrary.Subroutines);

				tagDB = project.TagDB;
				// One BuildData serves all ladders, so timer/counter remapping is shared across
				// programs and subroutines.
				var buildData = new BuildData();
				foreach (var ladder in ps) {
					var converted = ConvertLadder(ladder, buildData);
					library.Add(converted);
				}

				return library;
			}
			static LadderProgram ConvertLadder(Legacy.LegacyLadder oldLadder, BuildData data) {
				var ladder = new LadderProgram(){
					Rungs = [],
					Name = oldLadder.ProgramName,
					AutoRun = oldLadder.AutoRun,
					Description = oldLadder.Description
				};
				// Points the shared state at this ladder, so ConvertContact registers addresses in
				// this ladder's AddressDB.
				data.ladder = ladder;
				foreach (var oldRung in oldLadder.Rungs) {
					var rung = ConvertRung(oldRung, data);

					ladder.AddRung(rung);
				}

				return ladder;
			}
			static Rung ConvertRung(Legacy.LegacyRung oldRung, BuildData data) {
				var rung = new Rung(){
					Comment = oldRung.Comment,
					Enabled = oldRung.Enabled,
					OneShot = oldRung.OneShot,
					LevelCount = oldRung.LevelCount,
					ContactCount = oldRung.ContactCount,
					RungNumber = oldRung.RungNumber,
					// The serializer leaves an array null when the file has no such items.
					Text = oldRung.Text ?? []
				};
				var contacts = new List<Contact>();
				// A null contact array becomes an empty one.
				foreach (var oldContact in oldRung.Contacts ?? []) {
					contacts.Add(ConvertContact(oldContact, data));
				}
				rung.Contacts = contacts.ToArray();
				return rung;
			}
			static Contact ConvertContact(Legacy.LegacyContact oldContact, BuildData data) {
				var contact = new Contact(){
					ContactType = (ContactType)oldContact.ContactType,
					Enabled = oldContact.Enabled,
					Level = oldContact.Level,
					MathBOP = oldContact.MathBOP,
					MathUOP = oldContact.MathUOP,
					OpCode = oldContact.OpCode,
					PointALevel = oldContact.PointALevel,
					PointBLevel = oldContact.PointBLevel,
					Position = oldContact.Position,
					TCIndex = (short)(oldContact.TCIndex - 1),
					TCPreset = oldContact.TCPreset,
					TCType = oldContact.TCType,
					// The project file keeps comments on the contacts, not in the address database.
					Comment = oldContact.Comment
				};

				// Each contact first gets its legacy 1-based TCIndex shifted to 0-based, and only
				// TC contacts then replace it with a remapped index. The registered address is the
				// source for NO/NC and Compare and the destination for Output, Reset, Move and
				// Math.
				switch (contact.ContactType) {
					case ContactType.NO:
					case ContactType.NC:
						contact.RawSource1 = ConvertAddress(oldContact.Source, data);
						if(LogicalAddress.TryParse(contact.RawSource1,out var con_source, out _) && data.ladder is not null) {
							data.ladder.AddressDB.AddAddress(con_source);
							data.ladder.AddressDB.SetComment(con_source, oldContact.Comment);
						}
						break;
					case ContactType.Output:
					case ContactType.Reset:
						contact.RawDestination = ConvertAddress(oldContact.Destination, data);
						if (LogicalAddress.TryParse(contact.RawDestination, out var outputDestination, out _) && data.ladder is not null){
							data.ladder.AddressDB.AddAddress(outputDestination);
							data.ladder.AddressDB.SetComment(outputDestination, oldContact.Comment);
						}
						break;
					case ContactType.Move:
						contact.RawSource1 = ConvertAddress(oldContact.Source, data);
						contact.RawDestination = ConvertAddress(oldContact.Destination, data);
                        if (LogicalAddress.TryParse(contact.RawDestination, out var moveDestination, out _) && data.ladder is not null)
                        {
							data.ladder.AddressDB.AddAddress(moveDestination);
							data.ladder.AddressDB.SetComment(moveDestination, oldContact.Comment);
						}
						break;
					case ContactType.Compare:
						contact.RawSource1 = ConvertAddress(oldContact.Arg1, data);
						contact.RawSource2 = ConvertAddress(oldContact.Arg2, data);
                        if (LogicalAddress.TryParse(contact.RawSource1, out var compareSource, out _) && data.ladder is not null)
                        {
							data.ladder.AddressDB.AddAddress(compareSource);
							data.ladder.AddressDB.SetComment(compareSource, oldContact.Comment);
						}
						break;
					case ContactType.Math:
						contact.RawSource1 = ConvertAddress(oldContact.Arg1, data);
						contact.RawSource2 = ConvertAddress(oldContact.Arg2, data);
						contact.RawDestination = ConvertAddress(oldContact.Destination, data);
                        if (LogicalAddress.TryParse(contact.RawDestination, out var mathDestination, out _) && data.ladder is not null)
                        {
							data.ladder.AddressDB.AddAddress(mathDestination);
							data.ladder.AddressDB.SetComment(mathDestination, oldContact.Comment);
						}
						break;
					case ContactType.TC:
						// Uses the same 0-based key that ConvertAddress uses for TMR and CNT, so a
						// contact with legacy TCIndex 5 and the address TMR:5 resolve to the same
						// TC number.
						contact.TCIndex = data.GetTCIndex(oldContact.TCIndex - 1);
						if(data.ladder is not null) {
							// The AddressDB entry uses the remapped index, like the TC addresses
							// that ConvertAddress writes.
							var c_tc = new LogicalAddress(FileScope.Implicit, FileType.TC, (byte)contact.TCIndex, FileAttribute.None, 0);
							data.ladder.AddressDB.AddAddress(c_tc);
							data.ladder.AddressDB.SetComment(c_tc, oldContact.Comment);
						}
						break;
					// Other contact types carry no converted addresses; ClearParameters is applied
					// against the current ladder.
					default:
						if (data.ladder is not null)
							contact.ClearParameters(data.ladder);
	                    break;
				}
				return contact;
			}
			class BuildData{
				public LadderProgram? ladder;
				public Dictionary<int,short> tcIndexes = new();
				/// <summary>
				/// Returns the existing mapping, or else assigns the lowest TC number no mapping
				/// uses yet. Example: the first key seen, say 7, gets 0, a new key 2 then gets 1,
				/// and asking for 7 again returns 0. Timers and counters share one table, so TMR:3
				/// and CNT:3 get the same number.
				/// </summary>
				public short GetTCIndex(int oldIndex) {
					if (!tcIndexes.TryGetValue(oldIndex,out var newIndex)) {
						while (tcIndexes.Values.Contains(newIndex))
							newIndex++;
					}
					tcIndexes[oldIndex] = newIndex;
					return newIndex;
				}
			};
			/// <summary>
			/// Example: "flt:3" parses to FLT and "3", the 1-based index becomes 2, and the result
			/// is "FLT:2"; empty input gives "?".
			/// </summary>
			static string ConvertAddress(string oldAddress, BuildData data) {
				if (string.IsNullOrEmpty(oldAddress))
					return "?";
				oldAddress = oldAddress.Trim();
				// When parsing fails, the first slot already holds the input with "?" appended.
				if (!LegacyParse(oldAddress,out var parsed))
					return parsed[0];
				if (parsed is null  || parsed.Length is 0) {
					return oldAddress + "?";
				}
				// A single element means a literal, and the trimmed input is returned as written
				// rather than its tag-substituted or hex-converted value.
				if(parsed.Length is 1) {
					return oldAddress;
				}
				for (var i = 0; i < parsed.Length; i++) {
					parsed[i] = parsed[i].ToUpper();
				}
				var attribute = FileAttribute.None;
				if (!Enum.TryParse<OldFileType>(parsed[1], out var type)) {
					return oldAddress + "?";
				}

				// Legacy indexes start at 1, so 0, negatives and non-numbers are rejected.
				if (string.IsNullOrEmpty(parsed[2]) || !int.TryParse(parsed[2], out var index) || index < 1) {
					return oldAddress + "?";
				}

				// A given attribute must match a FileAttribute member name after uppercasing.
				if (!string.IsNullOrEmpty(parsed[3]) && !Enum.TryParse(parsed[3], out attribute)) {
					return oldAddress + "?";
				}
				index--;
				switch (type) {
					case OldFileType.IN:
					case OldFileType.OUT:
						// IN and OUT are converted but keep a trailing "?": "IN:4" becomes
						// "IN:3?".
						return type.ToString() + ":" + index.ToString() + (attribute != FileAttribute.None ? "." + attribute.ToString() : "") + "?";
					case OldFileType.REG:
					case OldFileType.FLT:
					case OldFileType.BIN:
						return type.ToString() + ":" + index.ToString() + (attribute != FileAttribute.None ? "." + attribute.ToString() : "") ;
					case OldFileType.CB:
						// CB numbers are matched in their legacy 1-based form and mapped to fixed
						// XLK addresses; numbers with no case fall through to the "?" result.
						switch (index + 1) {
							case 0x1://Pulse AB Left: Stop Pulse
								return FileType.XLK.ToString() + ":" + FileIndex.LF.ToString() + "." + FileAttribute.IN.ToString();
							case 0x2://Pulse AB Left: Enable
								return FileType.XLK.ToString() + ":" + FileIndex.LF.ToString() + "." + FileAttribute.OUT.ToString();
							case 0x3://Pulse AB Right: Enable
								return FileType.XLK.ToString() + ":" + FileIndex.RT.ToString() + "." + FileAttribute.OUT.ToString();
							case 0x4://Pulse AB Right: Stop Pulse
								return FileType.XLK.ToString() + ":" + FileIndex.RT.ToString() + "." + FileAttribute.IN.ToString();
							case 0x5://Blend A1: Enable
								return FileType.XLK.ToString() + ":" + FileIndex.A1.ToString() + "." + FileAttribute.OUT.ToString();
							case 0x6://Blend A2: Stop
								return FileType.XLK.ToString() + ":" + FileIndex.A2.ToString() + "." + FileAttribute.IN.ToString();
							case 0xB://Pulse SS Down: Enable
								return FileType.XLK.ToString() + ":" + FileIndex.DN.ToString() + "." + FileAttribute.OUT.ToString();
							case 0xC://Pulse SS Up: Enable
								return FileType.XLK.ToString() + ":" + FileIndex.UP.ToString() + "." + FileAttribute.OUT.ToString();
							case 0x12://Pulse SS Up: Stop Pulse
								return FileType.XLK.ToString() + ":" + FileIndex.UP.ToString() + "." + FileAttribute.IN.ToString();
							case 0x13://Pulse SS Down: Stop
								return FileType.XLK.ToString() + ":" + FileIndex.DN.ToString() + "." + FileAttribute.IN.ToString();
						};
						break;
					case OldFileType.TMR:
					case OldFileType.CNT:
						// "CNT:5" looks up key 4 and, if that key is new and TC 0 is free, yields
						// "TC:0".
						var tcIndex = data.GetTCIndex(index);
						return "TC:" + tcIndex.ToString() + (attribute != FileAttribute.None ? "." + attribute.ToString() : "");
				};
				return oldAddress + "?";
			}

			/// <summary>
			/// After replacing tag names, splits into four slots: slot 0 stays empty, then type,
			/// index and attribute. "bin:7" gives "", "BIN", "7", "". A missing colon or more than
			/// one dot returns false with the untouched input plus "?".
			/// </summary>
			static bool LegacyParse(string address,out string[] parsedAddress) {
				var tagAddress = address;
				if (tagDB?.TagList is not null) {
					foreach (var tag in tagDB.TagList) {
						// Whole tag names are replaced, case-insensitively, in list order, so an
						// earlier replacement can feed a later one.
						tagAddress = System.Text.RegularExpressions.Regex.Replace(tagAddress, $@"(?<!\w){System.Text.RegularExpressions.Regex.Escape(tag.Name)}(?!\w)", tag.Value, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
					}
				}
				// Anything float.TryParse accepts under the current culture is treated as a
				// literal.
				if (float.TryParse(tagAddress,out _)) {
					parsedAddress = [tagAddress];
					return true;
				}
				// Hex literals become decimal text: "0x1A" gives "26".
				if (tagAddress.Length >= 3 && tagAddress[..2] == "0x" && int.TryParse(tagAddress[2..], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out var val)) {
					parsedAddress = [val.ToString()];
					return true;
				}
				parsedAddress = ["", "", "", ""];
				//Split data
				var args = tagAddress.Split(':');
				var legacyFileScope = args[0].ToUpper();
				parsedAddress[1] = legacyFileScope;
				if (args.Length > 1) {
					var indexAttribute = args[1].Split('.');
					parsedAddress[2] = indexAttribute[0];
					//Get and validate attribute
					if (indexAttribute.Length == 2) {
						parsedAddress[3] = indexAttribute[1];
					}
					else
					if (indexAttribute.Length > 2) {
						parsedAddress = [address + "?"];
						return false;
					}
				}
				else {
					parsedAddress = [address + "?"];
					return false;
				}
				return true;
			}
		}
	}
}
