/*
 * A plain value record of six unsigned integer fields, with no behavior or validation.
 */
namespace MelsaVio.Device
{
    public struct FWException
    {
        public uint key;
        public uint address;
        public uint type;
        public uint count;
        public uint instance;
        public uint rung;
    }
}
