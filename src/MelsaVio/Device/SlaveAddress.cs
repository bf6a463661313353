using System;
using System.Diagnostics.CodeAnalysis;

namespace MelsaVio.Device
{
    /// <summary>
    /// Bus address of a slave as written in an absolute ladder scope ("E3" is address 3).
    /// </summary>
    public readonly struct SlaveAddress : IEquatable<SlaveAddress>
    {
        public byte Address { get; init; }

        public SlaveAddress(byte address)
        {
            Address = address;
        }

        /// <summary>
        /// EtherCAT addresses start at 1 and index the config array from 0, so address 0 gives an
        /// invalid index.
        /// </summary>
        public SlaveIndex ToECATSlaveIndex() => new(Address - 1);

        public static implicit operator byte(SlaveAddress address) => address.Address;

        public bool Equals(SlaveAddress other) => Address == other.Address;
        public override bool Equals([NotNullWhen(true)] object? obj) => obj is SlaveAddress other && Equals(other);
        public override int GetHashCode() => Address.GetHashCode();
    }
}
