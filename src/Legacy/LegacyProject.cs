/*
 * Defines the XML-serializable object model of a legacy project file and the conversion of its
 * contacts into MelsaVio ladder contacts. Load reads a whole file into a LegacyProject tree and
 * reports any read error to the user. The tree runs from the project to its ladder library and tag
 * database, then down to ladders, rungs and contacts. Each field starts at the same value as its
 * DefaultValue attribute, so an attribute missing from the file and one omitted on save both come
 * back as that default. LegacyLadder renumbers its rungs whenever its Rungs array is assigned, and
 * its add, insert and remove helpers go through that setter.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using MelsaVio;

namespace Legacy;

/// <summary>
/// Serialized as a root element named Project in no namespace, so only files with that root element
/// and no namespace deserialize into this type.
/// </summary>
[XmlTypeAttribute(AnonymousType = true)]
[XmlRootAttribute(Namespace = "", ElementName = "Project", IsNullable = false)]
public class LegacyProject : IXMLObject
{
    private LegacyLibrary ladderLibraryField = new();
    private TagDB tagDBField = new();
    private ushort platformField;
    private string nameField = "";
    /// <summary>
    /// Starts at 10 to match the DefaultValue below, so a file without the attribute and a new
    /// project agree.
    /// </summary>
    private ushort sbpTransmissionRate = 10;

    public static LegacyProject Load(string filePath)
    {
        Exception e;
        // Any exception from reading or parsing comes back through e instead of being thrown here.
        var prj = FileManager.GetXMLObjFromPath<LegacyProject>(filePath, out e);
        // The error is only reported, and prj is still returned, so callers get whatever
        // GetXMLObjFromPath produced.
        if (e != null) IDE.NotifyUser(NotifyType.ERROR_MISC, e);
        return prj;
    }

    [XmlElement()]
    public LegacyLibrary LadderLibrary
    {
        get { return ladderLibraryField; }
        set { ladderLibraryField = value; }
    }

    [XmlElement()]
    public TagDB TagDB
    {
        get { return tagDBField; }
        set { tagDBField = value; }
    }

    [XmlAttribute()]
    [DefaultValue("")]
    public string Name
    {
        get { return nameField; }
        set { nameField = value; }
    }

    [XmlAttribute()]
    [DefaultValue(10)]
    public ushort SBPTransmissionRate
    {
        get { return sbpTransmissionRate; }
        set { sbpTransmissionRate = value; }
    }

    [XmlAttribute()]
    [DefaultValue(0)]
    public ushort Platform
    {
        get { return platformField; }
        set { platformField = value; }
    }
}

public class LegacyLibrary
{
    private LegacyLadder[] programsField = [];
    private LegacyLadder[] subroutinesField = [];
    private string[] textField = [];

    /// <summary>
    /// XmlElement on an array writes each ladder as its own repeated Programs element, with no
    /// wrapping container element.
    /// </summary>
    [XmlElement("Programs")] public LegacyLadder[] Programs { get => programsField; set => programsField = value; }

    [XmlElement("Subroutines")] public LegacyLadder[] Subroutines { get => subroutinesField; set => subroutinesField = value; }

    /// <summary>
    /// Collects any loose text content inside the library element, so it is not lost on load.
    /// </summary>
    [XmlText()] public string[] Text { get => textField; set => textField = value; }
}

public class LegacyLadder
{
    private string programNameField;
    private LegacyRung[] rungsField = [];

    public LegacyLadder()
    {
        AutoRun = false;
        programNameField = "";
        Description = "";
    }

    [XmlAttribute("AuRn"), DefaultValue(false)] public bool AutoRun { get; set; }

    [XmlAttribute("Name"), DefaultValue("")]
    public string ProgramName
    {
        get => programNameField;
        set
        {
            // Null or empty names are ignored, so the name keeps its previous value and never
            // becomes null after construction.
            if (string.IsNullOrEmpty(value)) return;
            if (programNameField == value) return;
            programNameField = value;
        }
    }

    [XmlAttribute("Cmt"), DefaultValue("")] public string Description { get; set; }

    [XmlElement("Rungs")]
    public LegacyRung[] Rungs
    {
        get { return rungsField; }
        set
        {
            rungsField = value;
            if (rungsField != null)
            {
                // Numbers rungs from 1 in array order, so three rungs get 1, 2 and 3, and any Num
                // value already on a rung is overwritten.
                for (var i = 0; i < rungsField.Length; i++) { rungsField[i].RungNumber = i + 1; }
            }
        }
    }

    /// <summary>
    /// Rebuilds the array and assigns it through Rungs so the setter renumbers; appending to two
    /// rungs gives the new rung number 3.
    /// </summary>
    public void AddRung(LegacyRung rung)
    {
        var list = Rungs.ToList();
        list.Add(rung);
        Rungs = list.ToArray();
    }

    /// <summary>
    /// Index must be between 0 and the rung count or List.Insert throws; inserting at 0 into rungs
    /// 1 and 2 makes the new rung 1 and the others 2 and 3.
    /// </summary>
    public void InsertRung(int index, LegacyRung rung)
    {
        var list = Rungs.ToList();
        list.Insert(index, rung);
        Rungs = list.ToArray();
    }

    /// <summary>
    /// LegacyRung does not override Equals, so Contains and Remove match by reference, and only the
    /// first occurrence is removed before the survivors are renumbered.
    /// </summary>
    public void RemoveRung(LegacyRung rung)
    {
        if (!rungsField.Contains(rung)) return;
        var list = Rungs.ToList();
        list.Remove(rung);
        Rungs = list.ToArray();
    }
}

public class LegacyRung
{
    private LegacyContact[] contactsField = [];
    private int contactCountField;
    private int levelCountField;
    private int rungNumberField;
    private bool oneShotField;
    private bool enabledField;
    private string[] textField = [];
    private string commentField = "";

    /// <summary>
    /// Sets the same values as the field initializers; Enabled starts true to match its
    /// DefaultValue.
    /// </summary>
    public LegacyRung()
    {
        contactCountField = 0;
        levelCountField = 0;
        rungNumberField = 0;
        commentField = "";
        oneShotField = false;
        enabledField = true;
    }

    [XmlElement("CTC")] public LegacyContact[] Contacts { get => contactsField; set => contactsField = value; }

    [XmlText()] public string[] Text { get => textField; set => textField = value; }

    [XmlAttribute(AttributeName = "Cnt")]
    [DefaultValue(0)]
    public int ContactCount { get => contactCountField; set => contactCountField = value; }

    [XmlAttribute(AttributeName = "Lvl")]
    [DefaultValue(0)]
    public int LevelCount { get => levelCountField; set => levelCountField = value; }

    /// <summary>
    /// Read from the file, but replaced by the rung's position whenever the owning ladder's Rungs
    /// array is assigned.
    /// </summary>
    [XmlAttribute(AttributeName = "Num")]
    [DefaultValue(0)]
    public int RungNumber { get => rungNumberField; set => rungNumberField = value; }

    [XmlAttribute(AttributeName = "1SH")]
    [DefaultValue(false)]
    public bool OneShot { get => oneShotField; set => oneShotField = value; }

    [XmlAttribute(AttributeName = "Cmt")]
    [DefaultValue("")]
    public string Comment { get => commentField; set => commentField = value; }

    [XmlAttribute(AttributeName = "EN")]
    [DefaultValue(true)]
    public bool Enabled { get => enabledField; set => enabledField = value; }
}

public class LegacyContact
{
    /// <summary>
    /// Fields with a -1 default mean unset; since they match DefaultValue(-1), a missing attribute
    /// reads back as -1 rather than 0.
    /// </summary>
    private int levelField = -1;
    private int contactTypeField = -1;
    private int positionField = -1;
    private int pointALevelField = -1;
    private int pointBLevelField = -1;
    private int tCTypeField = -1;
    private int tCIndexField = 0;
    private int tCPresetField = 0;
    private int mathBOPField = 0;
    private int mathUOPField = 0;
    private string arg1Field = "";
    private string arg2Field = "";
    private string sourceField = "";
    private string destinationField = "";
    private int moveMaskField = 0;
    private int opCodeField = 0;
    private string bitAddressField = "";
    private string commentField = "";
    private bool enabledField = true;
    private string[] textField = [];

    [XmlAttribute(AttributeName = "LVL")]
    [DefaultValue(-1)]
    public int Level { get => levelField; set => levelField = value; }

    [XmlAttribute(AttributeName = "TYP")]
    [DefaultValue(-1)]
    public int ContactType { get => contactTypeField; set => contactTypeField = value; }

    [XmlAttribute(AttributeName = "POS")]
    [DefaultValue(-1)]
    public int Position { get => positionField; set => positionField = value; }

    [XmlAttribute(AttributeName = "PA")]
    [DefaultValue(-1)]
    public int PointALevel { get => pointALevelField; set => pointALevelField = value; }

    [XmlAttribute(AttributeName = "PB")]
    [DefaultValue(-1)]
    public int PointBLevel { get => pointBLevelField; set => pointBLevelField = value; }

    [XmlAttribute(AttributeName = "TCT")]
    [DefaultValue(-1)]
    public int TCType { get => tCTypeField; set => tCTypeField = value; }

    [XmlAttribute(AttributeName = "TCI")]
    [DefaultValue(0)]
    public int TCIndex { get => tCIndexField; set => tCIndexField = value; }

    [XmlAttribute(AttributeName = "TCP")]
    [DefaultValue(0)]
    public int TCPreset { get => tCPresetField; set => tCPresetField = value; }

    [XmlAttribute(AttributeName = "BOP")]
    [DefaultValue(0)]
    public int MathBOP { get => mathBOPField; set => mathBOPField = value; }

    [XmlAttribute(AttributeName = "UOP")]
    [DefaultValue(0)]
    public int MathUOP { get => mathUOPField; set => mathUOPField = value; }

    [XmlAttribute(AttributeName = "A1")]
    [DefaultValue("")]
    public string Arg1 { get => arg1Field; set => arg1Field = value; }

    [XmlAttribute(AttributeName = "A2")]
    [DefaultValue("")]
    public string Arg2 { get => arg2Field; set => arg2Field = value; }

    [XmlAttribute(AttributeName = "SRC")]
    [DefaultValue("")]
    public string Source { get => sourceField; set => sourceField = value; }

    [XmlAttribute(AttributeName = "DST")]
    [DefaultValue("")]
    public string Destination { get => destinationField; set => destinationField = value; }

    [XmlAttribute(AttributeName = "MSK")]
    [DefaultValue(0)]
    public int MoveMask { get => moveMaskField; set => moveMaskField = value; }

    [XmlAttribute(AttributeName = "OP")]
    [DefaultValue(0)]
    public int OpCode { get => opCodeField; set => opCodeField = value; }

    [XmlAttribute(AttributeName = "BIT")]
    [DefaultValue("")]
    public string BitAddress { get => bitAddressField; set => bitAddressField = value; }

    [XmlAttribute(AttributeName = "CMT")]
    [DefaultValue("")]
    public string Comment { get => commentField; set => commentField = value; }

    [XmlAttribute(AttributeName = "EN")]
    [DefaultValue(true)]
    public bool Enabled { get => enabledField; set => enabledField = value; }

    [XmlText()] public string[] Text { get => textField; set => textField = value; }

    /// <summary>
    /// Creates a new contact from the numeric and enabled fields only; Arg1, Arg2, Source,
    /// Destination, MoveMask, BitAddress, Comment and Text are not copied.
    /// </summary>
    public MelsaVio.Ladder.Contact Update()
    {
        // ContactType is cast through byte, which in an unchecked context maps -1 to 255 and keeps
        // only the low eight bits of larger values, so 256 becomes 0.
        return new MelsaVio.Ladder.Contact
        {
            ContactType = (MelsaVio.Ladder.ContactType)(byte)ContactType,
            Enabled = Enabled,
            Level = Level,
            MathBOP = MathBOP,
            MathUOP = MathUOP,
            OpCode = OpCode,
            PointALevel = PointALevel,
            PointBLevel = PointBLevel,
            Position = Position,
            TCIndex = TCIndex,
            TCPreset = TCPreset,
            TCType = TCType,
        };
    }
}

public class TagData
{
    private string nameField = "";
    private string valueField = "";
    private string commentField = "";
    private string[] textField = [];

    /// <summary>
    /// Repeats the initializer values, so Name, Value and Comment are empty strings, never null, on
    /// a new tag.
    /// </summary>
    public TagData()
    {
        nameField = "";
        valueField = "";
        commentField = "";
    }

    [XmlAttribute("Nm"), DefaultValue("")]
    public string Name { get => nameField; set => nameField = value; }

    [XmlAttribute("Val"), DefaultValue("")]
    public string Value { get => valueField; set => valueField = value; }

    [XmlAttribute("Cmt"), DefaultValue("")]
    public string Comment { get => commentField; set => commentField = value; }

    [XmlText()] public string[] Text { get => textField; set => textField = value; }
}

public class TagDB
{
    private TagData[] tagListField = [];
    private uint checkSumField;
    private string[] textField = [];

    public TagDB()
    {
        checkSumField = 0;
    }

    /// <summary>
    /// Each tag is written as its own repeated Tags element directly under the database element.
    /// </summary>
    [XmlElement("Tags")]
    public TagData[] TagList { get => tagListField; set => tagListField = value; }

    [XmlText()] public string[] Text { get => textField; set => textField = value; }

    /// <summary>
    /// Saved as an attribute named CheckSum, and left out when it is 0 because of the DefaultValue.
    /// </summary>
    [XmlAttribute()]
    [DefaultValue(0)]
    public uint CheckSum { get => checkSumField; set => checkSumField = value; }
}
