/*
 * Defines the built-in device profiles as static, locked SlaveProfile instances: GX20, GX20-ZPA,
 * ECIO 4x4, ECS1 and 3G/OCTO. Each profile is filled through collection initializers that add
 * entries to the lists and dictionaries SlaveProfile already creates. The entries are an
 * address-tag table, and for the two GX20 profiles also default values and data events. The tag
 * table maps a search text to a file type, an index, and either an attribute or a bitmask.
 * ProtocolProfiles is keyed by SlaveProtocol. For ECAT it holds the Eep identity values, input and
 * output counts, fixed receive and transmit PDO maps and an SDO object list, and 3G/OCTO holds a
 * bare JALDANIXProfile instead. The GX20 and GX20-ZPA blocks are written out in full rather than
 * shared, so a change to one does not reach the other.
 */
using System;
using System.Collections.Generic;
using MelsaVio.Ladder;

namespace MelsaVio.Device
{
    public partial class SlaveProfile
    {
        /// <summary>
        /// Created once by the static property initializer, so every read of ProfGX20 returns the
        /// same instance, and Locked can only be set here because it is init-only. Protocols names
        /// both ECAT and EthernetIP, but ProtocolProfiles gets only an ECAT entry. The ECATProfile
        /// accessor therefore finds it, and JALDANIXProfile returns null. InitialDefaults seeds the
        /// key "SPEED" with 50, the same text as the SPEED tag below and the same key and fallback
        /// that Compile uses. The collection-initializer form adds to the dictionary and lists
        /// SlaveProfile constructs, rather than replacing them.
        /// </summary>
        public static SlaveProfile ProfGX20 { get; } = new SlaveProfile
        {
            Locked = true,
            Name = "GX20",
            DisplayName = "GX20",
            Protocols = SlaveProtocol.ECAT | SlaveProtocol.EthernetIP,

            InitialDefaults =
            {
                 { "SPEED", 50 }
            },

            //Address Tags Tables Replacement
            AddressTags =
            {
                new AddressTag
                {
                    // Several search texts are aliases for one slot. MTR1, M1 and MOT1 all resolve
                    // to OUT index 0, and MTR2, M2 and MOT2 resolve to index 1. Any
                    // new alias must copy the Type, Index and Attribute of its group, or the two
                    // names will address different data.
                    SearchText = "MTR1",
                    Type = FileType.OUT,
                    Index = 0,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "M1",
                    Type = FileType.OUT,
                    Index = 0,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "MOT1",
                    Type = FileType.OUT,
                    Index = 0,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "MTR2",
                    Type = FileType.OUT,
                    Index = 1,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "M2",
                    Type = FileType.OUT,
                    Index = 1,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "MOT2",
                    Type = FileType.OUT,
                    Index = 1,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "DIR1",
                    Type = FileType.OUTEX,
                    Index = 0,
                    Attribute = FileAttribute.BIT2,
                },
                new AddressTag
                {
                    SearchText = "DIR2",
                    Type = FileType.OUTEX,
                    Index = 0,
                    Attribute = FileAttribute.BIT3,
                },
                new AddressTag
                {
                    SearchText = "DIR",
                    Type = FileType.OUTEX,
                    Index = 0,
                    Attribute = FileAttribute.None,
                    Bitmask = 0b1100
                },
                new AddressTag
                {
                    SearchText = "IN1",
                    Type = FileType.IN,
                    Index = 0,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "S1",
                    Type = FileType.IN,
                    Index = 0,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "IN2",
                    Type = FileType.IN,
                    Index = 1,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "S2",
                    Type = FileType.IN,
                    Index = 1,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "FAULT1",
                    Type = FileType.IN,
                    Index = 2,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "FAULT2",
                    Type = FileType.IN,
                    Index = 3,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "SPEED",
                    Type = FileType.OUTEX,
                    Index = 1,
                },
                new AddressTag
                {
                    SearchText = "SPEED1",
                    Type = FileType.OUTEX,
                    Index = 1,
                },
                new AddressTag
                {
                    SearchText = "SPEED2",
                    Type = FileType.OUTEX,
                    Index = 2,
                },
                new AddressTag
                {
                    SearchText = "Q1",
                    Type = FileType.OUT,
                    Index = 0,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "OUTPUT1",
                    Type = FileType.OUT,
                    Index = 0,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "Q2",
                    Type = FileType.OUT,
                    Index = 1,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "OUTPUT2",
                    Type = FileType.OUT,
                    Index = 1,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "Q3",
                    Type = FileType.OUT,
                    Index = 2,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "OUTPUT3",
                    Type = FileType.OUT,
                    Index = 2,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "Q4",
                    Type = FileType.OUT,
                    Index = 3,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "OUTPUT4",
                    Type = FileType.OUT,
                    Index = 3,
                    Attribute = FileAttribute.None
                }
            },

            DataEvents =
            {
                new SlaveSDOEvent
                {
                    // Two SDO reads run on the Connect trigger, each with RetryLimit 1. "Version"
                    // reads index 0xB000, subindex 9, the same address as the "Firmware Version"
                    // SDO object further down. The FirmwareMode condition looks up the key
                    // "Version" in status.Dictionary, so the event Name and that string must stay
                    // identical. If no "Version" value is present, TryGetValue returns false and
                    // the condition is false. Otherwise the value is compared with 0x0110 (272): a
                    // stored 0x010F (271) fails and 0x0110 or above passes. Only then is
                    // FirmwareMode read, at 0xB001, subindex 0.
                    Name = "Version",
                    Index = 0xB000,
                    SubIndex = 9,
                    Triggers = [SlaveDataTrigger.Connect],
                    RetryLimit = 1
                },
                new SlaveSDOEvent
                {
                    Name = "FirmwareMode",
                    Index = 0xB001,
                    SubIndex = 0,
                    Triggers = [SlaveDataTrigger.Connect],
                    RetryLimit = 1,
                    Condition = status => status.Dictionary.TryGetValue("Version", out ulong version) && version >= 0x0110,
                },
            },

            ProtocolProfiles =
            {
                {
                    SlaveProtocol.ECAT, new ECATProfile
                    {
                        Eep_man = 1421,
                        Eep_id = 60448,
                        Eep_rev = 3,
                        Settings = ECATSettings.None,
                        InputIndex = 0,
                        InputCount = 4,
                        OutputIndex = 0,
                        OutputCount = 4,
                        RxPDOMap = new ECxPDOMap
                        {
                            IsFixed = true,
                            IsMandatory = true,
                            PdoObjectCount = 3,
                            PdoID = 0x1600,
                            PdoOBJ = new PdoObject[]
                            {
                                new()
                                {
                                    // Offset is a byte offset. Three 16-bit entries sit at 0, 2
                                    // and 4, so the receive map spans 6 bytes, and PdoObjectCount
                                    // 3 equals the array length; any added entry must update both.
                                    // The first word is shown as binary, and only its low 4 of 16
                                    // bits are marked as used. Four is also the OutputCount and
                                    // the number of OUT indices (0 to 3) the tags use. The two
                                    // speed commands leave Format and UtilizedBits at their class
                                    // defaults. They differ only in subindex (1 and 2) under
                                    // object 0x7002.
                                    Name = "Enables, Direction",
                                    Units = "",
                                    ObjectID = 0x7000,
                                    SubIndex = 1,
                                    LengthBits = 16,
                                    Offset = 0,
                                    Format = PDOFormat.Binary,
                                    UtilizedBits = 4,
                                },
                                new()
                                {
                                    Name = "Speed1 Command",
                                    Units = "% (0-100)",
                                    ObjectID = 0x7002,
                                    SubIndex = 1,
                                    LengthBits = 16,
                                    Offset = 2,
                                },
                                new()
                                {
                                    Name = "Speed2 Command",
                                    Units = "% (0-100)",
                                    ObjectID = 0x7002,
                                    SubIndex = 2,
                                    LengthBits = 16,
                                    Offset = 4,
                                },
                            },
                        },
                        TxPDOMap = new ECxPDOMap
                        {
                            IsFixed = true,
                            IsMandatory = true,
                            PdoObjectCount = 6,
                            PdoID = 0x1A00,
                            PdoOBJ = new PdoObject[]
                            {
                                new()
                                {
                                    // The transmit map has six 16-bit entries at byte offsets 0,
                                    // 2, 4, 6, 8 and 10, so it spans 12 bytes, and PdoObjectCount
                                    // 6 matches the array. Only the first word is binary, with 4
                                    // bits marked as used, which matches InputCount 4 and the IN
                                    // indices 0 to 3 used by IN1, IN2, FAULT1 and FAULT2. The
                                    // remaining five values come from object 0x6002, subindexes 1
                                    // to 5 in order, with the units "mA" or "mV" carried as text.
                                    // Inserting an entry means shifting every later Offset by its
                                    // byte length.
                                    Name = "PhotoEyes, Faults",
                                    Units = "",
                                    ObjectID = 0x6000,
                                    SubIndex = 1,
                                    LengthBits = 16,
                                    Offset = 0,
                                    Format = PDOFormat.Binary,
                                    UtilizedBits = 4,
                                },
                                new()
                                {
                                    Name = "Motor 1 Current",
                                    Units = "mA",
                                    ObjectID = 0x6002,
                                    SubIndex = 1,
                                    LengthBits = 16,
                                    Offset = 2,
                                },
                                new()
                                {
                                    Name = "Motor 2 Current",
                                    Units = "mA",
                                    ObjectID = 0x6002,
                                    SubIndex = 2,
                                    LengthBits = 16,
                                    Offset = 4,
                                },
                                new()
                                {
                                    Name = "Input Voltage",
                                    Units = "mV",
                                    ObjectID = 0x6002,
                                    SubIndex = 3,
                                    LengthBits = 16,
                                    Offset = 6,
                                },
                                new()
                                {
                                    Name = "Motor 1 Peak Current",
                                    Units = "mA",
                                    ObjectID = 0x6002,
                                    SubIndex = 4,
                                    LengthBits = 16,
                                    Offset = 8,
                                },
                                new()
                                {
                                    Name = "Motor 2 Peak Current",
                                    Units = "mA",
                                    ObjectID = 0x6002,
                                    SubIndex = 5,
                                    LengthBits = 16,
                                    Offset = 10,
                                },
                            }
                        },
                        SdoObjects = new SdoObject[]
                        {
                            new()
                            {
                                // There are eleven SDO objects: 0xB000 subindexes 1 to 10, then
                                // 0xB001 subindex 0. BitCount follows the data type, 16 for
                                // INTEGER16 and 8 for INTEGER8, and must be kept in step if a type
                                // changes. Subindexes 5 and 6 are Write only, 9 and 10 are Read
                                // only, and the rest are ReadWrite. Only subindex 6 carries
                                // WarningMessage and ConfirmationMessage texts, and its warning
                                // tells the user which value to write. Firmware Version, Board
                                // Version and Firmware Mode set Display to Hex, while the others
                                // leave Display at its default.
                                Name = "M1 Current Calibration Offset",
                                Index = 0xB000,
                                SubIndex = 0x1,
                                BitCount = 16,
                                Access = AccessType.ReadWrite,
                                DataType = ECATDataType.INTEGER16,
                            },
                            new()
                            {
                                Name = "M2 Current Calibration Offset",
                                Index = 0xB000,
                                SubIndex = 0x2,
                                BitCount = 16,
                                Access = AccessType.ReadWrite,
                                DataType = ECATDataType.INTEGER16,
                            },
                            new()
                            {
                                Name = "M1 MicroAmps Per Count",
                                Index = 0xB000,
                                SubIndex = 0x3,
                                BitCount = 16,
                                Access = AccessType.ReadWrite,
                                DataType = ECATDataType.INTEGER16,
                            },
                            new()
                            {
                                Name = "M2 MicroAmps Per Count",
                                Index = 0xB000,
                                SubIndex = 0x4,
                                BitCount = 16,
                                Access = AccessType.ReadWrite,
                                DataType = ECATDataType.INTEGER16,
                            },
                            new()
                            {
                                Name = "Reset Current Peaks",
                                Index = 0xB000,
                                SubIndex = 0x5,
                                BitCount = 16,
                                Access = AccessType.Write,
                                DataType = ECATDataType.INTEGER16,
                            },
                            new()
                            {
                                Name = "Force Recalibrate Offset",
                                Index = 0xB000,
                                SubIndex = 0x6,
                                BitCount = 16,
                                Access = AccessType.Write,
                                DataType = ECATDataType.INTEGER16,
                                WarningMessage = "Warning: This will trigger a recalibration of the GX20's current sensing upon the next power cycle. Disconnect any motors from the GX20 before cycling the power.\nNote: You must write a value of 1234 for this to take place.",
                                ConfirmationMessage = "Write success. Recalibration will take place upon next power cycle. Please make sure to disconnect the motors from the GX20 before cycling power."
                            },
                            new()
                            {
                                Name = "Motor Accel (ms 0 to max)",
                                Index = 0xB000,
                                SubIndex = 0x7,
                                BitCount = 16,
                                Access = AccessType.ReadWrite,
                                DataType = ECATDataType.INTEGER16,
                            },
                            new()
                            {
                                Name = "Motor Decel (ms max to 0)",
                                Index = 0xB000,
                                SubIndex = 0x8,
                                BitCount = 16,
                                Access = AccessType.ReadWrite,
                                DataType = ECATDataType.INTEGER16,
                            },
                            new()
                            {
                                Name = "Firmware Version",
                                Index = 0xB000,
                                SubIndex = 9,
                                BitCount = 16,
                                Access = AccessType.Read,
                                DataType = ECATDataType.INTEGER16,
                                Display = SDODisplay.Hex
                            },
                            new()
                            {
                                Name = "Board Version",
                                Index = 0xB000,
                                SubIndex = 10,
                                BitCount = 16,
                                Access = AccessType.Read,
                                DataType = ECATDataType.INTEGER16,
                                Display = SDODisplay.Hex
                            },
                            new()
                            {
                                Name = "Firmware Mode",
                                Index = 0xB001,
                                SubIndex = 0,
                                BitCount = 8,
                                Access = AccessType.ReadWrite,
                                DataType = ECATDataType.INTEGER8,
                                Display = SDODisplay.Hex
                            },
                        }
                    }
                }
            }
        };

