/*
 * Converts a legacy ladder project into a LadderLibrary, turning every program and then every
 * subroutine into a LadderProgram, rung by rung and contact by contact. Each legacy address string
 * is rewritten into TYPE:INDEX.ATTR text, with project tag names substituted first and a trailing
 * '?' added where the text could not be mapped. One BuildData instance is shared across all
 * ladders of a conversion, so timer and counter numbers get one consistent TC renumbering. It also
 * points at the ladder being built, so contacts record their addresses and comments in that
 * ladder's AddressDB.
 */
using System.Globalization;

namespace Ladder.XML
{
    public static class LadderConverter
    {
        public static LadderLibrary Convert(Legacy.LegacyProject project)
        {
            return LegacyTo100.Convert(project);
        }

        static class LegacyTo100
        {
            /// <summary>
            /// Holds the tag database of the project being converted; Convert sets it and
            /// LegacyParse reads it, since the parse helpers receive no project.
            /// </summary>
            static Legacy.TagDB? tagDB;

            public static LadderLibrary Convert(Legacy.LegacyProject project)
            {
                LadderLibrary ladderLibrary = new LadderLibrary();

                // A null project yields an empty library rather than an exception.
                if (project == null)
                    return ladderLibrary;

                // Programs are added before subroutines, so the library keeps that order.
                List<Legacy.LegacyLadder> oldPrograms = new List<Legacy.LegacyLadder>();

                if (project.LadderLibrary.Programs != null)
                    oldPrograms.AddRange(project.LadderLibrary.Programs);

                if (project.LadderLibrary.Subroutines != null)
                    oldPrograms.AddRange(project.LadderLibrary.Subroutines);

                tagDB = project.TagDB;
                // Created once per conversion and passed to every ladder, so a legacy timer or
                // counter number maps to the same TC index in all programs and subroutines.
                BuildData buildData = new BuildData();
                foreach (var oldLadder in oldPrograms)
                {
                    var ladder = ConvertLadder(oldLadder, buildData);
                    ladderLibrary.Add(ladder);
                }

                return ladderLibrary;
            }

            static LadderProgram ConvertLadder(Legacy.LegacyLadder oldLadder, BuildData data)
            {

                LadderProgram ladder = new LadderProgram()
                {
                    Rungs = Array.Empty<Rung>(),
                    Name = oldLadder.ProgramName,
                    AutoRun = oldLadder.AutoRun,
                    Description = oldLadder.Description
                };
                // ConvertContact registers addresses in data.ladder's AddressDB, so this must be
                // set before any rung of this ladder is converted.
                data.ladder = ladder;

                foreach (Legacy.LegacyRung oldRung in oldLadder.Rungs)
                {
                    var rung = ConvertRung(oldRung, data);
                    ladder.AddRung(rung);
                }
                
                return ladder;
            }

            static Rung ConvertRung(Legacy.LegacyRung oldRung, BuildData data)
            {
                Rung rung = new Rung
                {
                    Comment = oldRung.Comment,
                    Enabled = oldRung.Enabled,
                    OneShot = oldRung.OneShot,
                    LevelCount = oldRung.LevelCount,
                    ContactCount = oldRung.ContactCount,
                    RungNumber = oldRung.RungNumber,
                    Text = oldRung.Text
                };
                
                List<Contact> contacts = new List<Contact>();

                foreach (Legacy.LegacyContact oldContact in oldRung.Contacts)
                {
                    contacts.Add(ConvertContact(oldContact, data));
                }

                rung.Contacts = contacts.ToArray();
                return rung;
            }

