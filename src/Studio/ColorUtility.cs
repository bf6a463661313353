/*
 * Maps an integer index and a brightness factor to an opaque color, taken from a fixed color
 * table. GetUniqueColor reduces the index into the table. ScaleChannel then multiplies the red,
 * green and blue bytes of the chosen entry (bits 16, 8 and 0) by the brightness. Each result is
 * clamped to 0..255.
 */
namespace MelsaVio
{
    static class ColorUtility
    {
        /// <summary>
        /// Each entry holds red, green and blue in its low three bytes, as ScaleChannel reads them.
        /// The top byte is ignored because alpha is always set to 255.
        /// </summary>
        static int[] UniqueColors =
        {
            255,
            0x00FF0000,
            0x0000FF00,
            0x00FFFF00,
            0x00FF00FF,
            0x0000FFFF,

            0x00800000,
            0x00008000,
            128,
            0x00808000,
            0x00800080,
            0x00008080,
            0x00808080,

            0x00C00000,
            0x0000C000,
            0x000000C0,
            0x00C0C000,
            0x00C000C0,
            0x0000C0C0,
            0x00C0C0C0,

            0x00400000,
            0x00004000,
            0x00000040,
            0x00404000,
            0x00400040,
            0x00004040,
            0x00404040,
            0x00200000,
            0x00002000,
            0x00000020,
            0x00202000,
            0x00200020,
            0x00002020,
            0x00202020,
            0x00600000,
            0x00006000,
            0x00000060,
            0x00606000,
            0x00600060,
            0x00006060,
            0x00606060,
            0x00A00000,
            0x0000A000,
            0x000000A0,
            0x00A0A000,
            0x00A000A0,
            0x0000A0A0,
            0x00A0A0A0,
            0x00E00000,
            0x0000E000,
            0x000000E0,
            0x00E0E000,
            0x00E000E0,
            0x0000E0E0,
            0x00E0E0E0
        };

        public static Color GetUniqueColor(int i, float brightness)
        {
            // The C# remainder keeps the sign of i. With the 55 entries, i = 57 picks entry 2, but
            // i = -3 stays -3 and Math.Max turns it into entry 0. So every negative index gives
            // the first color.
            i %= UniqueColors.Length;
            i = Math.Max(0, i);

            int c = UniqueColors[i];
            return Color.FromArgb(255, ScaleChannel(c, 16, brightness), ScaleChannel(c, 8, brightness), ScaleChannel(c, 0, brightness));
        }

        private static int ScaleChannel(int color, int shift, float brightness)
        {
            // Shifts the channel into the low byte, scales it and truncates toward zero. For
            // example, a channel of 0xC0 = 192 gives 96 at brightness 0.5, while 288 at 1.5 is
            // clamped to 255.
            return Math.Min(255, Math.Max(0, (int)(((color >> shift) & 0xFF) * brightness)));
        }
    }
}
