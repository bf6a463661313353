/*
 * Describes a fixed binary layout for native marshalling: fields are laid out in declared order
 * and packed on 4-byte boundaries, and MarshalAs fixes the arrays at 384 bytes and 29 uints.
 */
using System.Runtime.InteropServices;

namespace MelsaVio.Ladder
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class BinaryConfig
    {
        public uint binaryFormatID;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 384)]
        public byte[] fileCounts = new byte[384];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 29)]
        public uint[] reserved = new uint[29];
        public uint LadderCount;
        public uint binarySize;
    }
}