        /// <summary>
        /// This is a separate instance that repeats the GX20 definition with these differences.
        /// Name is "GX20-ZPA" and DisplayName is "GxZPA". Eep_id is 60464 instead of 60448.
        /// InputCount and OutputCount are 6 instead of 4, and both PDO maps mark 6 used bits in
        /// their first word. The tag table has eight extra entries. The FirmwareMode event has a
        /// null Condition instead of the version test. Everything else, including the SDO list, the
        /// speed default of 50 and the PDO offsets, is copied verbatim, so a correction to one GX20
        /// profile has to be repeated by hand in the other.
        /// </summary>
        public static SlaveProfile ProfGX20ZPA { get; } = new SlaveProfile
        {
            Locked = true,
            Name = "GX20-ZPA",
            DisplayName = "GxZPA",
            Protocols = SlaveProtocol.ECAT | SlaveProtocol.EthernetIP,

            InitialDefaults =
            {
                 { "SPEED", 50 }
            },

            //Address Tags Tables Replacement
            AddressTags =
            {
                new AddressTag
                {
                    // The first 26 tags are identical to the GX20 table, motor, direction, input,
                    // fault, speed and Q/OUTPUT aliases alike. The eight tags at the end extend
                    // indices 4 and 5 in pairs. UBX and UPIN both address IN 4. DSRDY and DNIN
                    // both address IN 5. USRDY and UPOUT address OUT 4. DBX and DNOUT address OUT
                    // 5. With indices 0 to 5 in use on both sides, the tags line up with
                    // InputCount and OutputCount of 6 and with the 6 used bits in each PDO map's
                    // first word.
                    SearchText = "MTR1",
                    Type = FileType.OUT,
                    Index = 0,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "M1",
                    Type = FileType.OUT,
                    Index = 0,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "MOT1",
                    Type = FileType.OUT,
                    Index = 0,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "MTR2",
                    Type = FileType.OUT,
                    Index = 1,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "M2",
                    Type = FileType.OUT,
                    Index = 1,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "MOT2",
                    Type = FileType.OUT,
                    Index = 1,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "DIR1",
                    Type = FileType.OUTEX,
                    Index = 0,
                    Attribute = FileAttribute.BIT2,
                },
                new AddressTag
                {
                    SearchText = "DIR2",
                    Type = FileType.OUTEX,
                    Index = 0,
                    Attribute = FileAttribute.BIT3,
                },
                new AddressTag
                {
                    SearchText = "DIR",
                    Type = FileType.OUTEX,
                    Index = 0,
                    Attribute = FileAttribute.None,
                    Bitmask = 0b1100
                },
                new AddressTag
                {
                    SearchText = "IN1",
                    Type = FileType.IN,
                    Index = 0,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "S1",
                    Type = FileType.IN,
                    Index = 0,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "IN2",
                    Type = FileType.IN,
                    Index = 1,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "S2",
                    Type = FileType.IN,
                    Index = 1,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "FAULT1",
                    Type = FileType.IN,
                    Index = 2,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "FAULT2",
                    Type = FileType.IN,
                    Index = 3,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "SPEED",
                    Type = FileType.OUTEX,
                    Index = 1,
                },
                new AddressTag
                {
                    SearchText = "SPEED1",
                    Type = FileType.OUTEX,
                    Index = 1,
                },
                new AddressTag
                {
                    SearchText = "SPEED2",
                    Type = FileType.OUTEX,
                    Index = 2,
                },
                new AddressTag
                {
                    SearchText = "Q1",
                    Type = FileType.OUT,
                    Index = 0,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "OUTPUT1",
                    Type = FileType.OUT,
                    Index = 0,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "Q2",
                    Type = FileType.OUT,
                    Index = 1,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "OUTPUT2",
                    Type = FileType.OUT,
                    Index = 1,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "Q3",
                    Type = FileType.OUT,
                    Index = 2,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "OUTPUT3",
                    Type = FileType.OUT,
                    Index = 2,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "Q4",
                    Type = FileType.OUT,
                    Index = 3,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "OUTPUT4",
                    Type = FileType.OUT,
                    Index = 3,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "UBX",
                    Type = FileType.IN,
                    Index = 4,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "DSRDY",
                    Type = FileType.IN,
                    Index = 5,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "USRDY",
                    Type = FileType.OUT,
                    Index = 4,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "DBX",
                    Type = FileType.OUT,
                    Index = 5,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "UPIN",
                    Type = FileType.IN,
                    Index = 4,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "DNIN",
                    Type = FileType.IN,
                    Index = 5,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "UPOUT",
                    Type = FileType.OUT,
                    Index = 4,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "DNOUT",
                    Type = FileType.OUT,
                    Index = 5,
                    Attribute = FileAttribute.None
                }
            },

            DataEvents =
            {
                new SlaveSDOEvent
                {
                    // The Version event matches GX20: subindex 9 of 0xB000 is read on Connect with
                    // one retry. FirmwareMode, however, sets Condition to null rather than the
                    // check on a stored "Version" of at least 0x0110 that the GX20 profile
                    // applies. In this profile no code here reads the Version value to decide
                    // whether FirmwareMode is fetched. If a condition is added later, it would
                    // have to look up the key "Version", as GX20 does, for the two events to stay
                    // linked.
                    Name = "Version",
                    Index = 0xB000,
                    SubIndex = 9,
                    Triggers = [SlaveDataTrigger.Connect],
                    RetryLimit = 1
                },
                new SlaveSDOEvent
                {
                    Name = "FirmwareMode",
                    Index = 0xB001,
                    SubIndex = 0,
                    Triggers = [SlaveDataTrigger.Connect],
                    RetryLimit = 1,
                    Condition = null,
                },
            },

            ProtocolProfiles =
            {
                {
                    SlaveProtocol.ECAT, new ECATProfile
                    {
                        Eep_man = 1421,
                        Eep_id = 60464,
                        Eep_rev = 3,
                        Settings = ECATSettings.None,
                        InputIndex = 0,
                        InputCount = 6,
                        OutputIndex = 0,
                        OutputCount = 6,
                        RxPDOMap = new ECxPDOMap
                        {
                            IsFixed = true,
                            IsMandatory = true,
                            PdoObjectCount = 3,
                            PdoID = 0x1600,
                            PdoOBJ = new PdoObject[]
                            {
                                new()
                                {
                                    // The receive layout is the same as GX20: three 16-bit entries
                                    // at byte offsets 0, 2 and 4, 6 bytes in all, with
                                    // PdoObjectCount 3. The only change is UtilizedBits 6 on the
                                    // first binary word, one bit for each OUT index 0 to 5 that
                                    // the tags address. The speed commands still use object
                                    // 0x7002, subindexes 1 and 2. Their units text reads "%
                                    // (0-100)", while SPEED, and SPEED1 through its shared index,
                                    // default to 50 through InitialDefaults and Compile.
                                    Name = "Enables, Direction",
                                    Units = "",
                                    ObjectID = 0x7000,
                                    SubIndex = 1,
                                    LengthBits = 16,
                                    Offset = 0,
                                    Format = PDOFormat.Binary,
                                    UtilizedBits = 6,
                                },
                                new()
                                {
                                    Name = "Speed1 Command",
                                    Units = "% (0-100)",
                                    ObjectID = 0x7002,
                                    SubIndex = 1,
                                    LengthBits = 16,
                                    Offset = 2,
                                },
                                new()
                                {
                                    Name = "Speed2 Command",
                                    Units = "% (0-100)",
                                    ObjectID = 0x7002,
                                    SubIndex = 2,
                                    LengthBits = 16,
                                    Offset = 4,
                                },
                            },
                        },
                        TxPDOMap = new ECxPDOMap
                        {
                            IsFixed = true,
                            IsMandatory = true,
                            PdoObjectCount = 6,
                            PdoID = 0x1A00,
                            PdoOBJ = new PdoObject[]
                            {
                                new()
                                {
                                    // The transmit layout repeats GX20: six 16-bit entries at
                                    // offsets 0 to 10 in steps of 2, 12 bytes in all, with
                                    // PdoObjectCount 6. The first word marks 6 used bits rather
                                    // than 4, which covers IN indices 0 to 5. Those are IN1/S1,
                                    // IN2/S2, FAULT1, FAULT2, UBX/UPIN and DSRDY/DNIN. The current
                                    // and voltage entries keep object 0x6002, subindexes 1 to 5,
                                    // with the same "mA" and "mV" unit texts as GX20.
                                    Name = "PhotoEyes, Faults",
                                    Units = "",
                                    ObjectID = 0x6000,
                                    SubIndex = 1,
                                    LengthBits = 16,
                                    Offset = 0,
                                    Format = PDOFormat.Binary,
                                    UtilizedBits = 6,
                                },
                                new()
                                {
                                    Name = "Motor 1 Current",
                                    Units = "mA",
                                    ObjectID = 0x6002,
                                    SubIndex = 1,
                                    LengthBits = 16,
                                    Offset = 2,
                                },
                                new()
                                {
                                    Name = "Motor 2 Current",
                                    Units = "mA",
                                    ObjectID = 0x6002,
                                    SubIndex = 2,
                                    LengthBits = 16,
                                    Offset = 4,
                                },
                                new()
                                {
                                    Name = "Input Voltage",
                                    Units = "mV",
                                    ObjectID = 0x6002,
                                    SubIndex = 3,
                                    LengthBits = 16,
                                    Offset = 6,
                                },
                                new()
                                {
                                    Name = "Motor 1 Peak Current",
                                    Units = "mA",
                                    ObjectID = 0x6002,
                                    SubIndex = 4,
                                    LengthBits = 16,
                                    Offset = 8,
                                },
                                new()
                                {
                                    Name = "Motor 2 Peak Current",
                                    Units = "mA",
                                    ObjectID = 0x6002,
                                    SubIndex = 5,
                                    LengthBits = 16,
                                    Offset = 10,
                                },
                            }
                        },
                        SdoObjects = new SdoObject[]
                        {
                            new()
                            {
                                // This SDO list is a line-for-line copy of the GX20 list: eleven
                                // objects, the same indexes, subindexes, access modes, bit counts
                                // and hex display flags. The warning and confirmation strings on
                                // subindex 6 still name the GX20 in their text, and that text is
                                // exactly what is shown for this profile too. Changing either copy
                                // leaves the other unchanged. The "Version" and "FirmwareMode"
                                // events above read entries that appear here as Firmware Version
                                // and Firmware Mode.
                                Name = "M1 Current Calibration Offset",
                                Index = 0xB000,
                                SubIndex = 0x1,
                                BitCount = 16,
                                Access = AccessType.ReadWrite,
                                DataType = ECATDataType.INTEGER16,
                            },
                            new()
                            {
                                Name = "M2 Current Calibration Offset",
                                Index = 0xB000,
                                SubIndex = 0x2,
                                BitCount = 16,
                                Access = AccessType.ReadWrite,
                                DataType = ECATDataType.INTEGER16,
                            },
                            new()
                            {
                                Name = "M1 MicroAmps Per Count",
                                Index = 0xB000,
                                SubIndex = 0x3,
                                BitCount = 16,
                                Access = AccessType.ReadWrite,
                                DataType = ECATDataType.INTEGER16,
                            },
                            new()
                            {
                                Name = "M2 MicroAmps Per Count",
                                Index = 0xB000,
                                SubIndex = 0x4,
                                BitCount = 16,
                                Access = AccessType.ReadWrite,
                                DataType = ECATDataType.INTEGER16,
                            },
                            new()
                            {
                                Name = "Reset Current Peaks",
                                Index = 0xB000,
                                SubIndex = 0x5,
                                BitCount = 16,
                                Access = AccessType.Write,
                                DataType = ECATDataType.INTEGER16,
                            },
                            new()
                            {
                                Name = "Force Recalibrate Offset",
                                Index = 0xB000,
                                SubIndex = 0x6,
                                BitCount = 16,
                                Access = AccessType.Write,
                                DataType = ECATDataType.INTEGER16,
                                WarningMessage = "Warning: This will trigger a recalibration of the GX20's current sensing upon the next power cycle. Disconnect any motors from the GX20 before cycling the power.\nNote: You must write a value of 1234 for this to take place.",
                                ConfirmationMessage = "Write success. Recalibration will take place upon next power cycle. Please make sure to disconnect the motors from the GX20 before cycling power."
                            },
                            new()
                            {
                                Name = "Motor Accel (ms 0 to max)",
                                Index = 0xB000,
                                SubIndex = 0x7,
                                BitCount = 16,
                                Access = AccessType.ReadWrite,
                                DataType = ECATDataType.INTEGER16,
                            },
                            new()
                            {
                                Name = "Motor Decel (ms max to 0)",
                                Index = 0xB000,
                                SubIndex = 0x8,
                                BitCount = 16,
                                Access = AccessType.ReadWrite,
                                DataType = ECATDataType.INTEGER16,
                            },
                            new()
                            {
                                Name = "Firmware Version",
                                Index = 0xB000,
                                SubIndex = 9,
                                BitCount = 16,
                                Access = AccessType.Read,
                                DataType = ECATDataType.INTEGER16,
                                Display = SDODisplay.Hex
                            },
                            new()
                            {
                                Name = "Board Version",
                                Index = 0xB000,
                                SubIndex = 10,
                                BitCount = 16,
                                Access = AccessType.Read,
                                DataType = ECATDataType.INTEGER16,
                                Display = SDODisplay.Hex
                            },
                            new()
                            {
                                Name = "Firmware Mode",
                                Index = 0xB001,
                                SubIndex = 0,
                                BitCount = 8,
                                Access = AccessType.ReadWrite,
                                DataType = ECATDataType.INTEGER8,
                                Display = SDODisplay.Hex
                            },
                        }
                    }
                }
            }
        };

