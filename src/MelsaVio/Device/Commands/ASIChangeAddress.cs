using static MelsaVio.Device.Comms;

namespace MelsaVio.Device.Commands
{
    /// <summary>
    /// Command to instruct ASI Device Address change.
    /// The change is applied when a slave device detects a line silence time
    /// </summary>
    public class ASIChangeAddress : ISlaveCommand
    {
        readonly byte oldAddress;
        readonly byte newAddress;

        public ASIChangeAddress(byte oldAddress, byte newAddress)
        {
            this.oldAddress = oldAddress;
            this.newAddress = newAddress;
        }

        /// <summary>
        /// The same argument layout with code 0x00. Sending this does not mean the address has
        /// changed, since the slave applies it only after line silence.
        /// </summary>
        public MsgGeneric Compile()
        {
            return new MsgGeneric()
            {
                dwArg1 = 0x00,
                dwArg2 = oldAddress,
                dwArg3 = newAddress,
            };
        }
    }
}
