/*
 * Shows the program's description as a header block in the ladder view. Its colour, font size and
 * text live on the LadderProgram; this object only caches the brush and font built from them.
 * Bound is the comment rectangle rounded to whole pixels, and its height is measured again
 * whenever the font or the text changes. Raising Redraw refreshes the whole view at once.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using MelsaVio.Device;
using MelsaVio.Ladder;

namespace MelsaVio.Ladder
{
    public class LadderHeader : LadderControl
    {
        public Color BackColor { get; set; } = Color.Transparent;

        [Browsable(false)]
        public Font Font { get; private set; } = new Font(SystemFonts.DialogFont.FontFamily, 12);
        [Browsable(false)]
        public SolidBrush Brush { get; private set; } = new SolidBrush(Color.White);

        private LadderProgram ladderProgram;
        private LadderView ladderView;

        [Category("Display")]
        [PropertyOrder(100)]
        [Browsable(true)]
        public Color Color
        {
            get
            {
                return ladderProgram.HeaderColor;
            }
            set
            {
                ladderProgram.HeaderColor = value;
                Brush = new SolidBrush(value);
                Redraw = true;
            }
        }
        
        [Category("Display")]
        [PropertyOrder(101)]
        [Browsable(true)]
        public int FontSize
        {
            get
            {
                return ladderProgram.HeaderSize;
            }
            set
            {
                ladderProgram.HeaderSize = value;
                Font = new Font(SystemFonts.DialogFont.FontFamily, value);
                UpdateCommentRect();
                Redraw = true;
            }
        }
        
        public override Rectangle Bound => Rectangle.Round(CommentRect);

        private volatile bool redraw = true;

        /// <summary>
        /// Only a change to true refreshes the view; clearing the flag does not.
        /// </summary>
        [Browsable(false)]
        public override bool Redraw
        {
            get
            {
                return redraw;
            }
            set
            {
                if (redraw == value) return;

                redraw = value;
                if(redraw) InvalidateParentForm();
            }
        }

        /// <summary>
        /// ladderView is stored before the property setters run, because the FontSize setter
        /// measures text with the view's Graphics. Both setters write the program's own values back
        /// while building the brush and font.
        /// </summary>
        public LadderHeader(LadderView ladderView, LadderProgram ladderProgram)
        {
            this.ladderView = ladderView;
            this.ladderProgram = ladderProgram;
            Color = ladderProgram.HeaderColor;
            FontSize = ladderProgram.HeaderSize;
        }

        public override void InvalidateParentForm()
        {
            ladderView.Redraw = true;
            ladderView.Refresh();
        }

        /// <summary>
        /// Keeps the position and width and updates only the height, set to the wrapped height of
        /// the description measured with a trailing space added.
        /// </summary>
        public void UpdateCommentRect()
        {
            SizeF descriptionSize = ladderView.Graphics.MeasureString(ladderProgram.Description + " ", Font, (int)CommentRect.Width, LadderView.commentFormat);
            CommentRect = new RectangleF(CommentRect.X, CommentRect.Y, CommentRect.Width, descriptionSize.Height);
        }

        /// <summary>
        /// Setting trims the text, measures the height again and marks the view for redraw and
        /// saving.
        /// </summary>
        public override string Comment
        {
            get
            {
                return ladderProgram.Description;
            }
            set
            {
                ladderProgram.Description = value.Trim();
                UpdateCommentRect();
                ladderView.Redraw = true;
                ladderView.SaveRequired = true;
            }
        }

        /// <summary>
        /// The header is never copied, so null is returned.
        /// </summary>
        public override LadderControl? Copy()
        {
            return null;
        }
    }
}