        /// <summary>
        /// No InitialDefaults or DataEvents are added, so both keep the empty collections
        /// SlaveProfile creates, and nothing is read on connect. The ECAT entry differs from the
        /// GX20 family. It uses Settings ZeroAliasing instead of None, Eep_id 60484 with Eep_rev 1,
        /// and four inputs and four outputs. SdoObjects is set to Array.Empty rather than left
        /// null, so code walking the list sees zero items. As with GX20, Protocols also includes
        /// EthernetIP, but only an ECAT profile is registered.
        /// </summary>
        public static SlaveProfile ProfECIO4x4 { get; } = new SlaveProfile
        {
            Locked = true,
            Name = "ECIO 4x4",
            DisplayName = "ECIO 4x4",
            Protocols = SlaveProtocol.ECAT | SlaveProtocol.EthernetIP,

            //Address Tags Tables Replacement
            AddressTags =
            {
                new AddressTag
                {
                    // There are 17 tags in pairs of aliases. IN1/S1 to IN4/S4 address IN 0 to 3,
                    // and Q1/OUTPUT1 to Q4/OUTPUT4 address OUT 0 to 3. PWR stands alone at IN 4.
                    // Every entry uses FileAttribute.None with no bitmask, so each tag names a
                    // whole slot rather than a bit within one. A new alias must copy the Type and
                    // Index of its partner so that both texts reach the same slot.
                    SearchText = "IN1",
                    Type = FileType.IN,
                    Index = 0,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "S1",
                    Type = FileType.IN,
                    Index = 0,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "IN2",
                    Type = FileType.IN,
                    Index = 1,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "S2",
                    Type = FileType.IN,
                    Index = 1,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "IN3",
                    Type = FileType.IN,
                    Index = 2,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "S3",
                    Type = FileType.IN,
                    Index = 2,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "IN4",
                    Type = FileType.IN,
                    Index = 3,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "S4",
                    Type = FileType.IN,
                    Index = 3,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "PWR",
                    Type = FileType.IN,
                    Index = 4,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "Q1",
                    Type = FileType.OUT,
                    Index = 0,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "OUTPUT1",
                    Type = FileType.OUT,
                    Index = 0,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "Q2",
                    Type = FileType.OUT,
                    Index = 1,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "OUTPUT2",
                    Type = FileType.OUT,
                    Index = 1,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "Q3",
                    Type = FileType.OUT,
                    Index = 2,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "OUTPUT3",
                    Type = FileType.OUT,
                    Index = 2,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "Q4",
                    Type = FileType.OUT,
                    Index = 3,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "OUTPUT4",
                    Type = FileType.OUT,
                    Index = 3,
                    Attribute = FileAttribute.None
                },
            },

            ProtocolProfiles =
            {
                    {
                        SlaveProtocol.ECAT, new ECATProfile
                        {
                            Eep_man = 1421,
                            Eep_id = 60484,
                            Eep_rev = 1,
                            Settings = ECATSettings.ZeroAliasing,
                            InputIndex = 0,
                            InputCount = 4,
                            OutputIndex = 0,
                            OutputCount = 4,
                            RxPDOMap = new ECxPDOMap
                            {
                                IsFixed = true,
                                IsMandatory = true,
                                PdoObjectCount = 1,
                                PdoID = 0x1600,
                                PdoOBJ = new PdoObject[]
                                {
                                    new()
                                    {
                                        // The receive map is one 16-bit binary word at byte offset
                                        // 0, so it spans 2 bytes, and PdoObjectCount is 1. Only 4
                                        // of its 16 bits are marked as used, matching OutputCount
                                        // 4 and the OUT indices 0 to 3 that Q1 to Q4 and OUTPUT1
                                        // to OUTPUT4 address. Adding another entry means raising
                                        // PdoObjectCount and giving the entry an offset of at
                                        // least 2.
                                        Name = "Digital Outputs",
                                        Units = "",
                                        ObjectID = 0x7000,
                                        SubIndex = 1,
                                        LengthBits = 16,
                                        Offset = 0,
                                        Format = PDOFormat.Binary,
                                        UtilizedBits = 4,
                                    },
                                }
                            },
                            TxPDOMap = new ECxPDOMap
                            {
                                IsFixed = true,
                                IsMandatory = true,
                                PdoObjectCount = 1,
                                PdoID = 0x1A00,
                                PdoOBJ = new PdoObject[]
                                {
                                    new()
                                    {
                                        // The transmit map mirrors the receive map: one 16-bit
                                        // binary word from object 0x6000, subindex 1, at offset 0,
                                        // with 4 used bits and PdoObjectCount 1. Those four bits
                                        // match InputCount 4 and the IN indices 0 to 3 used by IN1
                                        // to IN4 and S1 to S4.
                                        Name = "Digital Inputs",
                                        Units = "",
                                        ObjectID = 0x6000,
                                        SubIndex = 1,
                                        LengthBits = 16,
                                        Offset = 0,
                                        Format = PDOFormat.Binary,
                                        UtilizedBits = 4,
                                    }
                                }
                            },
                            SdoObjects = Array.Empty<SdoObject>()
                        }
                    }
            }
        };

