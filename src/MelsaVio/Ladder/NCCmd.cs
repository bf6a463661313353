/*
 * Normally closed contact. It stores one address and shows it as header text, and during
 * monitoring it is active while the addressed bit or constant is off. UpdateContact resolves the
 * address against the active project and reads the bit from the first monitored source.
 * ClearParameters keeps the address across a reset.
 */
namespace MelsaVio.Ladder;

public class NCCmd : LadderCommand
{
  public override bool DisplayHeaderText => true;

  public override string HeaderText1 { get => Address;
                                       set => Address = value.ToUpper(); }

  [Category("Command: Normally Closed")]
  [Description("Source Address for the command")]
  public string Address {
    get => contactData.RawSource1;
    // Input is trimmed and upper-cased and also copied to the base header text, so the drawn label
    // follows the address. Unchanged input returns early.
    set {
      value = value.Trim()
                   .ToUpper();
      if (contactData.RawSource1 == value) return;
      contactData.RawSource1 = value;
      base.HeaderText1 = value;
      ValuesChanged(value is not null);
    }
  }

  [Browsable(false)]
  public override bool                Valid          => Source1 is not null;
  [Browsable(false)]
  public override LogicalAddress      PrimaryAddress => Source1 as LogicalAddress;
  [Browsable(false)]
  public override string              PrimaryAddressString => contactData.RawSource1;
  [Browsable(false)]
  public override bool                DoCommentLookup       => true;
  public override LadderCommand.FunctionType Function => FunctionType.INPUT;

  public override LadderControl Copy() => new NCCmd(Rung, contactData.Copy(), false);

  public NCCmd(LadderRung ladderRung, Contact contactFile, bool clearParameters) : base(ladderRung, contactFile, clearParameters)
  {
    Initialize();
  }

  protected override void Initialize()
  {
    contactData.ContactType = ContactType.NC;
    height = Convert.ToInt32(ContactDesign.Vectors[1].Height);
    base.Initialize();
  }

  public override void UpdateContact()
  {
    // State starts as the inverse of Active. If no project is open or the address is not a bit,
    // the final inversion leaves Active unchanged: Active true gives state false, then Active true
    // again.
    var state = !Active;
    if (Source1 is LogicalAddress laddress) {
      var project = FileManager.ActiveProject;
      if (project is not null) {
        var addr = LadderProgram.Resolve(project, laddress, out _);
        // Both single-bit and bit-mask addresses are read from the first monitored source value.
        if (addr is BoolAddress bitAddress)
          state = MonitorData.Src1.GetActive(bitAddress);
        else if (addr is BitMaskAddress bitMaskAddress)
          state = MonitorData.Src1.GetActive(bitMaskAddress);
      }
    }
    else if (Source1 is ConstValue constAddress) {
      state = (bool) constAddress;
    }

    // This is normally closed logic: a set bit makes the contact inactive and a cleared bit makes
    // it active.
    Active = !state;
  }

  public override void ClearParameters()
  {
    // For NO and NC contact types the address survives the base reset and is resolved again
    // against the ladder program; for any other type it becomes empty.
    var stateHolder = "";
    if (contactData.ContactType == ContactType.NO || contactData.ContactType == ContactType.NC)
      stateHolder = contactData.RawSource1;
    base.ClearParameters();
    contactData.RawSource1 = stateHolder;
    contactData.UpdateAddresses(LadderProgram);
  }

  public override bool Find(string searchString, int findOptions)
  {
    // When bit 1 is set, the whole address must match, ignoring case. Otherwise the escaped text
    // is searched as a literal case-insensitive substring.
    if ((findOptions & 1) != 0) {
      if (string.Compare(Address, searchString, true) == 0) return true;
    } else {
      if (Regex.IsMatch(Address, Regex.Escape(searchString), RegexOptions.IgnoreCase)) return true;
    }

    return base.Find(searchString, findOptions);
  }
}
