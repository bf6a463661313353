/*
 * Holds a remote device's MAC ID and interlock protocol for editing, offers IntellECAT and Smart3G
 * as the protocol choices, and compiles both into a fixed 16-byte binary record.
 */
using MelsaVio.Device;
using MelsaVio.ViewModel;

namespace MelsaVio.Ladder
{
    public class RemoteDevice : BaseVM, ICompilable
    {
        private byte macID;
        private InterlockProtocol protocol;

        public byte MacID
        {
            get => macID;
            set { macID = value; Raise(); }
        }

        public InterlockProtocol Protocol
        {
            get => protocol;
            set { protocol = value; Raise(); }
        }

        public int Position { get; set; }
        public List<InterlockProtocol> ProtocolChoices { get; }

        public static int Size => 16;

        /// <summary>
        /// The record is the MacID byte, then Protocol cast to one byte, then 2+4+4+4 zero bytes,
        /// which totals the 16 bytes that Size reports. The call always returns true.
        /// </summary>
        public bool Compile(BinaryWriter writer)
        {
            writer.Write(MacID);
            writer.Write((byte)Protocol);
            writer.Write((ushort)0);
            writer.Write((uint)0);
            writer.Write((uint)0);
            writer.Write((uint)0);

            return true;
        }

        public RemoteDevice()
        {
            protocol = InterlockProtocol.IntellECAT;
            
            ProtocolChoices = [
                InterlockProtocol.IntellECAT,
                InterlockProtocol.Smart3G
    ];

        }
    }
}