            static Contact ConvertContact(Legacy.LegacyContact oldContact, BuildData data)
            {
                // TCIndex moves from legacy 1-based numbering to 0-based; for TC contacts it is
                // replaced below by the shared renumbering.
                Contact contact = new Contact()
                {
                    ContactType = oldContact.ContactType,
                    Enabled = oldContact.Enabled,
                    Level = oldContact.Level,
                    MathBOP = oldContact.MathBOP,
                    MathUOP = oldContact.MathUOP,
                    MoveMask = oldContact.MoveMask,
                    OpCode = oldContact.OpCode,
                    PointALevel = oldContact.PointALevel,
                    PointBLevel = oldContact.PointBLevel,
                    Position = oldContact.Position,
                    TCIndex = oldContact.TCIndex - 1,
                    TCPreset = oldContact.TCPreset,
                    TCType = oldContact.TCType
                };
                
                // Each case converts the address fields its contact kind uses and records one of
                // them, with the legacy comment, in the ladder's AddressDB: the source for NO/NC
                // and compare contacts, the destination for outputs, resets, moves and math. Only
                // an address that FileAddress.TryParse accepts is recorded; types not listed get
                // no address conversion.
                switch((EnumContactType)(byte)contact.ContactType)
                {   
                    case EnumContactType.NO_Contact: 
                    case EnumContactType.NC_Contact:
                        {
                            contact.RawSource1 = ConvertAddress(oldContact.Source, data);
                            if (FileAddress.TryParse(contact.RawSource1, out var f1) && data.ladder != null)
                            {
                                data.ladder.AddressDB.AddAddress(f1);
                                data.ladder.AddressDB.SetComment(f1, oldContact.Comment);
                            }
                        }
                        break;
                    case EnumContactType.Output_Contact:
                    case EnumContactType.Reset_Contact:
                        {
                            contact.RawDestination = ConvertAddress(oldContact.Destination, data);
                            if (FileAddress.TryParse(contact.RawDestination, out var f1) && data.ladder != null)
                            {
                                data.ladder.AddressDB.AddAddress(f1);
                                data.ladder.AddressDB.SetComment(f1, oldContact.Comment);
                            }
                        }
                        break;
                    case EnumContactType.Move_Contact:
                        {
                            contact.RawSource1 = ConvertAddress(oldContact.Source, data);
                            contact.RawDestination = ConvertAddress(oldContact.Destination, data);
                            if (FileAddress.TryParse(contact.RawDestination, out var f1) && data.ladder != null)
                            {
                                data.ladder.AddressDB.AddAddress(f1);
                                data.ladder.AddressDB.SetComment(f1, oldContact.Comment);
                            }
                        }
                        break;
                    case EnumContactType.Compare_Contact:
                        {
                            // Compare operands come from Arg1 and Arg2 rather than Source, and
                            // only the first operand is recorded.
                            contact.RawSource1 = ConvertAddress(oldContact.Arg1, data);
                            contact.RawSource2 = ConvertAddress(oldContact.Arg2, data);
                            if (FileAddress.TryParse(contact.RawSource1, out var f1) && data.ladder != null)
                            {
                                data.ladder.AddressDB.AddAddress(f1);
                                data.ladder.AddressDB.SetComment(f1, oldContact.Comment);
                            }
                        }
                        break;
                    case EnumContactType.Math_Contact:
                        {
                            contact.RawSource1 = ConvertAddress(oldContact.Arg1, data);
                            contact.RawSource2 = ConvertAddress(oldContact.Arg2, data);
                            contact.RawDestination = ConvertAddress(oldContact.Destination, data);
                            if (FileAddress.TryParse(contact.RawDestination, out var f1) && data.ladder != null)
                            {
                                data.ladder.AddressDB.AddAddress(f1);
                                data.ladder.AddressDB.SetComment(f1, oldContact.Comment);
                            }
                        }
                        break;
                    case EnumContactType.SendMessage_Contact:
                    case EnumContactType.LadderSub_Contact:
                    case EnumContactType.Lookup_Contact:
                        // No legacy address field is converted for these types.
                        contact.ClearParameters();
                        break;
                    case EnumContactType.TC_Contact:
                        {
                            // Must use the same renumbering as TMR/CNT addresses so contacts and
                            // address references agree. The comment is stored under the
                            // renumbered index as a byte.
                            contact.TCIndex = data.GetTCIndex(oldContact.TCIndex - 1);
                            if (data.ladder != null)
                            {
                                FileAddress f = new FileAddress(FileScope.Implicit, FileType.TC, (byte)contact.TCIndex);
                                data.ladder.AddressDB.AddAddress(f);
                                data.ladder.AddressDB.SetComment(f, oldContact.Comment);
                            }
                        }
                        break;
                }

                return contact;
            }

        
            /// <summary>
            /// Example: ' reg:5 ' is trimmed, split into REG and 5, lowered to 0-based and returned
            /// as 'REG:4'. Numeric literals come back as the trimmed original text; bad type, index
            /// or attribute, unmapped CB numbers and unhandled types get '?' appended.
            /// </summary>
            static string ConvertAddress(string oldAddress, BuildData data)
            {
                if (string.IsNullOrEmpty(oldAddress))
                    return "?";

                oldAddress = oldAddress.Trim();

                // On failure LegacyParse has already built the text with '?' appended, from the
                // address as it was before tag substitution.
                if (!LegacyParse(oldAddress, out var parsedAddress))
                    return parsedAddress[0];

                if (parsedAddress == null || parsedAddress.Length == 0)
                    return oldAddress + "?";

                // One element means LegacyParse found a number or hex literal; the trimmed
                // original text is returned, so '0x1F' stays '0x1F' rather than its decimal form.
                if (parsedAddress.Length == 1)
                    return oldAddress;

                // This matters mainly for the attribute, since LegacyParse already upper-cased the
                // type and Enum.TryParse here is case-sensitive.
                for (int i = 0; i < parsedAddress.Length; i++)
                    parsedAddress[i] = parsedAddress[i].ToUpper();

                (OldFileType parsedType, int parsedIndex, FileAttribute parsedAttribute) = (OldFileType.REG, 0, FileAttribute.None);

                // Enum.TryParse also accepts numeric strings, so a type written as a number parses
                // as that OldFileType value.
                if (!Enum.TryParse(parsedAddress[1], out parsedType))
                    return oldAddress + "?";

                // Legacy indexes are 1-based, so zero, negative or non-numeric indexes are
                // rejected.
                if (string.IsNullOrEmpty(parsedAddress[2]) ||
                    !int.TryParse(parsedAddress[2], out parsedIndex) ||
                    parsedIndex <= 0)
                    return oldAddress + "?";

                if (!string.IsNullOrEmpty(parsedAddress[3]) &&
                    !Enum.TryParse(parsedAddress[3], out parsedAttribute))
                    return oldAddress + "?";


                parsedIndex--;

                switch (parsedType)
                {
                    case OldFileType.IN:
                    case OldFileType.OUT:
                        // IN and OUT keep their names but still carry a trailing '?', e.g. 'IN:3'
                        // becomes 'IN:2?'.
                        return parsedType.ToString() + ":" + parsedIndex.ToString() + (parsedAttribute != FileAttribute.None? $".{parsedAttribute}" : "") + "?";

                    case OldFileType.REG:
                    case OldFileType.FLT:
                    case OldFileType.BIN:
                        return parsedType.ToString() + ":" + parsedIndex.ToString() + (parsedAttribute != FileAttribute.None? $".{parsedAttribute}":"");

                    case OldFileType.CB:
                        // Switches on the 1-based legacy number again; only the listed numbers map
                        // to an XLK address, and any other CB index breaks out to the fallback
                        // below.
                        switch (parsedIndex + 1)
                        {
                            case 1: return FileType.XLK.ToString() + ":" + FileIndex.LF.ToString() + "." + FileAttribute.IN.ToString();
                            case 2: return FileType.XLK.ToString() + ":" + FileIndex.LF.ToString() + "." + FileAttribute.OUT.ToString();
                            case 3: return FileType.XLK.ToString() + ":" + FileIndex.RT.ToString() + "." + FileAttribute.OUT.ToString();
                            case 4: return FileType.XLK.ToString() + ":" + FileIndex.RT.ToString() + "." + FileAttribute.IN.ToString();
                            case 5: return FileType.XLK.ToString() + ":" + FileIndex.A1.ToString() + "." + FileAttribute.OUT.ToString();
                            case 6: return FileType.XLK.ToString() + ":" + FileIndex.A2.ToString() + "." + FileAttribute.IN.ToString();
                            case 11: return FileType.XLK.ToString() + ":" + FileIndex.DN.ToString() + "." + FileAttribute.OUT.ToString();
                            case 12: return FileType.XLK.ToString() + ":" + FileIndex.UP.ToString() + "." + FileAttribute.OUT.ToString();
                            case 18: return FileType.XLK.ToString() + ":" + FileIndex.UP.ToString() + "." + FileAttribute.IN.ToString();
                            case 19: return FileType.XLK.ToString() + ":" + FileIndex.DN.ToString() + "." + FileAttribute.IN.ToString();
                        }
                        break;

                    case OldFileType.TMR:
                    case OldFileType.CNT:
                        {
                            // TMR and CNT share one key space, so 'TMR:3' and 'CNT:3' both use key
                            // 2 and get the same TC index, as do TC contacts whose legacy TCIndex
                            // is 3.
                            short tcIndex = data.GetTCIndex(parsedIndex);

                            return $"TC:{tcIndex}" + (parsedAttribute != FileAttribute.None ? $".{parsedAttribute}" : "");
                        }
                }

                // Reached by unmapped CB numbers and by every OldFileType without a case above.
                return oldAddress + "?";
            }

