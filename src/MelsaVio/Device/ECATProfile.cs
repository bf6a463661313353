/*
 * Describes one ECAT slave profile: the three Eep_ values, settings flags, input and output word
 * indices, Rx and Tx PDO maps and SDO objects. It also provides two shared static instances, one
 * all-zero and one filled with sample values. LogicalToPhysical first passes the scope through
 * ResolveScope, then maps a ladder file type and index to a bool, bit-mask or integer address.
 * Compile writes the header fields in a fixed order, followed by both PDO maps.
 */
using System.IO;
using System.Xml.Serialization;
using MelsaVio.Ladder;

namespace MelsaVio.Device
{
    public class ECATProfile : ProtocolProfile
    {
        /// <summary>
        /// Written by Compile as two bytes between InputIndex and the PDO maps; it stays 0 unless
        /// set.
        /// </summary>
        public short reserved;

        /// <summary>
        /// A single static instance whose properties are settable, so a change made through one
        /// user is seen by all.
        /// </summary>
        public static ECATProfile Empty { get; } = new ECATProfile()
        {
            Eep_id = 0,
            Eep_man = 0,
            Eep_rev = 0,
            InputCount = 0,
            InputIndex = 0,
            OutputCount = 0,
            OutputIndex = 0,
            RxPDOMap = new(),
            SdoObjects = [],
            Settings = ECATSettings.None,
            TxPDOMap = new(),
        };

        /// <summary>
        /// In both maps the PdoObjectCount matches the number of entries, and each 16-bit object
        /// sits at the next 2-byte offset (Rx 0 and 2, Tx 0 through 10).
        /// </summary>
        public static ECATProfile DesignSample { get; } = new ECATProfile()
        {
            Eep_man = 1421,
            Eep_id = 60448,
            Eep_rev = 2,

            Settings = ECATSettings.None,

            InputIndex = 0,
            InputCount = 4,

            OutputIndex = 0,
            OutputCount = 3,

            SdoObjects = [
            new()
            {
                Name = "TEST",
                Index = 0xB000,
                SubIndex = 1,
                BitCount = 16,
                Access = AccessType.ReadWrite,
                DataType = ECATDataType.INTEGER16
            },

            new()
            {
                Name = "M2 Current Offset",
                Index = 0xB000,
                SubIndex = 2,
                BitCount = 16,
                Access = AccessType.ReadWrite,
                DataType = ECATDataType.INTEGER16
            },
            new()
            {
                Name = "M1 MicroAmps Per Count",
                Index = 0xB000,
                SubIndex = 3,
                BitCount = 16,
                Access = AccessType.ReadWrite,
                DataType = ECATDataType.INTEGER16
            },
            new()
            {
                Name = "M2 MicroAmps Per Count",
                Index = 0xB000,
                SubIndex = 4,
                BitCount = 16,
                Access = AccessType.ReadWrite,
                DataType = ECATDataType.INTEGER16
            }],

            RxPDOMap = new()
            {
                IsFixed = true,
                IsMandatory = true,
                PdoObjectCount = 2,
                PdoID = 0x1600,
                PdoOBJ =
                [
                new PdoObject()
                {
                    // Binary format with UtilizedBits 3 uses only 3 of the 16 bits, while the next
                    // object leaves Format and UtilizedBits at their defaults.
                    Name= "Enables, Direction",
                    Units= "",
                    ObjectID=0x7000,
                    SubIndex=0x01,
                    LengthBits=16,
                    Offset=0,
                    Format= PDOFormat.Binary,
                    UtilizedBits = 3,
                },
                new PdoObject()
                {
                    Name= "Speed Command",
                    Units= "% (0-100)",
                    ObjectID=0x7002,
                    SubIndex=0x01,
                    LengthBits=16,
                    Offset= 2,
                },
                ]
            },

            TxPDOMap = new()
            {
                IsFixed = true,
                IsMandatory = true,
                PdoObjectCount = 6,
                PdoID = 0x1A00,
                PdoOBJ =
                [
                new PdoObject()
                {
                    // Uses 4 of its 16 bits as binary flags; the five objects after it share
                    // object 0x6002 (0x06002 is the same value) with sub-indices 1 to 5.
                    Name= "PhotoEyes, Faults",
                    Units= "",
                    ObjectID=0x6000,
                    SubIndex=0x01,
                    LengthBits=16,
                    Offset=0,
                    Format= PDOFormat.Binary,
                    UtilizedBits = 4,
                },
                new PdoObject()
                {
                    Name= "Motor 1 Current",
                    Units= "mA",
                    ObjectID=0x6002,
                    SubIndex=0x01,
                    LengthBits=16,
                    Offset= 2
                },
                new PdoObject()
                {
                    Name = "Motor 2 Current",
                    Units= "mA",
                    ObjectID=0x6002,
                    SubIndex=0x02,
                    LengthBits=16,
                    Offset=4
                },
                new PdoObject()
                {
                    Name = "Input Voltage",
                    Units = "mV",
                    ObjectID = 0x06002,
                    SubIndex = 0x03,
                    LengthBits=16,
                    Offset = 6
                },
                new PdoObject()
                {
                    Name = "Motor 1 Peak Current",
                    Units = "mA",
                    ObjectID = 0x06002,
                    SubIndex = 0x04,
                    LengthBits = 16,
                    Offset = 8
                },
                new PdoObject()
                {
                    Name = "Motor 2 Peak Current",
                    Units = "mA",
                    ObjectID = 0x06002,
                    SubIndex = 0x05,
                    LengthBits = 16,
                    Offset = 10
                },
                ]
            }
        };

