using System.Reflection;

namespace MelsaVio.Properties
{
    /// <summary>
    /// The program's shared resources. The icons and images are blank placeholders made in code:
    /// the original artwork is not in the tree. LdrCmdFormat is read from the embedded
    /// Properties/Resources/LdrCmdFormat.xml.
    /// </summary>
    internal static class Resources
    {
        // Toolbox, explorer and window icons (placeholders).
        internal static Icon blank => BlankIcon();
        internal static Icon NOContact => BlankIcon();
        internal static Icon NCContact => BlankIcon();
        internal static Icon Compare => BlankIcon();
        internal static Icon OutputContact => BlankIcon();
        internal static Icon Move => BlankIcon();
        internal static Icon calculator => BlankIcon();
        internal static Icon Clock => BlankIcon();
        internal static Icon Reset => BlankIcon();
        internal static Icon Mail => BlankIcon();
        internal static Icon RungAbove => BlankIcon();
        internal static Icon RungBelow => BlankIcon();
        internal static Icon RungBranch => BlankIcon();
        internal static Icon Icon3g => BlankIcon();
        internal static Icon octo => BlankIcon();
        internal static Icon ECAT => BlankIcon();
        internal static Icon GX20 => BlankIcon();
        internal static Icon crossref1 => BlankIcon();
        internal static Icon Ladder => BlankIcon();
        internal static Icon conveyor => BlankIcon();

        // Images (placeholders).
        internal static Bitmap ASI => BlankBitmap();
        internal static Bitmap LadderFile => BlankBitmap();
        internal static Bitmap LadderFile__Running_ => BlankBitmap();
        internal static Bitmap Ladder_Control => BlankBitmap();
        internal static Bitmap error => BlankBitmap();
        internal static Bitmap warning => BlankBitmap();
        internal static Bitmap info => BlankBitmap();

        /// <summary>
        /// XML description of how each ladder command is drawn.
        /// </summary>
        internal static string LdrCmdFormat => ReadText("MelsaVio.Properties.LdrCmdFormat.xml");

        static string ReadText(string name)
        {
            using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
            using var reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }

        /// <summary>
        /// A new fully transparent 16x16 bitmap.
        /// </summary>
        static Bitmap BlankBitmap() => new(16, 16);

        /// <summary>
        /// A new fully transparent 16x16 icon, built as a one-image .ico file (32-bit colour plus
        /// the AND mask) so it loads the same way on every platform.
        /// </summary>
        static Icon BlankIcon()
        {
            const int size = 16;
            const int pixelBytes = size * size * 4;
            const int maskBytes = size * 4;             // each 16-pixel mask row padded to 32 bits
            const int imageBytes = 40 + pixelBytes + maskBytes;

            using var stream = new MemoryStream();
            using (var w = new BinaryWriter(stream, System.Text.Encoding.ASCII, true))
            {
                // ICONDIR
                w.Write((short)0);
                w.Write((short)1);
                w.Write((short)1);
                // ICONDIRENTRY
                w.Write((byte)size);
                w.Write((byte)size);
                w.Write((byte)0);
                w.Write((byte)0);
                w.Write((short)1);
                w.Write((short)32);
                w.Write(imageBytes);
                w.Write(6 + 16);
                // BITMAPINFOHEADER; the height counts the colour and mask halves together.
                w.Write(40);
                w.Write(size);
                w.Write(size * 2);
                w.Write((short)1);
                w.Write((short)32);
                w.Write(0);
                w.Write(pixelBytes + maskBytes);
                w.Write(0);
                w.Write(0);
                w.Write(0);
                w.Write(0);
                // Colour: all zero, alpha 0. Mask: all set, i.e. transparent.
                w.Write(new byte[pixelBytes]);
                for (var i = 0; i < maskBytes; i++)
                    w.Write((byte)0xFF);
            }
            stream.Position = 0;
            return new Icon(stream);
        }
    }
}
