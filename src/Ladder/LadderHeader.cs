/*
 * Shows the ladder program's description as an editable header, using the comment rectangle as its
 * bounds.
 */
using System.Drawing;
using Studio;

namespace Ladder;

public class LadderHeader : LadderControl
{
	private LadderProgram ladderProgram;

	private LadderView ladderView;

	public static Font headerFont = new Font(SystemFonts.DialogFont.FontFamily, 12f);

	public override Rectangle Bound => Rectangle.Round(CommentRect);

	public override string Comment
	{
		get
		{
			return ladderProgram.Description;
		}
		set
		{
			ladderProgram.Description = value.Trim();
			// The trimmed text is measured with a trailing space at the current width, and only
			// the height changes; the view then redraws and needs saving.
			SizeF sizeF = ladderView.Graphics.MeasureString(ladderProgram.Description + " ", headerFont, (int)CommentRect.Width, LadderView.commentFormat);
			CommentRect = new RectangleF(CommentRect.X, CommentRect.Y, CommentRect.Width, sizeF.Height);
			ladderView.Redraw = true;
			ladderView.SaveRequired = true;
		}
	}

	public LadderHeader(LadderView ladderView, LadderProgram ladderProgram)
	{
		this.ladderView = ladderView;
		this.ladderProgram = ladderProgram;
	}

	public override LadderControl Copy()
	{
		return null;
	}
}