        /// <summary>
        /// Like ECIO 4x4, this profile adds no InitialDefaults or DataEvents and sets SdoObjects to
        /// an empty array, so it has no connect-time reads and no SDO entries. Its ECAT entry uses
        /// ZeroAliasing, Eep_id 60512 and Eep_rev 1. It declares 8 inputs and 8 outputs, while its
        /// receive and transmit maps are wider and mix byte-sized binary fields with 16-bit decimal
        /// values. Protocols again lists EthernetIP, but ProtocolProfiles holds only the ECAT
        /// entry.
        /// </summary>
        public static SlaveProfile ProfECS1 { get; } = new SlaveProfile
        {
            Locked = true,
            Name = "ECS1",
            DisplayName = "ECS1",
            Protocols = SlaveProtocol.ECAT | SlaveProtocol.EthernetIP,

            //Address Tags Tables Replacement
            AddressTags =
            {
                new AddressTag
                {
                    // There are 16 tags: the same IN1/S1 to IN4/S4 and Q1/OUTPUT1 to Q4/OUTPUT4
                    // alias pairs as ECIO 4x4, without the PWR entry. All of them use
                    // FileAttribute.None on IN or OUT indices 0 to 3. Each pair of texts resolves
                    // to one identical slot, so renaming or re-indexing one member without the
                    // other splits them onto different data.
                    SearchText = "IN1",
                    Type = FileType.IN,
                    Index = 0,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "S1",
                    Type = FileType.IN,
                    Index = 0,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "IN2",
                    Type = FileType.IN,
                    Index = 1,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "S2",
                    Type = FileType.IN,
                    Index = 1,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "IN3",
                    Type = FileType.IN,
                    Index = 2,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "S3",
                    Type = FileType.IN,
                    Index = 2,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "IN4",
                    Type = FileType.IN,
                    Index = 3,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "S4",
                    Type = FileType.IN,
                    Index = 3,
                    Attribute = FileAttribute.None,
                },
                new AddressTag
                {
                    SearchText = "Q1",
                    Type = FileType.OUT,
                    Index = 0,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "OUTPUT1",
                    Type = FileType.OUT,
                    Index = 0,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "Q2",
                    Type = FileType.OUT,
                    Index = 1,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "OUTPUT2",
                    Type = FileType.OUT,
                    Index = 1,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "Q3",
                    Type = FileType.OUT,
                    Index = 2,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "OUTPUT3",
                    Type = FileType.OUT,
                    Index = 2,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "Q4",
                    Type = FileType.OUT,
                    Index = 3,
                    Attribute = FileAttribute.None
                },
                new AddressTag
                {
                    SearchText = "OUTPUT4",
                    Type = FileType.OUT,
                    Index = 3,
                    Attribute = FileAttribute.None
                },
            },

            ProtocolProfiles =
            {
                    {
                        SlaveProtocol.ECAT, new ECATProfile
                        {
                            Eep_man = 1421,
                            Eep_id = 60512,
                            Eep_rev = 1,
                            Settings = ECATSettings.ZeroAliasing,
                            InputIndex = 0,
                            InputCount = 8,
                            OutputIndex = 0,
                            OutputCount = 8,
                            RxPDOMap = new ECxPDOMap
                            {
                                IsFixed = true,
                                IsMandatory = true,
                                PdoObjectCount = 6,
                                PdoID = 0x1600,
                                PdoOBJ = new PdoObject[]
                                {
                                    new()
                                    {
                                        // Offsets are in bytes. Four 8-bit fields fill bytes 0 to
                                        // 3, then two 16-bit decimal values fill bytes 4 to 5 and
                                        // 6 to 7, so the map spans 8 bytes with PdoObjectCount 6.
                                        // The PADDING entry occupies byte 3 so that the analog
                                        // outputs start on an even offset. It is counted in the
                                        // six and sets no UtilizedBits. Relays J6 marks 6 of its 8
                                        // bits as used, and both output bytes mark all 8.
                                        Name = "Digital Outputs J5",
                                        Units = "",
                                        ObjectID = 0x7000,
                                        SubIndex = 1,
                                        LengthBits = 8,
                                        Offset = 0,
                                        Format = PDOFormat.Binary,
                                        UtilizedBits = 8,
                                    },
                                    new()
                                    {
                                        Name = "Digital Outputs J9",
                                        Units = "",
                                        ObjectID = 0x7000,
                                        SubIndex = 2,
                                        LengthBits = 8,
                                        Offset = 1,
                                        Format = PDOFormat.Binary,
                                        UtilizedBits = 8,
                                    },
                                    new()
                                    {
                                        Name = "Relays J6",
                                        Units = "",
                                        ObjectID = 0x7000,
                                        SubIndex = 3,
                                        LengthBits = 8,
                                        Offset = 2,
                                        Format = PDOFormat.Binary,
                                        UtilizedBits = 6,
                                    },
                                    new()
                                    {
                                        Name = "PADDING",
                                        Units = "",
                                        ObjectID = 0x7000,
                                        SubIndex = 4,
                                        LengthBits = 8,
                                        Offset = 3,
                                        Format = PDOFormat.Binary,
                                    },
                                    new()
                                    {
                                        Name = "Analog Out J7 0",
                                        Units = "",
                                        ObjectID = 0x7002,
                                        SubIndex = 1,
                                        LengthBits = 16,
                                        Offset = 4,
                                        Format = PDOFormat.Decimal,
                                    },
                                    new()
                                    {
                                        Name = "Analog Out J7 1",
                                        Units = "",
                                        ObjectID = 0x7002,
                                        SubIndex = 2,
                                        LengthBits = 16,
                                        Offset = 6,
                                        Format = PDOFormat.Decimal,
                                    },
                                }
                            },
                            TxPDOMap = new ECxPDOMap
                            {
                                IsFixed = true,
                                IsMandatory = true,
                                PdoObjectCount = 10,
                                PdoID = 0x1A00,
                                PdoOBJ = new PdoObject[]
                                {
                                    new()
                                    {
                                        // There are ten entries, matching PdoObjectCount 10. Bytes
                                        // 0 and 1 are 8-bit binary digital inputs. Six 16-bit
                                        // decimal values follow at offsets 2, 4, 6, 8, 10 and 12:
                                        // four analog inputs and two encoder readings. Two 8-bit
                                        // binary encoder status bytes sit at 14 and 15, so the map
                                        // spans 16 bytes. Each offset equals the previous offset
                                        // plus that entry's LengthBits divided by 8. A change in
                                        // one entry's width therefore shifts every entry after it.
                                        Name = "Digital Inputs J12",
                                        Units = "",
                                        ObjectID = 0x6000,
                                        SubIndex = 1,
                                        LengthBits = 8,
                                        Offset = 0,
                                        Format = PDOFormat.Binary,
                                        UtilizedBits = 8,
                                    },
                                    new()
                                    {
                                        Name = "Digital Inputs J10",
                                        Units = "",
                                        ObjectID = 0x6000,
                                        SubIndex = 1,
                                        LengthBits = 8,
                                        Offset = 1,
                                        Format = PDOFormat.Binary,
                                        UtilizedBits = 8,
                                    },
                                    new()
                                    {
                                        Name = "Analog In J7 0",
                                        Units = "",
                                        ObjectID = 0x6002,
                                        SubIndex = 2,
                                        LengthBits = 16,
                                        Offset = 2,
                                        Format = PDOFormat.Decimal
                                    },
                                    new()
                                    {
                                        Name = "Analog In J7 1",
                                        Units = "",
                                        ObjectID = 0x6002,
                                        SubIndex = 2,
                                        LengthBits = 16,
                                        Offset = 4,
                                        Format = PDOFormat.Decimal
                                    },
                                    new()
                                    {
                                        Name = "Analog In J7 2",
                                        Units = "",
                                        ObjectID = 0x6002,
                                        SubIndex = 2,
                                        LengthBits = 16,
                                        Offset = 6,
                                        Format = PDOFormat.Decimal
                                    },
                                    new()
                                    {
                                        Name = "Analog In J7 3",
                                        Units = "",
                                        ObjectID = 0x6002,
                                        SubIndex = 2,
                                        LengthBits = 16,
                                        Offset = 8,
                                        Format = PDOFormat.Decimal
                                    },
                                    new()
                                    {
                                        Name = "Encoder J3 0",
                                        Units = "",
                                        ObjectID = 0x6002,
                                        SubIndex = 2,
                                        LengthBits = 16,
                                        Offset = 10,
                                        Format = PDOFormat.Decimal
                                    },
                                    new()
                                    {
                                        Name = "Encoder J3 1",
                                        Units = "",
                                        ObjectID = 0x6002,
                                        SubIndex = 2,
                                        LengthBits = 16,
                                        Offset = 12,
                                        Format = PDOFormat.Decimal
                                    },
                                    new()
                                    {
                                        Name = "Encoder J3 0 Status",
                                        Units = "",
                                        ObjectID = 0x6008,
                                        SubIndex = 1,
                                        LengthBits = 8,
                                        Offset = 14,
                                        Format = PDOFormat.Binary,
                                        UtilizedBits = 8,
                                    },
                                    new()
                                    {
                                        Name = "Encoder J3 1 Status",
                                        Units = "",
                                        ObjectID = 0x6008,
                                        SubIndex = 1,
                                        LengthBits = 8,
                                        Offset = 15,
                                        Format = PDOFormat.Binary,
                                        UtilizedBits = 8,
                                    },
                                }
                            },
                            SdoObjects = Array.Empty<SdoObject>()
                        }
                    }
            }
        };

        /// <summary>
        /// JALDANIX-based profile with no tags, defaults or data events. Protocols also includes
        /// EthernetIP, but ProtocolProfiles has only a JALDANIX entry, so ECATProfile returns null for
        /// this profile. Unlike the others, this is a public static field rather than a get-only
        /// property.
        /// </summary>
        public static SlaveProfile Prof3GOCTO = new SlaveProfile
        { 
            Locked = true,
            Name = "3G/OCTO",
            DisplayName = "3G/OCTO",
            Protocols = SlaveProtocol.JALDANIX | SlaveProtocol.EthernetIP,
            
            ProtocolProfiles =
            {
                {
                    SlaveProtocol.JALDANIX, new JALDANIXProfile()
                }
            }
        };
    }
}
