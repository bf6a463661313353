/*
 * Describes slave devices for the compiled device image and for live polling. SlaveConfig and
 * ExtendedFormat write fixed-size binary records through Compile, field by field in declaration
 * order. SlaveSDOEvent reads one SDO object from a slave and stores the value in the SlaveStatus
 * dictionary under the event's name. QueuedSlaveEvent bundles an event with the session, slave
 * address, profile and status it needs, so the read can run later through Process.
 */
using System.Linq;
using MelsaVio.Ladder;

namespace MelsaVio.Device
{

    public class SlaveConfig : ICompilable
    {
        public byte profile;
        public byte address;
        public byte reserved1, reserved2;

        /// <summary>
        /// A profile byte of 0xff is also what an unmatched profile name compiles to in
        /// XMLSlaveConfig.Compile (index -1 cast to byte), so Empty matches a slot without a
        /// profile.
        /// </summary>
        public static SlaveConfig Empty { get; } = new SlaveConfig { address = 0, profile = 0xff };
        /// <summary>
        /// Writes a 4-byte record in this order: profile, address, then the two reserved bytes; the
        /// reader of the image depends on that order.
        /// </summary>
        public bool Compile(BinaryWriter writer)
        {
            writer.Write(this.profile);
            writer.Write(this.address);
            writer.Write(this.reserved1);
            writer.Write(this.reserved2);
            return true;
        }
    }

    /// <summary>
    /// Defines the live status of an attached slave device. Stores polling addresses generically via a dictionary of event names to ulong, with some built-in accessors.
    /// </summary>
    public class SlaveStatus
    {
        /// <summary>
        /// Keyed by SlaveSDOEvent.Name; ReadData overwrites the entry on each read and removes it
        /// when the profile cannot supply the object.
        /// </summary>
        public Dictionary<string, ulong> Dictionary { get; } = [];

        public byte PhysicalAddress { get; set; }
        public byte AliasAddress { get; set; }
    }

    public class SlaveSDOEvent : ISlaveDataEvent
    {
        public required string Name { get; init; }
        public required int Index { get; init; }
        public required int SubIndex { get; init; }
        public Func<SlaveStatus, bool>? Condition { get; init; }
        public required int RetryLimit { get; init; }
        public required IEnumerable<SlaveDataTrigger> Triggers { get; init; }

        public async Task<int> ReadData(Session session, byte slaveID, SlaveProfile profile, SlaveStatus status)
        {

            // A false condition skips the read with code 0 and leaves any earlier value in the
            // dictionary untouched.
            if (this.Condition is Func<SlaveStatus, bool> condition && !condition(status))
                return 0;

            var ecatProfile = profile.ECATProfile;

            if (ecatProfile is null)
            {
                // Drops the previous value so no reading remains for an event this profile cannot
                // serve.
                status.Dictionary.Remove(Name);
                return -5;
            }

            // Only the first object with the matching index and sub-index is used.
            var sdo = ecatProfile.SdoObjects.FirstOrDefault(x => x.Index == this.Index && x.SubIndex == this.SubIndex);
            if (sdo is null)
            {
                status.Dictionary.Remove(Name);
                return -6;
            }

            // The addressing mode comes from the project settings and falls back to physical
            // addressing when there is no project; the result is stored even when the returned
            // code is non-zero.
            var (code, result) = await session.ReadSdo(slaveID, session.Device.Project?.ProjectSettings.PhysicalAddressing ?? true, sdo);
            status.Dictionary[Name] = result;

            return code;
        }
    }

    public struct QueuedSlaveEvent
    {
        public required ISlaveDataEvent DataEvent { get; init; }
        public int RetryCount { get; init; }
        public required Session Session { get; init; }
        public required byte SlaveAddress { get; init; }
        public required SlaveProfile Profile { get; init; }
        public required SlaveStatus Status { get; init; }

        /// <summary>
        /// Returns negative error code, or ZERO for successfully continuing.
        /// </summary>
        public async Task<int> Process()
        {
            return await this.DataEvent.ReadData(this.Session, this.SlaveAddress, Profile, Status);
        }
    }

    public struct ExtendedFormat : ICompilable
    {
        public float multiplier;
        public float offset;

        public byte min, max, reserved1, reserved2;

        public ExtendedFormat(float multiplier, float offset, float min, float max)
        {
            this.multiplier = multiplier;
            this.offset = offset;
            // Scales min into 0..255 relative to offset and multiplier: with multiplier 10 and
            // offset 0, a min of 2 gives round(2*255/10) = 51, while a max of 12 gives 306 and is
            // clamped to 255; values below offset clamp to 0.
            this.min = (byte)Math.Max(Math.Min(Math.Round((min - offset) * 255f / multiplier), 255f), 0);
            this.max = (byte)Math.Max(Math.Min(Math.Round((max - offset) * 255f / multiplier), 255f), 0);
            reserved2 = reserved1 = 0;
        }

        public static ExtendedFormat Empty = new();

        /// <summary>
        /// Writes 12 bytes: two 4-byte floats, then min, max and the two reserved bytes.
        /// </summary>
        public bool Compile(BinaryWriter writer)
        {
            writer.Write(this.multiplier);
            writer.Write(this.offset);
            writer.Write(this.min);
            writer.Write(this.max);
            writer.Write(this.reserved1);
            writer.Write(this.reserved2);
            return true;

        }
    }
}
