/*
 * Holds a device profile's tags, defaults, data events and per-protocol settings. It also gives
 * typed lookups for the ECAT and JALDANIX entries and compiles a profile config into a four-byte
 * record.
 */
using System.Collections.Generic;
using MelsaVio.Ladder;

namespace MelsaVio.Device
{
    public partial class SlaveProfile : ICompilable<SlaveProfileConfig>
    {
        public string Name { get; set; } = "";

        public List<AddressTag> AddressTags { get; } = new List<AddressTag>();
            
        public Dictionary<string, double> InitialDefaults { get; set; } = new Dictionary<string, double>();

        public List<ISlaveDataEvent> DataEvents { get; set; } = new List<ISlaveDataEvent>();

        public Dictionary<SlaveProtocol, ProtocolProfile> ProtocolProfiles { get; set; } = new Dictionary<SlaveProtocol, ProtocolProfile>();

        public bool Locked { get; init; }

        public string DisplayName { get; set; }

        public SlaveProtocol Protocols { get; set; }

        /// <summary>
        /// Returns null when there is no ECAT key, or when the stored entry is not an ECATProfile,
        /// because of the as cast.
        /// </summary>
        public ECATProfile ECATProfile => this.ProtocolProfiles.TryGetValue(SlaveProtocol.ECAT, out var p) ? p as ECATProfile : null;

        public JALDANIXProfile JALDANIXProfile => this.ProtocolProfiles.TryGetValue(SlaveProtocol.JALDANIX, out var p) ? p as JALDANIXProfile : null;

        public bool Compile(SlaveProfileConfig profileConfig, System.IO.BinaryWriter writer)
        {
            byte speed = 50;

            // A null config or a missing "SPEED" key keeps 50. The byte cast truncates, so 75.9
            // becomes 75.
            if (profileConfig != null && profileConfig.DefaultValues.TryGetValue("SPEED", out var value)) 
                speed = (byte)value;

            // Always writes exactly four bytes, speed and then three zeros, and always returns
            // true.
            writer.Write(speed);
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write((byte)0);
            return true;
        }

        public override string ToString() => this.Name;
    }
}