        public required uint Eep_man { get; set; }
        public required uint Eep_id { get; set; }
        public required uint Eep_rev { get; set; }
        /// <summary>
        /// XmlSerializer skips Settings and writes the public ZeroAliasing property instead, so
        /// only that flag is carried through XML.
        /// </summary>
        [XmlIgnore]
        public required ECATSettings Settings { get; set; }
        public bool ZeroAliasing
        {
            get => Settings.HasFlag(ECATSettings.ZeroAliasing);
            // Sets or clears just the ZeroAliasing bit and keeps the other flags; for example,
            // None plus true gives ZeroAliasing, and false then gives None again.
            set => Settings = value ? Settings | ECATSettings.ZeroAliasing : Settings & (~ECATSettings.ZeroAliasing);
        }
        public required byte OutputIndex { get; set; }
        public required byte OutputCount { get; set; }
        public required byte InputIndex { get; set; }
        public required byte InputCount { get; set; }
        public required ECxPDOMap RxPDOMap { get; set; }
        public required ECxPDOMap TxPDOMap { get; set; }
        public required SdoObject[] SdoObjects { get; set; }

        /// <summary>
        /// Placeholders are returned unchanged. An absolute ID is 1-based, so ID 1 becomes slot 0,
        /// while a slot ID is kept as is. Any other subtype, and absolute ID 0, give -1, which the
        /// unchecked cast turns into slot 255.
        /// </summary>
        public static FileScope ResolveScope(Project project, FileScope scope)
        {
            if (scope.SubType == ScopeSubType.LadderPlaceholder)
            {
                return scope;
            }

            int index = scope.SubType switch
            {
                ScopeSubType.Absolute => scope.ID - 1,
                ScopeSubType.FirmwareSlot => scope.ID,
                _ => -1,
            };

            return new FileScope(SlaveProtocol.ECAT, ScopeSubType.FirmwareSlot, unchecked((byte)index));
        }

        /// <summary>
        /// IN and OUT map to a single bit in the profile's own input or output word. The extended
        /// types map to the plain IN or OUT type: as a bit mask when bitmask is nonzero, as a
        /// single bit when the attribute is BIT0..BIT31, otherwise as a whole word. Other types
        /// give null.
        /// </summary>
        public override PhysicalAddress? LogicalToPhysical(Project project, FileScope scope, FileType type, byte index, FileAttribute attribute, uint bitmask)
        {
            // Resolving first means every returned address carries the slot scope, or the
            // unchanged placeholder.
            scope = ResolveScope(project, scope);

            // Arm order matters. A nonzero bitmask wins even when the attribute is a BIT value.
            // Attributes whose byte value is above BIT31 fall through to the whole-word arm. Plain
            // IN and OUT always use the profile's own word and take only index modulo 32 as the
            // bit, so index 35 becomes bit 3 of InputIndex.
            return type switch
            {
                FileType.IN or FileType.OUT
                    => new BoolAddress()
                    {
                        Type = type,
                        Scope = scope,
                        Index = type == FileType.IN ? InputIndex : OutputIndex,
                        BitIndex = unchecked((byte)(index % 32))
                    },

                FileType.INEX or FileType.OUTEX when bitmask > 0
                    => new BitMaskAddress()
                    {
                        Scope = scope,
                        Type = type switch
                        {
                            FileType.INEX => FileType.IN,
                            FileType.OUTEX => FileType.OUT,
                            _ => type
                        },
                        Index = index,
                        BitMask = bitmask,
                    },

                FileType.INEX or FileType.OUTEX when (byte)attribute <= (byte)FileAttribute.BIT31
                    => new BoolAddress()
                    {
                        Scope = scope,
                        Type = type switch
                        {
                            FileType.INEX => FileType.IN,
                            FileType.OUTEX => FileType.OUT,
                            _ => type
                        },
                        Index = index,
                        BitIndex = unchecked((byte)attribute)
                    },

                FileType.INEX or FileType.OUTEX
                    => new IntAddress()
                    {
                        Scope = scope,
                        Type = type switch
                        {
                            FileType.INEX => FileType.IN,
                            FileType.OUTEX => FileType.OUT,
                            _ => type
                        },
                        Index = index
                    },

                _ => null,
            };
        }

        /// <summary>
        /// Writes 4-byte values for the three Eep_ values and Settings, then one byte each for
        /// OutputIndex and InputIndex and two for reserved. That makes a 20-byte header before the
        /// PDO maps. InputCount, OutputCount and SdoObjects are not written, and the method always
        /// returns true.
        /// </summary>
        public override bool Compile(BinaryWriter writer)
        {
            writer.Write(Eep_man);
            writer.Write(Eep_id);
            writer.Write(Eep_rev);
            // Writes every flag in Settings, unlike the XML form.
            writer.Write((uint)Settings);
            writer.Write(OutputIndex);
            writer.Write(InputIndex);
            writer.Write(reserved);
            RxPDOMap.Compile(writer);
            TxPDOMap.Compile(writer);
            return true;
        }
    }
}
