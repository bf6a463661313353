using System.Collections.Generic;

namespace MelsaVio.Device
{
    /// <summary>
    /// Per-project settings of one slave profile, matched to the profile by Name. DefaultValues
    /// maps a location such as "SPEED" to the value compiled into the profile record.
    /// </summary>
    public class SlaveProfileConfig
    {
        public string Name { get; set; } = "";

        public Dictionary<string, double> DefaultValues { get; } = new Dictionary<string, double>();
    }
}
