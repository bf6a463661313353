/*
 * Base for drawable ladder elements: it holds shared colours, pens and brushes, a comment
 * rectangle, and hit-test helpers. Brush and pen getters switch to the disabled variants whenever
 * Enabled is false.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace Ladder
{
	public abstract class LadderControl : IDisposable
	{
		/// <summary>
		/// Static colours are read when the instance brushes are created, so later changes to them
		/// affect only controls created afterwards.
		/// </summary>
		public static Color disabledColor = Color.FromArgb(150, 150, 150, 150);
		public static Color textColor = Color.FromArgb(189, 232, 246);
		public static Color commentColor = Color.LightSalmon;
		public static Color printerBackColor = Color.White;
		public static Color printerBrushColor = Color.Black;
		public SolidBrush defaultTextBrush = new SolidBrush(textColor);
		public SolidBrush commentBrush = new SolidBrush(commentColor);
		public SolidBrush disabledBrush = new SolidBrush(disabledColor);
		public Pen disabledPen = new Pen(disabledColor, 2f);
		public Pen printerPen = new Pen(Color.Black, 2f);
		public SolidBrush printerBrush = new SolidBrush(printerBrushColor);
		public SolidBrush printerBackColorBrush = new SolidBrush(printerBackColor);
		private RectangleF commentRect = RectangleF.Empty;

		[Browsable(false)]
		public abstract Rectangle Bound { get; }

		public abstract String Comment { get; set; }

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
				if (!Enabled) return disabledBrush;
				return defaultTextBrush;
			}
		}

		[Browsable(false)]
		public virtual SolidBrush CommentBrush
		{
			get
			{
				if (!Enabled) return disabledBrush;
				return commentBrush;
			}
		}

		[Browsable(false)]
		public virtual SolidBrush PrinterBrush
		{
			get
			{
				if (!Enabled) return disabledBrush;
				return printerBrush;
			}
		}

		[Browsable(false)]
		public virtual Pen PrinterPen
		{
			get
			{
				if (!Enabled) return disabledPen;
				return printerPen;
			}
		}

		[Browsable(false)]
		public virtual bool Redraw { get { return false; } set { } }

		public virtual bool IsMouseOver(Point mousePointer)
		{
			return Bound.Contains(mousePointer);
		}

		public static bool MouseOverRectangle(Rectangle rect, Point mousePos)
		{
			// Unlike Rectangle.Contains, which leaves out the right and bottom edges, this test
			// includes all four edges.
			if (mousePos.X >= rect.X && mousePos.X <= rect.X + rect.Width && mousePos.Y >= rect.Y && mousePos.Y <= rect.Y + rect.Height)
			{
				return true;
			}
			return false;
		}

		public static bool MouseOverRectangle(RectangleF rect, Point mousePos)
		{
			if ((float)mousePos.X >= rect.X && (float)mousePos.X <= rect.X + rect.Width && (float)mousePos.Y >= rect.Y && (float)mousePos.Y <= rect.Y + rect.Height)
			{
				return true;
			}
			return false;
		}

		public abstract LadderControl Copy();

		[Browsable(false)]
		public virtual LadderProgram LadderProgram { get; set; }

		public virtual bool Enabled { get; set; }

		public virtual void OnSelectedChanged(bool selected)
		{
		}

		public virtual void CopyToClipboard()
		{
		}

		public virtual void PasteOverFromClipboard()
		{
		}

		public virtual void InvalidateParentForm()
		{
		}

		public void Dispose()
		{
		}
	}
}
