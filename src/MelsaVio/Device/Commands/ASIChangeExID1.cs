using static MelsaVio.Device.Comms;

namespace MelsaVio.Device.Commands
{
    /// <summary>
    /// Command to change exID of a slave device running Protocol v1.0
    /// </summary>
    public class ASIChangeExID1 : ISlaveCommand
    {
        readonly byte Address;
        readonly byte ID;

        /// <summary>
        /// Command to change exID of a slave device running Protocol v1.0
        /// </summary>
        /// <param name="Address">Slave address to change</param>
        /// <param name="ID">New-exID to change to</param>
        public ASIChangeExID1(byte Address, byte ID)
        {
            this.Address = Address;
            this.ID = ID;
        }

        /// <summary>
        /// dwArg1 carries the command code, dwArg2 the slave address and dwArg3 the new exID.
        /// Neither byte is range-checked here.
        /// </summary>
        public MsgGeneric Compile()
        {
            return new MsgGeneric()
            {
                dwArg1 = 0x05,
                dwArg2 = Address,
                dwArg3 = ID,
            };
        }
    }
}
