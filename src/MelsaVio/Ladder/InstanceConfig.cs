using System.Runtime.InteropServices;

namespace MelsaVio.Ladder
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public class InstanceConfig
    {
        public byte binaryID;
        public byte initParamCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public LadderValue[] initParams = new LadderValue[10];
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] slaveMappings = new byte[16];
    }

    /// <summary>
    /// One value for one controller file, 8 bytes: the value, then index, type, bit and scope.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct LadderValue
    {
        public int value;
        public byte index;
        public FileType type;
        public FileAttribute attribute;
        public byte scope;
        public LadderValue(byte scope, PhysicalAddress address, double value)
        {
            this.scope = scope;
            index = address.Index;
            type = address.Type;
            // Bool addresses carry their bit number in the attribute; whole files have none.
            attribute = address is BoolAddress boolAddress ? (FileAttribute)boolAddress.BitIndex : FileAttribute.None;
            int val;
            switch (address)
            {
                case FloatAddress: // 32 bit float
                    {
                        // The float's bit pattern is stored in the int. For example, 1.0f is stored as
                        // 0x3F800000.
                        var valBytes = BitConverter.GetBytes((float)value);
                        val = BitConverter.ToInt32(valBytes, 0);
                    }
                    break;
                case BoolAddress: // 1 bit bool
                case BitMaskAddress:
                    // Any non-zero value becomes 1.
                    val = value != 0 ? 1 : 0;
                    break;
                default:
                    // The value is cast to an int, so the fraction is truncated: 3.9 becomes 3.
                    val = (int)value;
                    break;
            }
            this.value = val;
        }
    }
}
