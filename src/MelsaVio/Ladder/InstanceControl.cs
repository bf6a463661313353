/*
 * Layout tile for one ladder instance in the conveyor layout editor. It stores its position packed
 * into the instance and paints a background tinted per ladder program, the instance and ladder
 * names, a selection frame and two LEDs. It also flags PLC activity for its scope. The constructor
 * subscribes to Monitor.PLCUpdated and binds name changes to Redraw; Dispose undoes both. Moving a
 * control to a negative coordinate shifts every other control instead, so stored positions stay
 * non-negative.
 */
namespace MelsaVio.Ladder;

using Device;
using ViewModel;

public class InstanceControl : ConveyorLayoutControl, IDisposable
{
  [Browsable(false)]
  public LadderInstance LadderInstance { get; set; }

  [Browsable(false)]
  public bool Main => LadderInstance.Main;

  /// <summary>
  /// The main instance gets a larger default tile: 110 by 80 instead of 100 by 70.
  /// </summary>
  [Browsable(false)]
  public override Size DEFAULT_CONTROL_SIZE =>
    Main
    ? new(110, 80)
    : new(100, 70);

  [Browsable(false)]
  public override Point Location {
    // Position packs X into the upper 16 bits and Y into the lower 16. For example, X 3 and Y 5
    // are stored as (3 << 16) | 5 = 196613.
    get => new Point(
      LadderInstance.Position >> 16,
      LadderInstance.Position & 0xFFFF);
    set {
      // A negative coordinate is never stored. Every other control is pushed by the overshoot and
      // this one is clamped to zero, so a drop at (-20, 40) moves the others 20 to the right and
      // places this control at (0, 40).
      if (value.X < 0 || value.Y < 0) {
        Size offset = Size.Empty;
        if (value.X < 0)
          offset.Width = Math.Abs(value.X);
        if (value.Y < 0)
          offset.Height = Math.Abs(value.Y);

        foreach (var item in ConveyorLayout.instanceControls.Values) {
          if (item != this)
            item.Location += offset;
        }

        value += offset;
      }

      var newPosition = (value.X << 16) | value.Y;
      // Only a real change marks the project for saving and requests a repaint; the bound is
      // refreshed in every case.
      if (LadderInstance.Position != newPosition) {
        FileManager.SaveRequired = true;
        InvalidateParentForm();
        Redraw = true;
      }

      Bound = new(value, new(ScaledControlSize.Width, ScaledControlSize.Height));
      LadderInstance.Position = newPosition;
    }
  }

  [Browsable(false)]
  public override ContextMenuStrip ContextMenu { get; set; }

  private Image backImage;

  [Browsable(false)]
  public LED StatusLED => statusLED;
  [Browsable(false)]
  public LED ActivityLED => activityLED;

  [Browsable(false)]
  public int ActivityTimeout { get; set; }

  private LED statusLED = new();
  private LED activityLED = new();
  private PropertyBindingList InstanceBindings { get; } = new();

  [SetsRequiredMembers]
  public InstanceControl(ConveyorLayoutEditor parent, LadderInstance instance)
  {
    this.ConveyorLayout = parent;
    this.LadderInstance = instance;

    // TakeWhile counts the ladders before this instance's ladder in the library. All instances of
    // the same ladder therefore get the same tint.
    var LadderIndex = parent.Project
                            .LadderLibrary
                            .Ladders
                            .TakeWhile(x => x != instance.Ladder)
                            .Count();

    var color = ColorUtility.GetUniqueColor(LadderIndex, 1f);
    color = ControlPaint.Dark(color, 0.2f);

    // The background bitmap is blended once here with the darkened colour and reused for every
    // paint.
    backImage = RecoloredBitmap.BlendColor(
      MelsaVio.Properties.Resources.Ladder_Control,
      color,
      1f,
      1f);

    Bound = new(Location, new((int) (ScaledControlSize.Width * ConveyorLayout.Scale), (int) (ScaledControlSize.Height * ConveyorLayout.Scale)));

    statusLED.Size = new(12, 12);
    statusLED.InactiveColor = Color.Gray;

    activityLED.Shape = LED.DrawShape.Square;
    activityLED.Size = new(12, 12);
    activityLED.InactiveColor = Color.Gray;
    activityLED.ActiveColor = Color.Orange;

    if (Location.X < 0 || Location.Y < 0)
      throw new Exception("negative coordinate reached. This shouldn't be possible");

    ContextMenu = new InstanceContextMenu(parent.Project, instance, false);

    Redraw = true;

    // Renaming the instance or its ladder only requests a repaint. Dispose clears these bindings.
    InstanceBindings.Add(this.LadderInstance, nameof(this.LadderInstance.Name), x => Redraw = true);
    InstanceBindings.Add(this.LadderInstance.Ladder, nameof(LadderProgram.Name), ladder => Redraw = true);

    Monitor.PLCUpdated += OnRegistersChanged;
  }