            /// <summary>
            /// Fills four slots: slot 0 unused, then type, index and attribute. A number or '0x'
            /// hex literal gives a one-element array instead (hex in decimal, e.g. '0x1F' gives
            /// '31'). It returns false with the input plus '?' when there is no ':' or the part
            /// after it has more than one '.'; parts after a second ':' are ignored.
            /// </summary>
            static bool LegacyParse(string address, out string[] parsedAddress) // TYP:ID.ATR
            {
                string tagSubbedMessage = address;
                if(tagDB?.TagList != null)
                {
                    foreach(var data in tagDB.TagList)
                    {
                        // Whole tag names are replaced, case-insensitively. Tags are applied in
                        // list order, so an earlier substitution can feed a later one.
                        tagSubbedMessage = System.Text.RegularExpressions.Regex.Replace(tagSubbedMessage, $@"(?<!\w){System.Text.RegularExpressions.Regex.Escape(data.Name)}(?!\w)", data.Value, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    }
                }

                // Runs after tag substitution, so a tag whose value is a number yields a literal.
                if (float.TryParse(tagSubbedMessage, out _))
                {
                    parsedAddress = new string[] { tagSubbedMessage };
                    return true;
                }

                // Only a lower-case '0x' prefix is recognized; '0X1F' is not a literal and fails
                // later for lack of a ':'.
                if(tagSubbedMessage.Length >= 3 &&
                   tagSubbedMessage.Substring(0, 2) == "0x" && 
                   int.TryParse(tagSubbedMessage.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var hex))
                {
                    parsedAddress = new string[] { hex.ToString() };
                    return true;
                }

                parsedAddress = new string[] { "", "", "", "" };

                string[] first = tagSubbedMessage.Split(':');
                string type = first[0].ToUpper();

                parsedAddress[1] = type;

                if (first.Length > 1)
                {
                    string[] second = first[1].Split('.');
                    parsedAddress[2] = second[0];
                    if (second.Length == 2)
                        parsedAddress[3] = second[1];
                    else if (second.Length > 2)
                    {
                        parsedAddress = new string[] { address + "?" };
                        return false;
                    }
                }
                else
                {
                    parsedAddress = new string[1] { address + "?" };
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Per-conversion state: the ladder currently being built and the map from legacy
            /// timer/counter keys to new TC indexes.
            /// </summary>
            class BuildData
            {

                public LadderProgram? ladder = null;
                /// <summary>
                /// Returns the index already given to oldIndex, or else the lowest unused index
                /// starting from 0. Example: with {4→0, 9→1}, key 2 scans past 0 and 1, takes 2,
                /// and later calls with key 2 return 2 again.
                /// </summary>
                public short GetTCIndex(int oldIndex)
                {
                    if (!tcIndexes.TryGetValue(oldIndex, out var tcIndex))
                    {
                        for (; tcIndexes.Values.Contains(tcIndex); tcIndex++) ;
                    }

                    tcIndexes[oldIndex] = tcIndex;

                    return tcIndex;
                }
                public Dictionary<int, short> tcIndexes = new Dictionary<int, short>();
            }

            /// <summary>
            /// ConvertAddress maps only REG, FLT, BIN, IN, OUT, CB, TMR and CNT; every other member
            /// leads to the '?' fallback.
            /// </summary>
            public enum OldFileType : byte
            {
                REG = 0,
                FLT = 1,
                BIN = 2,
                TMR = 3,
                CNT = 4,
                DEV = 5,
                CMF = 6,
                XLK = 7,
                IN = 10,
                OUT = 11,
                CW = 12,
                CB = 13,
                BAR = 14,
                REM_IN = 20,
                REM_OUT = 21,
                REM_CW = 22,
                RXOUT = 23,
                ONLINE = 24,
                RXRPI = 25,
                OFC = 26,
                MCI_FILE = 30,
                AXIS = 31,
                ENC = 32,
                ADC = 33,
                DAC = 34,
                PARAM = 60,
                CONST_BIN = 61,
                CONST_INT32 = 62,
                CONST_FLT = 63,
                EXCEPTION = 254,
                NULL = 255
            }
        }
    }
}
