/*
 * Always-on input contact with a fixed height of 16, an empty hidden comment and Valid always
 * true.
 */
namespace MelsaVio.Ladder;

public class ShortInputCmd : LadderCommand
{
  [Browsable(false)]
  public override string Comment => "";

  
  public ShortInputCmd(LadderRung ladderRung, Contact contactFile, bool clearParameters) : base(ladderRung, contactFile, clearParameters)
  { 
    Initialize();
  }

  public override FunctionType Function => FunctionType.INPUT;
  protected override void Initialize()
  {
    contactData.ContactType = ContactType.Short;
    height = 16;
    base.Initialize();
  }

  public override LadderControl Copy() //since this contact is only created programmatically there is no way to copy it
  {
    return null; 
  }

  [Browsable(false)]
  public override bool Valid => true;

  public override void UpdateContact()
  {
    // The contact is set active on every update, whatever the monitored data.
    Active = true;
  }
}