  public void OnRegistersChanged(PLCUpdate update)
  {
    // ActivityTimeout is set to 1 only for updates that touch this instance's scope ID; nothing in
    // this class resets it.
    if (update.IsInstanceUpdated(LadderInstance.Scope.ID)) {
      ActivityTimeout = 1;
    }
  }

  public void InterlockLayoutDrawControl(Graphics g)
  {
    // The background, names and LED positions are painted only while Redraw is set, and Redraw is
    // cleared at the end. The selection frame and both LEDs are drawn on every call.
    if (Redraw) {
      g.DrawImage(backImage, new RectangleF(Location, ScaledControlSize));

      var textLoc = Location + new Size(5, 10);
      statusLED.Location = Location + new Size(5, ScaledControlSize.Height - 18);
      activityLED.Location = Location + new Size(ScaledControlSize.Width - 18, ScaledControlSize.Height - 18);

      // Each text is drawn twice, first in black offset by one pixel and then in its own brush,
      // which gives a drop shadow.
      g.DrawString(
        LadderInstance.Name,
        ScaledFont,
        Brushes.Black,
        new RectangleF(textLoc + new Size(1, 1), new SizeF(ScaledControlSize.Width - 10, FontHeight * 3)),
        format);
      g.DrawString(LadderInstance.Name, ScaledFont, textBrush, new RectangleF(textLoc, new SizeF(ScaledControlSize.Width - 10, FontHeight * 3)), format);

      // The ladder name fills the gap between the right edge of the status LED and the left edge
      // of the activity LED, one small-font line tall.
      var textRect = new RectangleF
        (statusLED.Location + new Size(statusLED.Size.Width, 0),
          new SizeF(activityLED.Location.X - statusLED.Location.X - statusLED.Size.Width, SmallFontHeight));
      g.DrawString(LadderInstance.Ladder.Name, SmallFont, Brushes.Black, textRect, format);
      textRect.Offset(-1, 0);
      g.DrawString(LadderInstance.Ladder.Name, SmallFont, alternateTextBrush, textRect, format);
    }

    // The frame is inset by half the pen width so the stroke lies fully inside the tile. The first
    // matching state wins, checked in this order: interlock selection, selection, multi-selection,
    // hover.
    var selRect = new Rectangle(Location + new Size((int) (selectionPen.Width / 2), (int) (selectionPen.Width / 2)), ScaledControlSize - new Size((int) selectionPen.Width, (int) selectionPen.Width));
    if (ConveyorLayout.InterlockSelection == this && ConveyorLayout.lastSelectedControl == this) {
      selectionPen.Color = colorInterlocking;
      g.DrawRectangle(selectionPen, selRect);
    }
    else if (ConveyorLayout.SelectedControl == this) {
      selectionPen.Color = colorSelected;
      g.DrawRectangle(selectionPen, selRect);
    }
    else if (ConveyorLayout.multiSelection.Contains(this)) {
      selectionPen.Color = colorSubSelected;
      g.DrawRectangle(selectionPen, selRect);
    }
    else if (Hovered) {
      selectionPen.Color = colorHovered;
      g.DrawRectangle(selectionPen, selRect);
    }

    var info = Session.Instance?.Device.Instances
              .ElementAtOrDefault((int) LadderInstance.Scope.ID) ?? default;
    // The status LED is lit only while the session is online and the device entry for this
    // instance's scope ID reports it as running.
    var state = Session.Online && info.Running;

    if (statusLED.State != state) {
      statusLED.State = state;
    }

    // Lime is set only while running; the off state uses the inactive grey set in the constructor.
    if (state) {
      statusLED.ActiveColor = Color.Lime;
    }

    statusLED.updated = true;

    statusLED.DrawIR(g);
    activityLED.DrawIR(g);

    Redraw = false;
  }

  public override void InterlockLayoutDrawControl(Graphics g, Point location, float opacity)
  {
    // Matrix33 scales alpha, so an opacity of 0.5 draws the background half transparent. The name
    // texts drawn after it are not affected by the opacity.
    ColorMatrix matrix = new();
    matrix.Matrix33 = opacity;
    ImageAttributes ia = new();
    ia.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

    g.DrawImage(backImage, new Rectangle(location, ScaledControlSize), 0, 0, backImage.Width, backImage.Height, GraphicsUnit.Pixel, ia);

    var textLoc = location + new Size(5, 10);
    g.DrawString(LadderInstance.Name, ScaledFont, Brushes.Black, new RectangleF(textLoc + new Size(1, 1), new SizeF(ScaledControlSize.Width - 10, FontHeight * 3)), format);
    g.DrawString(LadderInstance.Name, ScaledFont, textBrush, new RectangleF(textLoc, new SizeF(ScaledControlSize.Width - 10, FontHeight * 3)), format);
  }

  public override void Dispose()
  {
    // Removing the PLCUpdated handler stops this control from receiving monitor updates after it
    // leaves the layout.
    InstanceBindings.Clear();
    Monitor.PLCUpdated -= OnRegistersChanged;
  }
}
