/*
 * Comparison contact for the ladder editor. It keeps two operand strings and an operator in the
 * shared contact data and paints them as three stacked text lines. During monitoring it is active
 * while the comparison of the two monitored source values holds. Property setters normalise input
 * and call ValuesChanged only when the stored value changes. The constructor repairs an unknown
 * opcode before Initialize sets the contact type and height.
 */
namespace MelsaVio.Ladder;

[TypeConverter(typeof(PropertySorter))]
public class CompareCmd : LadderCommand
{
  /// <summary>
  /// Header edits go through the Arg1 and Arg2 setters, so both are trimmed. Header input reaches
  /// Arg2 already upper-cased, even though Arg2's own setter does not change case.
  /// </summary>
  public override string HeaderText1 { get => Arg1;
                                       set => Arg1 = value.ToUpper(); }
  public override string HeaderText2 { get => Arg2;
                                       set => Arg2 = value.ToUpper(); }

  [Category("Command: Compare")]
  [PropertyOrder(0)]
  [Description("First Argument")]
  public string Arg1 {
    get => contactData.RawSource1;
    // Input is trimmed and upper-cased before the equality check, so ' d100 ' and 'D100' count as
    // the same value and send no change notification.
    set {
      value = value.Trim()
                   .ToUpper();
      if (contactData.RawSource1 == value) return;
      contactData.RawSource1 = value;
      ValuesChanged(value is not null);
    }
  }

  [Category("Command: Compare")]
  [PropertyOrder(10)]
  [TypeConverter(typeof(LogicalOperations))]
  [Description("The operation to check between the two parameters")]
  public string Operation {
    get => LogicalOperations.operations[(OpCode) contactData.OpCode];
    // This is a reverse lookup from display text to opcode. Text not found among the operation
    // names leaves the opcode untouched, and choosing the current operation again exits without
    // notifying.
    set {
      foreach (var pair in LogicalOperations.operations)
        if (pair.Value == value) {
          if (contactData.OpCode == (int) pair.Key) break;

          contactData.OpCode = (int) pair.Key;
          ValuesChanged(value is not null);
          break;
        }
    }
  }

  [Category("Command: Compare")]
  [PropertyOrder(20)]
  [Description("Second Argument")]
  public string Arg2 {
    get => contactData.RawSource2;
    set {
      // Unlike Arg1, only whitespace is removed here, so the stored case is the case that was
      // passed in.
      value = value.Trim();
      if (contactData.RawSource2 == value) return;
      contactData.RawSource2 = value;
      ValuesChanged(value is not null);
    }
  }

  [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
  public override string Comment {
    get => contactData.Comment;
    set {
      // A null comment is ignored. Otherwise the last dynamic text slot of the design shows the
      // comment, and the owning rung's view is marked for saving, leaves quick edit and repaints.
      if (value is null)
        return;

      contactData.Comment = value;
      if (ContactDesign != null && ContactDesign.DynamicTexts != null) {
        ContactDesign.DynamicTexts[ContactDesign.DynamicTexts.Length - 1].Text = value;
      }
      Redraw = true;
      if (Rung is not null) {
        if (Rung.ladderProgramView != null) {
          Rung.ladderProgramView.SaveRequired = true;
          Rung.ladderProgramView.QuickEditEnd(true, false);
          Rung.ladderProgramView.Invalidate();
        }
        Rung.FullUpdate = true;
      }
    }
  }

  public override FunctionType Function => FunctionType.INPUT;

  public override LadderControl Copy() => new CompareCmd(Rung, contactData.Copy(), false);

  public CompareCmd(LadderRung ladderRung, Contact contactFile, bool clearParameters) : base(ladderRung, contactFile, clearParameters)
  {
    // An opcode missing from the operation table is reset, because the Operation getter and
    // DrawDynamicText index the table directly and would otherwise look up a missing key.
    if (!LogicalOperations.operations.ContainsKey((OpCode) contactData.OpCode))
      contactData.OpCode = 6;
    Initialize();
  }

  protected override void Initialize()
  {
    contactData.ContactType = ContactType.Compare;
    // The height comes from the first vector of the contact design and is set before the base
    // Initialize runs.
    height = Convert.ToInt32(ContactDesign.Vectors[0].Height);
    base.Initialize();
  }

  protected override void DrawDynamicText(Graphics g, Brush drawBrush)
  {
    // All three lines share one rectangle 15 pixels tall. Its X adds the first text's offset to
    // the column position LocXpos[Position - 1], so Position counts from 1; only Y changes between
    // the operand, operator and second operand lines.
    var textWidth = Bound.Width - ContactDesign.DynamicTexts[1].Xpos;
    var rect = new Rectangle {
      Location = new Point(ContactDesign.DynamicTexts[0].Xpos + LadderRung.LocXpos[contactData.Position - 1], ContactDesign.DynamicTexts[0].Ypos + Bound.Y),
      Size = new Size(textWidth, 15)
    };

    g.DrawString(Arg1, SystemFonts.DialogFont, drawBrush, rect);

    rect.Y = ContactDesign.DynamicTexts[1].Ypos + Bound.Y;
    g.DrawString(LogicalOperations.operations[(OpCode) contactData.OpCode], SystemFonts.DialogFont, drawBrush, rect);

    rect.Y = ContactDesign.DynamicTexts[2].Ypos + Bound.Y;
    g.DrawString(Arg2, SystemFonts.DialogFont, drawBrush, rect);
  }

  public override bool Find(string searchString, int findOptions)
  {
    // When bit 1 of findOptions is set, the whole operand must equal the search text, ignoring
    // case. Otherwise the search text is escaped, so it matches literally as a case-insensitive
    // substring of either operand.
    if ((findOptions & 1) != 0) {
      if (string.Compare(Arg1, searchString, true) == 0) return true;
      if (string.Compare(Arg2, searchString, true) == 0) return true;
    } else {
      if (Regex.IsMatch(Arg1, Regex.Escape(searchString), RegexOptions.IgnoreCase)) return true;
      if (Regex.IsMatch(Arg2, Regex.Escape(searchString), RegexOptions.IgnoreCase)) return true;
    }

    return base.Find(searchString, findOptions);
  }

  /// <summary>
  /// Both operands must have resolved to a source before the contact counts as valid.
  /// </summary>
  [Browsable(false)]
  public override bool Valid => Source1 != null && Source2 != null;

  /// <summary>
  /// Any opcode outside the six comparison cases leaves the contact inactive.
  /// </summary>
  public override void UpdateContact()
  {
    // All comparisons cast both sides to double, so the fractional part is kept.
    Active = (OpCode) contactData.OpCode switch {
        OpCode.CompareEqualOpCode          => (double) MonitorData.Src1 == (double) MonitorData.Src2,
        OpCode.CompareGreaterOpCode        => (double) MonitorData.Src1 > (double) MonitorData.Src2,
        OpCode.CompareGreaterOrEqualOpCode => (double) MonitorData.Src1 >= (double) MonitorData.Src2,
        OpCode.CompareLessOpCode           => (double) MonitorData.Src1 < (double) MonitorData.Src2,
        OpCode.CompareLessOrEqualOpCode    => (double) MonitorData.Src1 <= (double) MonitorData.Src2,
        OpCode.CompareNotEqualOpCode       => (double) MonitorData.Src1 != (double) MonitorData.Src2,
        _                                  => false
    };
  }
}
