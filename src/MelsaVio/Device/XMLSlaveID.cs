/*
 * Holds a slave's protocol and ID as XML attributes, with value equality over both fields and a
 * FileScope built from them.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using MelsaVio.Ladder;
using System.ComponentModel;

namespace MelsaVio.Device
{
    public struct XMLSlaveID : IEquatable<XMLSlaveID>
    {
        [XmlAttribute("PROTO"), DefaultValue( SlaveProtocol.Invalid ) ] public SlaveProtocol Protocol;
        [XmlAttribute("ID"), DefaultValue(0)] public byte ID; // A field cannot be both an attribute and an element as far as the serialiser is concerned

        /// <summary>
        /// Only the protocol decides emptiness, so an Invalid protocol counts as empty whatever the
        /// ID.
        /// </summary>
        public bool Empty => Protocol == SlaveProtocol.Invalid;
        public FileScope Scope => new FileScope(Protocol, ScopeSubType.Absolute, ID);

        public override bool Equals([NotNullWhen(true)] object? obj)
        {
            if( obj is XMLSlaveID other )
            {
                return Equals(other);
            }

            return false;
        }

        public bool Equals(XMLSlaveID other)
        {
            return other.Protocol == Protocol && other.ID == ID;
        }

        /// <summary>
        /// Combines the same two fields that Equals compares, so equal values hash alike.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Protocol, ID);
    }
}
