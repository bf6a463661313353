/*
 * Models one register cell as a rectangle holding text and a redraw flag: the Text setter raises
 * the flag and DrawIR clears it while repainting. The drawing settings are static and shared by
 * every instance.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MelsaVio {
  public class RegisterView {
    // drawing paramaters
    public const int CELL_WIDTH = 70;
    public const int CELL_HEIGHT_SM = 20;
    public const int CELL_HEIGHT_LRG = 60;

    public static Color BackColor = SystemColors.Control;
    public static StringFormat format = new StringFormat {
      Alignment = StringAlignment.Near,
      LineAlignment = StringAlignment.Center,
      Trimming = StringTrimming.Character
    };
    public static Font textFont = SystemFonts.DialogFont;
    public static Font boldFont = boldFont = new Font(SystemFonts.DialogFont, FontStyle.Bold);
    public static Brush textBrush = Brushes.Red;
    public static SolidBrush clearBrush = new SolidBrush(BackColor);


    public Rectangle bound;

    public virtual string Text {
      get => text;
      // Setting Text marks the cell for redraw even when the new value equals the old one.
      set {
        text = value;
        updated = true;
      }
    }
    public Point Location {
      get => bound.Location;
      set => bound.Location = value;
    }
    public Size Size {
      get => bound.Size;
      set => bound.Size = value;
    }
    /// <summary>
    /// Starts true so a newly built cell counts as needing a draw.
    /// </summary>
    public bool updated = true;
    private string text = "0";

    public RegisterView(Point location, Size size) {
      text = "0";
      updated = true;
      bound = new Rectangle(location, size);
    }

    // draw input register
    public virtual void DrawIR(Graphics graphics) {
      updated = false;

      // Filling with the background color first erases the previous text so the new string never
      // overlaps it.
      graphics.FillRectangle(clearBrush, bound);
      graphics.DrawRectangle(Pens.Black, bound);

      // Text sits at the left, is vertically centered, and is cut off per character when it
      // doesn't fit the bound.
      graphics.DrawString(text, textFont, textBrush, bound, format);
    }
  }
}
