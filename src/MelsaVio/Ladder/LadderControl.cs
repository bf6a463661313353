/*
 * Base for items drawn in the ladder view. It keeps the colours, brushes and pens they paint with
 * and the rectangle that holds the comment text, and its brush and pen choices turn grey whenever
 * Enabled is false. Subclasses supply Bound and Comment, and may override the redraw flag,
 * selection, clipboard and invalidation hooks, which do nothing here.
 */
using System.ComponentModel;

namespace MelsaVio.Ladder
{
    public abstract class LadderControl
    {
        /// <summary>
        /// These static colours are read when each instance creates its brushes and pens, so
        /// changing them later affects only objects built afterwards.
        /// </summary>
        public static Color disabledColor = Color.FromArgb(150, 150, 150, 150);

        public static Color textColor = Color.FromArgb(189, 232, 246);

        public static Color commentColor = Color.LightSalmon;

        public static Color printerBackColor = Color.White;

        public static Color printerBrushColor = Color.Black;

        private RectangleF commentRect = RectangleF.Empty;

        public SolidBrush defaultTextBrush = new(textColor);

        public SolidBrush commentBrush = new(commentColor);

        public SolidBrush disabledBrush = new(disabledColor);
        public Pen disabledPen = new(disabledColor, 2);

        public Pen printerPen = new(Color.Black, 2);

        public SolidBrush printerBrush = new(printerBrushColor);
        public SolidBrush printerBackColorBrush = new(printerBackColor);

        [Browsable(false)]
        public abstract Rectangle Bound { get; }

        public abstract string Comment { get; set; }


        [Browsable(false)]
        public RectangleF CommentRect
        {
            get
            {
                return commentRect;
            }
            set
            {
                commentRect = value;
            }
        }

        [Browsable(false)]
        public virtual SolidBrush TextBrush
        {
            get
            {
                if (!Enabled)
                {
                    return disabledBrush;
                }

                return defaultTextBrush;
            }
        }

        [Browsable(false)]
        public virtual SolidBrush CommentBrush
        {
            get
            {
                if (!Enabled)
                {
                    return disabledBrush;
                }

                return commentBrush;
            }
        }

        [Browsable(false)]
        public virtual SolidBrush PrinterBrush
        {
            get
            {
                if (!Enabled)
                {
                    return disabledBrush;
                }

                return printerBrush;
            }
        }

        [Browsable(false)]
        public virtual Pen PrinterPen
        {
            get
            {
                if (!Enabled)
                {
                    return disabledPen;
                }

                return printerPen;
            }
        }


        /// <summary>
        /// Redraw tracking is off in the base: reads are always false and writes are discarded.
        /// </summary>
        [Browsable(false)]
        public virtual bool Redraw
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Default hit test through Rectangle.Contains, which leaves out the right and bottom
        /// edges.
        /// </summary>
        public virtual bool IsMouseOver(Point mousePointer)
        {
            return Bound.Contains(mousePointer);
        }

        /// <summary>
        /// Unlike Rectangle.Contains, both far edges count as inside: for a rectangle at X 10 with
        /// Width 20, a point at x 30 is a hit.
        /// </summary>
        public static bool MouseOverRectangle(Rectangle rect, Point mousePos)
        {
            if (mousePos.X >= rect.X && mousePos.X <= rect.X + rect.Width &&
                mousePos.Y >= rect.Y && mousePos.Y <= rect.Y + rect.Height)
            {
                return true;
            }

            return false;
        }

        [Browsable(false)]
        public virtual LadderProgram LadderProgram { get; set; }

        public virtual bool Enabled { get; set; }

        public virtual void OnSelectedChanged(bool selected)
        {
            
        }

        /// <summary>
        /// Implementations may return null, as LadderHeader does.
        /// </summary>
        public abstract LadderControl Copy();

        public virtual void CopyToClipboard()
        {
        }

        public virtual void PasteOverFromClipboard()
        {
        }

        public virtual void InvalidateParentForm()
        {

        }
    }
}
