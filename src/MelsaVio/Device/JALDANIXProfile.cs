/*
 * Maps ladder file addresses of JALDANIX slaves to physical addresses. ResolveScope turns an
 * absolute slave address into a slot. LogicalToPhysical then treats the index as 1-based and
 * splits the zero-based value into a word (index / 32) and a bit (index % 32).
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using MelsaVio.Ladder;

namespace MelsaVio.Device
{
    /// <summary>
    /// Slave profile for JALDANIX devices; it maps addresses but writes nothing to the binary output.
    /// </summary>
    [DataContract]
    public class JALDANIXProfile : ProtocolProfile
    {
        public JALDANIXProfile() { }

        public override bool Compile(BinaryWriter writer)
        {
            return true;
        }

        /// <summary>
        /// Absolute IDs are looked up by slave address in the project's mapped JALDANIX list, so the
        /// slot is the list position.
        /// </summary>
        public static FileScope ResolveScope(Project project, FileScope scope)
        {
            if (scope.SubType == ScopeSubType.LadderPlaceholder)
            {
                return scope;
            }

            // When no mapped entry has the address, FindIndex gives -1, which the unchecked cast
            // turns into slot 255.
            int fsid = scope.SubType switch
            {
                ScopeSubType.Absolute => Array.FindIndex(project.SlaveLibrary.MappedJALDANIX, x => x.address == scope.ID),
                ScopeSubType.FirmwareSlot => scope.ID,
                _ => -1
            };

            return new FileScope(SlaveProtocol.JALDANIX, ScopeSubType.FirmwareSlot, unchecked((byte)fsid));
        }

        public override PhysicalAddress? LogicalToPhysical(Project project, FileScope scope, FileType type, byte index, FileAttribute attribute, uint bitmask = 0)
        {
            scope = ResolveScope(project, scope);

            // Index 0 has no mapping; for example, index 33 becomes 32, which is word 1, bit 0.
            if (index == 0) return null;
            else index--;

            switch (type)
            {
                case FileType.STAT:
                    // A STAT attribute above BIT31 gives an integer address indexed by the whole
                    // zero-based index, not index / 32.
                    return (byte)attribute <= (byte)FileAttribute.BIT31 ? new BoolAddress { Scope = scope, Type = FileType.STAT, Index = unchecked((byte)(index / 32)), BitIndex = unchecked((byte)(index % 32)) }
                                     : new IntAddress { Scope = scope, Type = FileType.STAT, Index = index };
                case FileType.IN:
                case FileType.OUT:
                    {
                        // FULL selects the whole 32-bit word that holds the bit, and any other
                        // attribute selects the single bit.
                        if (attribute == FileAttribute.FULL)
                        {
                            return new IntAddress()
                            {
                                Scope = scope,
                                Type = type,
                                Index = unchecked((byte)(index / 32))
                            };
                        }
                        else
                        {
                            return new BoolAddress()
                            {
                                Scope = scope,
                                Type = type,
                                Index = unchecked((byte)(index / 32)),
                                BitIndex = unchecked((byte)(index % 32))
                            };
                        }
                    }

            }
            // Types other than STAT, IN and OUT have no JALDANIX mapping.
            return null;
        }
    }
}
