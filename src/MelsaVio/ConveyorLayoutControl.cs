/*
 * Abstract base for items drawn on a conveyor layout editor. It holds the colours, fonts, brushes
 * and pen its subclasses draw with, and a hover flag and a redraw flag. Any change to either flag
 * invalidates the owning editor so it repaints. Sizes and fonts are derived from the editor's
 * Scale.
 */
using System.ComponentModel;

namespace MelsaVio
{
    public abstract class ConveyorLayoutControl : IDisposable
    {
        protected static readonly Color colorSelected = Color.Lime;
        protected static readonly Color colorSubSelected = Color.LightGreen;
        protected static readonly Color colorHovered = Color.Yellow;
        protected static readonly Color colorInterlocking = Color.Magenta;

        /// <summary>
        /// Unlike the highlight colours above, these LED colours are static but not readonly, so
        /// assigning one changes it for every instance at once.
        /// </summary>
        protected static Color ledMismatchColor = Color.Yellow;
        protected static Color ledStoppedColor = Color.Gray;
        protected static Color ledExceptionColor = Color.Red;
        protected static Color ledRunningColor = Color.Lime;

        /// <summary>
        /// Base 11pt bold font; the scaled font and height properties below all derive from it.
        /// </summary>
        protected Font originalFont = new (SystemFonts.DialogFont.FontFamily, 11.0f, FontStyle.Bold);

        protected StringFormat format = new ()
        {
            Alignment = StringAlignment.Center,
            Trimming = StringTrimming.Character
        };

        protected Brush textBrush = new SolidBrush(Color.Yellow);
        protected Brush alternateTextBrush = new SolidBrush(Color.WhiteSmoke);
        protected Brush interlockIndexBrush = new SolidBrush(Color.Magenta);
        protected Pen selectionPen = new (Color.Lime, 4);
        protected SolidBrush backDropBrush = new SolidBrush(Color.DarkGray);

        private bool hovered = false;
        /// <summary>
        /// Volatile so a write from one thread is visible to reads on another.
        /// </summary>
        private volatile bool redraw = true;

        [Browsable(false)]
        public Rectangle Bound { get; protected set; }

        [Browsable(false)]
        public Point Center => new (Bound.Location.X + Bound.Size.Width / 2, Bound.Location.Y + Bound.Size.Height / 2);

        [Browsable(false)]
        public required ConveyorLayoutEditor ConveyorLayout { get; init; }

        public abstract void InterlockLayoutDrawControl(Graphics g, Point location, float opacity);
        public abstract void Dispose();

        [Browsable(false)]
        public bool Redraw
        {
            get => redraw;
            set
            {
                // Returning on an unchanged value avoids invalidating the editor again for
                // repeated identical sets.
                if (redraw == value)
                    return;

                redraw = value;

                InvalidateParentForm();
            }
        }

        [Browsable(false)]
        public bool Hovered
        {
            get => hovered;
            set
            {
                // Only a real change requests a redraw; the Redraw setter then invalidates only if
                // redraw was false.
                if (hovered != value)
                {
                    hovered = value;

                    Redraw = true;
                }
            }
        }

        [Browsable(false)]
        public abstract Point Location { get; set; }

        public void InvalidateParentForm() => ConveyorLayout.Invalidate();

        [Browsable(false)]
        public abstract ContextMenuStrip ContextMenu { get; set; }

        public abstract Size DEFAULT_CONTROL_SIZE { get; }

        [Browsable(false)]
        public Size ScaledControlSize => Size.Truncate(new SizeF(DEFAULT_CONTROL_SIZE.Width * ConveyorLayout.Scale, DEFAULT_CONTROL_SIZE.Height * ConveyorLayout.Scale));

        /// <summary>
        /// Each read creates a new Font object.
        /// </summary>
        [Browsable(false)]
        public Font ScaledFont => new Font(originalFont.FontFamily, originalFont.Size * ConveyorLayout.Scale);

        [Browsable(false)]
        public float FontHeight => originalFont.Height * ConveyorLayout.Scale;

        /// <summary>
        /// Shared by SmallFont and SmallFontHeight: an 11pt base at Scale 1 gives 8.8pt.
        /// </summary>
        private float SmallFontMultiplier => 0.8f;

        [Browsable(false)]
        public Font SmallFont => new Font(originalFont.FontFamily, originalFont.Size * ConveyorLayout.Scale * SmallFontMultiplier);

        [Browsable(false)]
        public float SmallFontHeight => originalFont.Height * ConveyorLayout.Scale * SmallFontMultiplier;
    }
}
