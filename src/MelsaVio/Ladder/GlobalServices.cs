/*
 * Small helpers for ladder scopes and timer/counter state. GetSlaveProtocol maps the three slave
 * scope types to a SlaveProtocol and returns false, with SlaveProtocol.Invalid, for any other
 * scope. TCStatus reads a packed integer as separate flags.
 */
using MelsaVio.Device;
using System.Diagnostics.CodeAnalysis;

namespace MelsaVio.Ladder
{
    public static class ScopeTypeExtension
    {
        /// <summary>
        /// ASI, JALDANIX and ECAT are the only slave scopes, matching the scopes mapped by
        /// GetSlaveProtocol.
        /// </summary>
        public static bool IsSlaveScope(this ScopeType type) => type == ScopeType.ASI || type == ScopeType.JALDANIX || type == ScopeType.ECAT;
        public static bool GetSlaveProtocol(this ScopeType type, [NotNullWhen(true)] out SlaveProtocol protocol)
        {
            protocol = type switch
            {
                ScopeType.JALDANIX => SlaveProtocol.JALDANIX,
                ScopeType.ECAT => SlaveProtocol.ECAT,
                ScopeType.ASI => SlaveProtocol.ASIStandard,
                _ => SlaveProtocol.Invalid
            };
            return protocol != SlaveProtocol.Invalid;
        }
    }
    public struct TCStatus
    {
        private readonly int statusBits;
        public TCStatus(int statusBits) => this.statusBits = statusBits;
        /// <summary>
        /// Bit 0 is Done, bit 1 is Timing and bit 2 is Enabled. For example, statusBits 5 gives
        /// Done and Enabled true and Timing false; higher bits are ignored.
        /// </summary>
        public bool Done => (statusBits & 1) != 0;
        public bool Timing => (statusBits & 2) != 0;
        public bool Enabled => (statusBits & 4) != 0;
        public override string ToString() =>
            $"EN={Enabled}, TM={Timing}, DN={Done}]";
    }
}
