/*
 * Normally open contact. It stores one address and shows it as header text, and during monitoring
 * it is active while the addressed bit or constant is on. It follows the same resolve-and-read
 * path as the normally closed contact, but uses the monitored state without inversion.
 */
namespace MelsaVio.Ladder;

public class NOCmd : LadderCommand
{
  public override bool   DisplayHeaderText => true;

  public override string HeaderText1 { get => Address;
                                       set => Address = value.ToUpper(); }

  [Category("Command: Normally Open")]
  [Description("Source Address for the command")]
  public string Address {
    get => contactData.RawSource1;
    set {
      // Input is trimmed and upper-cased and also copied to the base header text, so the drawn
      // label follows the address. Unchanged input returns early.
      value = value.Trim()
                   .ToUpper();
      if (contactData.RawSource1 == value) return;
      contactData.RawSource1 = value;
      base.HeaderText1 = value;
      ValuesChanged(value is not null);
    }
  }

  [Browsable(false)]
  public override bool                    Valid                 => Source1 is not null;
  [Browsable(false)]
  public override LogicalAddress          PrimaryAddress        => Source1 as LogicalAddress;
  [Browsable(false)]
  public override string                  PrimaryAddressString  => contactData.RawSource1;
  [Browsable(false)]
  public override bool                    DoCommentLookup       => true;
  public override LadderCommand.FunctionType Function => FunctionType.INPUT;


  public override LadderControl Copy() => new NOCmd(Rung, contactData.Copy(), false);

  public NOCmd(LadderRung ladderRung, Contact contactFile, bool clearParameters) : base(ladderRung, contactFile, clearParameters)
  {
    Initialize();
  }

  protected override void Initialize()
  {
    contactData.ContactType = ContactType.NO;
    height = Convert.ToInt32(ContactDesign.Vectors[1].Height);
    base.Initialize();
  }

  public override void UpdateContact()
  {
    // State defaults to the current Active value, so an address that can't be resolved, or a
    // missing project, leaves the contact unchanged.
    var state = Active;
    if (Source1 is LogicalAddress laddress) {
      if (FileManager.ActiveProject != null) {
        var addr = LadderProgram.Resolve(FileManager.ActiveProject, laddress, out _);
        // The kind of resolved address decides the read: a single bit or a bit mask from the first
        // monitored source. Any other kind keeps the default.
        if (addr is BoolAddress bitAddress)
          state = MonitorData.Src1.GetActive(bitAddress);
        else if (addr is BitMaskAddress bitMaskAddress)
          state = MonitorData.Src1.GetActive(bitMaskAddress);
      }
    }
    else if (Source1 is ConstValue constAddress) {
      // A constant operand is converted to bool directly, with no project lookup.
      state = (bool) constAddress;
    }

    Active = state;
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
    // When bit 1 is set, the whole address must match, ignoring case. Otherwise an
    // invariant-culture case-insensitive substring search is used.
    if ((findOptions & 1) != 0) {
      if (string.Compare(Address, searchString, true) == 0) return true;
    }
    else if (Address.IndexOf(searchString, 0, StringComparison.InvariantCultureIgnoreCase) != -1) {
      return true;
    }

    return base.Find(searchString, findOptions);
  }
}
