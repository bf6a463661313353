/*
 * XML-serializable classes that describe how each contact type is drawn. The LdrCmdFormat root
 * holds LdrCMD entries keyed by ID. Each entry carries vector shapes, static text and dynamic text
 * positions, plus a base height and a width. Each constructor sets the same values that the
 * DefaultValue attributes declare. XmlSerializer omits attributes that still hold those values,
 * and a missing attribute keeps the constructor value, so both cases read back the same. The
 * Create helpers build vectors and dynamic text from drawing geometry.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing;

namespace MelsaVio.Ladder
{
    [Serializable()]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class LdrCmdFormat
    {
        /// <summary>
        /// Because XmlElement is placed on an array, each LdrCMD is written as a repeated,
        /// unqualified LdrCMDs element directly under the root, with no wrapper element.
        /// </summary>
        [XmlElement("LdrCMDs", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public LdrCMD[] LdrCMDs { get; set; } = [];

        [XmlIgnore]
        public LdrCMD this[int contactType]
        {
            // Searches linearly by ID, and the first match wins if IDs repeat. When nothing
            // matches, it returns the entry at array position 4, whatever that entry's ID is; with
            // fewer than five entries, this throws IndexOutOfRangeException.
            get
            {
                foreach (LdrCMD cmd in LdrCMDs)
                {
                    if (cmd.ID == contactType)
                        return cmd;
                }
                return LdrCMDs[4]; // default
            }
        }
    }

    [Serializable()]
    public class LdrCMD
    {
        /// <summary>
        /// These defaults must stay equal to the DefaultValue attributes on ID, BaseHeight and
        /// Width, or values omitted on write would read back differently.
        /// </summary>
        public LdrCMD()
        {
            idField = 0;
            baseHeightField = 5;
            widthField = 90;
        }

        private LdrVector[] vectorsField = [];

        [XmlElement("Vectors", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public LdrVector[] Vectors
        {
            get => vectorsField;
            set => vectorsField = value;
        }

        private LdrStaticTxt[] staticTextsField = [];

        [XmlElement("StaticTexts", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public LdrStaticTxt[] StaticTexts
        {
            get => staticTextsField;
            set => staticTextsField = value;
        }

        private LdrDynamicTxt[] dynamicTextsField = [];

        [XmlElement("DynamicTexts", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public LdrDynamicTxt[] DynamicTexts
        {
            get => dynamicTextsField;
            set => dynamicTextsField = value;
        }

        private int idField;

        [System.Xml.Serialization.XmlAttribute()]
        [DefaultValue(0)]
        public int ID
        {
            get => idField;
            set => idField = value;
        }

        private string nameField = "";

        [System.Xml.Serialization.XmlAttribute()]
        public string Name
        {
            get => nameField;
            set => nameField = value;
        }

        private int baseHeightField;

        [System.Xml.Serialization.XmlAttribute()]
        [DefaultValue(5)]
        public int BaseHeight
        {
            get => baseHeightField;
            set => baseHeightField = value;
        }

        private int widthField;

        [System.Xml.Serialization.XmlAttribute()]
        [DefaultValue(90)]
        public int Width
        {
            get => widthField;
            set => widthField = value;
        }
    }

    [Serializable()]
    public class LdrVector
    {
        public LdrVector()
        {
            idField = 0;
            leftField = 0;
            topField = 0;
            heightField = 0;
            widthField = 0;
        }

        /// <summary>
        /// This field has no public property, and XmlSerializer writes only public members, so the
        /// ID never appears in the XML.
        /// </summary>
        private int idField;

        /// <summary>
        /// The Create helpers set this to "SQUARE" or "LINE", and that value decides how Width and
        /// Height are read.
        /// </summary>
        private string typeField = "";

        [System.Xml.Serialization.XmlAttribute()]
        public string Type
        {
            get => typeField;
            set => typeField = value;
        }

        private int leftField;

        [System.Xml.Serialization.XmlAttribute()]
        [DefaultValue(0)]
        public int Left
        {
            get => leftField;
            set => leftField = value;
        }

        private int topField;

        [System.Xml.Serialization.XmlAttribute()]
        [DefaultValue(0)]
        public int Top
        {
            get => topField;
            set => topField = value;
        }

        private int heightField;

        [System.Xml.Serialization.XmlAttribute()]
        [DefaultValue(0)]
        public int Height
        {
            get => heightField;
            set => heightField = value;
        }

        private int widthField;

        [System.Xml.Serialization.XmlAttribute()]
        [DefaultValue(0)]
        public int Width
        {
            get => widthField;
            set => widthField = value;
        }

        /// <summary>
        /// For a SQUARE, Left and Top are the corner, and Width and Height are the rectangle's
        /// size.
        /// </summary>
        public static LdrVector Create(Rectangle rectangle) => new()
        {
            Type = "SQUARE",
            Left = rectangle.Left,
            Top = rectangle.Top,
            Width = rectangle.Width,
            Height = rectangle.Height,
        };

        /// <summary>
        /// For a LINE, Width and Height hold the second point's coordinates, not a size. For
        /// example, points (10,5) and (40,5) give Left 10, Top 5, Width 40 and Height 5.
        /// </summary>
        public static LdrVector Create(Point point1, Point point2) => new()
        {
            Type = "LINE",
            Left = point1.X,
            Top = point1.Y,
            Width = point2.X,
            Height = point2.Y,
        };
    }

    [Serializable()]
    public class LdrDynamicTxt
    {
        /// <summary>
        /// The font size defaults to 8, and Bold is an integer flag where 0 means not bold.
        /// </summary>
        public LdrDynamicTxt()
        {
            idField = 0;
            boldField = 0;
            sizeField = 8;
            xposField = 0;
            yposField = 0;
        }

        private int idField;

        private string textField = "";

        [System.Xml.Serialization.XmlAttribute()]
        public string Text
        {
            get => textField;
            set => textField = value;
        }

        private int boldField;

        [System.Xml.Serialization.XmlAttribute()]
        [DefaultValue(0)]
        public int Bold
        {
            get => boldField;
            set => boldField = value;
        }

        private int sizeField;

        [System.Xml.Serialization.XmlAttribute()]
        [DefaultValue(8)]
        public int Size
        {
            get => sizeField;
            set => sizeField = value;
        }

        private int xposField;

        [System.Xml.Serialization.XmlAttribute()]
        [DefaultValue(0)]
        public int Xpos
        {
            get => xposField;
            set => xposField = value;
        }

        private int yposField;

        [System.Xml.Serialization.XmlAttribute()]
        [DefaultValue(0)]
        public int Ypos
        {
            get => yposField;
            set => yposField = value;
        }

        /// <summary>
        /// Starts with empty text and stores the bold flag as 1 or 0.
        /// </summary>
        public static LdrDynamicTxt Create(int fontSize, bool bold, Point location) => new()
        {
            Text = "",
            Bold = bold ? 1 : 0,
            Size = fontSize,
            Xpos = location.X,
            Ypos = location.Y,
        };
    }

    [Serializable()]
    public class LdrStaticTxt
    {
        /// <summary>
        /// Uses the same layout and defaults as LdrDynamicTxt but has no Create helper.
        /// </summary>
        public LdrStaticTxt()
        {
            idField = 0;
            boldField = 0;
            sizeField = 8;
            xposField = 0;
            yposField = 0;
        }

        private int idField;

        private string textField = "";

        [System.Xml.Serialization.XmlAttribute()]
        public string Text
        {
            get => textField;
            set => textField = value;
        }

        private int boldField;

        [System.Xml.Serialization.XmlAttribute()]
        [DefaultValue(0)]
        public int Bold
        {
            get => boldField;
            set => boldField = value;
        }

        private int sizeField;

        [System.Xml.Serialization.XmlAttribute()]
        [DefaultValue(8)]
        public int Size
        {
            get => sizeField;
            set => sizeField = value;
        }

        private int xposField;

        [System.Xml.Serialization.XmlAttribute()]
        [DefaultValue(0)]
        public int Xpos
        {
            get => xposField;
            set => xposField = value;
        }

        private int yposField;

        [System.Xml.Serialization.XmlAttribute()]
        [DefaultValue(0)]
        public int Ypos
        {
            get => yposField;
            set => yposField = value;
        }
    }
}
