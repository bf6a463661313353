/*
 * Represents one ladder-logic element in a rung: it lays out, draws and edits the element, and
 * passes power along the rung. LoadContact maps a numeric contact type to a concrete subclass,
 * asks the OnLoadLadderCommand handlers for types it does not know, and otherwise falls back to a
 * short placeholder. Power flows left to right by column. UpdatePower reads the previous column's
 * PowerOut, and any change in PowerIn or Active calls UpdateDownstream, which tells the next
 * column to update. Drawing runs only while the volatile redraw flag is set, and Draw clears it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Studio;

namespace Ladder;

public abstract class LadderCommand : LadderControl
{
	/// <summary>
	/// Handler that LoadContact calls for contact types its switch does not cover; a handler
	/// returns null to let the next one try.
	/// </summary>
	public delegate LadderCommand LoadEventHandler(LadderRung rung, int type, Contact contactData);

	public enum FunctionType
	{
		NONE,
		INPUT,
		OUTPUT
	}

	/// <summary>
	/// Pixel widths that Initialize gives INPUT and OUTPUT commands; the header and comment areas
	/// use the same width.
	/// </summary>
	public const int INPUT_WIDTH = 90;

	public const int OUTPUT_WIDTH = 110;

	public LadderRung rung;

	public Contact contactData;

	protected Rectangle bound;

	protected const uint GLOBAL = 128u;

	protected int height;

	/// <summary>
	/// Semi-transparent tint that Draw paints over the body of the selected contact after drawing
	/// it.
	/// </summary>
	protected SolidBrush selectedBackColorBrush = new SolidBrush(Color.FromArgb(100, 255, 130, 130));

	protected SolidBrush selectedForeColorBrush = new SolidBrush(textColor);

	protected SolidBrush colorDefaultBrush = new SolidBrush(Color.GreenYellow);

	protected SolidBrush colorActiveBrush = new SolidBrush(Color.Red);

	public Pen colorDefaultPen = new Pen(Color.GreenYellow, 2f);

	public Pen colorActivePen = new Pen(Color.Red, 2f);

	public Pen colorDisabledPen = new Pen(disabledColor, 2f);

	private int drawHeight;

	private bool hovered;

	private bool active;

	private bool _powerIn;

	private MonitorData monitorData;

	private RectangleF headerRect = RectangleF.Empty;

	/// <summary>
	/// Set by property setters and by IsMouseOver, and cleared at the end of Draw; while it is
	/// false, Draw skips this command unless a full draw is forced.
	/// </summary>
	private volatile bool redraw = true;

	[Browsable(false)]
	public abstract bool Valid { get; }

	public abstract FunctionType Function { get; }

	public LdrCMD ContactDesign => LadderView.LdrCmdFmt[contactData.ContactType];

	[Browsable(false)]
	public IReadable Source1 => contactData.Source1;

	[Browsable(false)]
	public IReadable Source2 => contactData.Source2;

	[Browsable(false)]
	public FileAddress Dest => contactData.Dest;

	[Browsable(false)]
	public bool Hovered
	{
		get
		{
			return hovered;
		}
		set
		{
			if (hovered != value)
			{
				hovered = value;
				Redraw = true;
				// Hover changes the background colour, so the whole view is invalidated, not just
				// this bound.
				rung.ladderProgramView.Invalidate();
			}
		}
	}

	[Browsable(false)]
	public int DrawHeight => drawHeight;

	[Browsable(false)]
	public override bool Redraw
	{
		get
		{
			return redraw;
		}
		set
		{
			if (redraw != value)
			{
				redraw = value;
				// Only changes trigger a repaint, and only the Bound rectangle of the view is
				// invalidated.
				InvalidateParentForm();
			}
		}
	}

	[Browsable(false)]
	public virtual string AddressText
	{
		get
		{
			return "";
		}
		set
		{
			if (rung != null)
			{
				// The header is 12 px high when there is address text and zero otherwise; a height
				// change alters rung layout, so a full rung update is requested instead of a plain
				// redraw.
				SizeF sizeF = (string.IsNullOrEmpty(AddressText) ? new SizeF(0f, 0f) : new SizeF(Bound.Width, 12f));
				if (headerRect.Size != sizeF)
				{
					rung.FullUpdate = true;
				}
				else
				{
					rung.Redraw = true;
				}
				headerRect.Size = sizeF;
			}
		}
	}

	[Browsable(false)]
	public int HeaderHeight => (int)headerRect.Height;

	[Browsable(false)]
	public bool Active
	{
		get
		{
			return active;
		}
		set
		{
			if (active != value)
			{
				Redraw = true;
				active = value;
				// Flipping Active changes PowerOut, so commands in the next column recompute their
				// power.
				UpdateDownstream();
			}
		}
	}

	[Browsable(false)]
	public bool PowerIn
	{
		get
		{
			// Column 1 sits on the left rail and is always powered; other columns report what
			// UpdatePower last stored.
			if (contactData.Position != 1)
			{
				return _powerIn;
			}
			return true;
		}
		private set
		{
			if (_powerIn != value)
			{
				// Only a real change propagates, so a power cascade stops once a column's value
				// settles.
				_powerIn = value;
				UpdateDownstream();
				UpdateContact();
			}
		}
	}

	[Browsable(false)]
	public bool PowerOut => PowerIn && Active;

	[Browsable(false)]
	public bool IsSelected
	{
		get
		{
			if (rung == null)
			{
				return false;
			}
			return rung.ladderProgramView.SelectedContact == this;
		}
	}

	public sealed override Rectangle Bound => bound;

	public override SolidBrush TextBrush
	{
		get
		{
			if (IsSelected)
			{
				return selectedForeColorBrush;
			}
			if (!Enabled)
			{
				return disabledBrush;
			}
			return defaultTextBrush;
		}
	}

	[Browsable(false)]
	private Pen VectorPen
	{
		get
		{
			// The active colour is used only while monitoring, for enabled, non-short contacts
			// that are active.
			Pen result = colorDefaultPen;
			if (!Enabled)
			{
				result = colorDisabledPen;
			}
			else if (Device.Monitor.Monitoring && Active && !contactData.IsShort)
			{
				result = colorActivePen;
			}
			return result;
		}
	}

	[Browsable(false)]
	public bool IsShort
	{
		get
		{
			// Contact types 4 and 5 are the types LoadContact builds as ShortInputCmd and
			// ShortOutputCmd.
			if (contactData.ContactType != 4)
			{
				return contactData.ContactType == 5;
			}
			return true;
		}
	}

	[Browsable(false)]
	public override LadderProgram LadderProgram => rung.LadderProgram;

	public override bool Enabled
	{
		get
		{
			if (rung == null)
			{
				return contactData.Enabled;
			}
			return rung.Enabled && contactData.Enabled;
		}
		set
		{
			// Toggling has no effect while the rung itself is disabled; ValuesChanged marks the
			// program as needing a save.
			if (rung != null && rung.Enabled && contactData.Enabled != value)
			{
				ValuesChanged(updateReferences: false, tagLookup: false);
				contactData.Enabled = value;
			}
		}
	}

	[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
	public override string Comment
	{
		get
		{
			return base.LadderProgram.AddressDB.GetComment(contactData);
		}
		set
		{
			if (value == null)
			{
				return;
			}
			base.LadderProgram.AddressDB.SetComment(contactData, value);
			if (ContactDesign != null && ContactDesign.DynamicTexts != null)
			{
				// The last dynamic text of the design shows the comment, so it is updated here to
				// match.
				ContactDesign.DynamicTexts[ContactDesign.DynamicTexts.Length - 1].Text = value;
			}
			Redraw = true;
			if (rung != null)
			{
				if (rung.ladderProgramView != null)
				{
					rung.ladderProgramView.SaveRequired = true;
					rung.ladderProgramView.QuickEditEnd();
					rung.ladderProgramView.Invalidate();
				}
				rung.FullUpdate = true;
			}
		}
	}

	public static event LoadEventHandler OnLoadLadderCommand;

	public abstract void UpdateContact();

	public void UpdateDownstream()
	{
		// Walks the next column (Position + 1) and updates every command whose vertical span
		// [PointALevel, Level] contains this command's outgoing PointBLevel.
		foreach (LadderCommand ladderCommand in rung.Contacts.OfType<LadderCommand>())
		{
			Contact contact = ladderCommand.contactData;
			if (contact?.Position == contactData.Position + 1 && contactData.PointBLevel >= contact.PointALevel && contactData.PointBLevel <= contact.Level)
			{
				ladderCommand.UpdatePower();
			}
		}
	}

	public void UpdatePower()
	{
		bool powered = false;
		// Power arrives if any command in the previous column outputs power and its PointBLevel
		// falls inside this command's [PointALevel, Level]. Example: this contact at Position 3
		// with PointALevel 0 and Level 2, fed by a Position 2 contact with PointBLevel 1 and
		// PowerOut true, ends up powered.
		foreach (LadderCommand ladderCommand in rung.Contacts.OfType<LadderCommand>())
		{
			Contact contact = ladderCommand.contactData;
			if (contact.Position == contactData.Position - 1 && contact.PointBLevel >= contactData.PointALevel && contact.PointBLevel <= contactData.Level && ladderCommand.PowerOut)
			{
				powered = true;
				break;
			}
		}
		PowerIn = powered;
	}

	public static LadderCommand OverwriteContact(LadderCommand ladderCommand, int contactType)
	{
		// The replacement keeps a copy of the old contact's position and levels, but its
		// parameters are cleared; the method returns the command that was replaced, or null if the
		// type cannot be loaded.
		LadderCommand ladderCommand2 = LoadContact(ladderCommand.rung, contactType, ladderCommand.contactData.Copy(), clearParameters: true);
		if (ladderCommand2 == null)
		{
			return null;
		}
		return OverwriteContact(ladderCommand, ladderCommand2);
	}

	public static LadderCommand OverwriteContact(LadderCommand ladderCommand, LadderCommand replacement)
	{
		ladderCommand.rung.OverwriteContact(ladderCommand, replacement);
		return ladderCommand;
	}

	public static LadderCommand LoadContact(LadderRung rung, int type, Contact contactData, bool clearParameters = false)
	{
		LadderCommand ladderCommand = null;
		// Built-in types are mapped here; any other value goes to the registered handlers, where
		// the first non-null result wins.
		switch (type)
		{
		case 4:
			ladderCommand = new ShortInputCmd(rung, contactData, clearParameters);
			break;
		case 0:
			ladderCommand = new NOCmd(rung, contactData, clearParameters);
			break;
		case 1:
			ladderCommand = new NCCmd(rung, contactData, clearParameters);
			break;
		case 7:
			ladderCommand = new CompareCmd(rung, contactData, clearParameters);
			break;
		case 5:
			ladderCommand = new ShortOutputCmd(rung, contactData, clearParameters);
			break;
		case 2:
			ladderCommand = new OutputCmd(rung, contactData, clearParameters);
			break;
		case 3:
			ladderCommand = new TimerCmd(rung, contactData, clearParameters);
			break;
		case 8:
			ladderCommand = new MoveCmd(rung, contactData, clearParameters);
			break;
		case 9:
			ladderCommand = new ResetCmd(rung, contactData, clearParameters);
			break;
		case 11:
			ladderCommand = new MessageCommand(rung, contactData, clearParameters);
			break;
		case 12:
			ladderCommand = new MathCmd(rung, contactData, clearParameters);
			break;
		}
		if (ladderCommand == null && LadderCommand.OnLoadLadderCommand != null)
		{
			Delegate[] array = LadderCommand.OnLoadLadderCommand.GetInvocationList();
			foreach (LoadEventHandler loadEventHandler in array)
			{
				ladderCommand = loadEventHandler(rung, type, contactData);
				if (ladderCommand != null)
				{
					break;
				}
			}
		}
		// When nothing can handle the type, a fresh short contact is built at the same Position
		// and Level, with both points on that level: a short output in column 6 and a short input
		// elsewhere.
		if (ladderCommand == null)
		{
			Contact contact = new Contact
			{
				Position = contactData.Position,
				Level = contactData.Level,
				PointALevel = contactData.Level,
				PointBLevel = contactData.Level
			};
			if (contactData.Position == 6)
			{
				contact.ContactType = 5;
				if (ladderCommand == null || ladderCommand.Function != FunctionType.OUTPUT)
				{
					ladderCommand = new ShortOutputCmd(rung, contact, clearParameters: true);
				}
			}
			else
			{
				contact.ContactType = 4;
				if (ladderCommand == null || ladderCommand.Function != FunctionType.INPUT)
				{
					ladderCommand = new ShortInputCmd(rung, contact, clearParameters: true);
				}
			}
		}
		else if ((contactData.Position == 6 && ladderCommand.Function == FunctionType.INPUT) || (contactData.Position != 6 && ladderCommand.Function == FunctionType.OUTPUT))
		{
			// A known command in the wrong column is rejected: INPUT commands cannot sit at
			// Position 6 and OUTPUT commands must sit there.
			ladderCommand = null;
		}
		return ladderCommand;
	}

	public LadderCommand(LadderRung ladderRung, Contact contactFile, bool clearParameters)
	{
		rung = ladderRung;
		contactData = contactFile;
		// With clearParameters set, the supplied contact's parameters are wiped right away, which
		// OverwriteContact relies on to reset a copied contact.
		if (clearParameters)
		{
			ClearParameters();
		}
	}

	protected virtual void Initialize()
	{
		// Commands with FunctionType NONE keep whatever width bound already had.
		switch (Function)
		{
		case FunctionType.INPUT:
			bound.Width = 90;
			break;
		case FunctionType.OUTPUT:
			bound.Width = 110;
			break;
		}
		headerRect.Size = (string.IsNullOrEmpty(AddressText) ? new SizeF(0f, 0f) : new SizeF(bound.Width, 12f));
		// Position is 1-based, so it indexes LocXpos at Position - 1.
		headerRect.Location = new PointF(LadderRung.LocXpos[contactData.Position - 1], 0f);
	}

	public MonitorData MonitorData
	{
		get
		{
			return monitorData;
		}
		set
		{
			monitorData = value;
			// New monitor data triggers UpdateContact at once, so the displayed state follows the
			// latest sample.
			UpdateContact();
		}
	}

	public virtual void UpdateBound(int YPixPos)
	{
		// The body's top edge sits 9 px above the rung's Y coordinate.
		bound.Location = new Point(LadderRung.LocXpos[contactData.Position - 1], YPixPos - 9);
		bound.Height = height;
	}

	public override void OnSelectedChanged(bool selected)
	{
		Redraw = true;
		// Short placeholders are never shown in the toolbox, and the toolbox allows editing unless
		// the view is monitoring.
		if (selected && !IsShort)
		{
			Toolbox.Instance?.SetSelectedObject(this, rung.ladderProgramView.EditMode != EditMode.Monitoring);
		}
	}

	public bool Draw(Graphics graphics, int drawLocationY, bool fullDrawOverride = false, bool printerDraw = false)
	{
		if (rung == null)
		{
			return false;
		}
		// Returns false when nothing was painted, either because there is no rung or because
		// nothing changed and no full draw was forced.
		if (!redraw && !fullDrawOverride)
		{
			return false;
		}
		// While monitoring, layout is frozen and only the visuals are refreshed.
		if (rung.ladderProgramView.EditMode != EditMode.Monitoring)
		{
			UpdateBound(drawLocationY);
		}
		if (!printerDraw)
		{
			// Printer output skips the background fill, so the page stays white.
			graphics.FillRectangle(Hovered ? Brushes.DarkGoldenrod : Brushes.Black, Bound);
		}
		DrawBody(graphics, printerDraw ? PrinterPen : VectorPen);
		if (rung.ladderProgramView.SelectedContact == this)
		{
			graphics.FillRectangle(selectedBackColorBrush, bound);
		}
		DrawStaticText(graphics, printerDraw ? PrinterBrush : TextBrush);
		DrawDynamicText(graphics, printerDraw ? PrinterBrush : TextBrush);
		// Header and comment are redrawn while monitoring only when the rung itself is flagged.
		if (rung.Redraw || rung.ladderProgramView.EditMode != EditMode.Monitoring)
		{
			DrawHeader(graphics, printerDraw ? PrinterBrush : (Enabled ? ((Brush)defaultTextBrush) : ((Brush)disabledBrush)));
			DrawComment(graphics, printerDraw);
		}
		redraw = false;
		return true;
	}

	public void DrawBound(Graphics graphics)
	{
		graphics.DrawRectangle(Pens.Red, new Rectangle(bound.X - 5, bound.Y - 5, bound.Width + 10, bound.Height + 10));
	}

	protected virtual void DrawBody(Graphics graphics, Pen drawPen)
	{
		if (ContactDesign == null)
		{
			return;
		}
		LdrVector[] vectors = ContactDesign.Vectors;
		foreach (LdrVector ldrVector in vectors)
		{
			// For LINE, Width and Height are end-point offsets from Bound, not sizes; the type
			// match ignores case.
			if (ldrVector.Type.ToUpper() == "LINE")
			{
				graphics.DrawLine(drawPen, Bound.X + ldrVector.Left, Bound.Y + ldrVector.Top, Bound.X + ldrVector.Width, Bound.Y + ldrVector.Height);
			}
			else if (ldrVector.Type.ToUpper() == "SQUARE")
			{
				graphics.DrawRectangle(drawPen, Bound.X + ldrVector.Left, Bound.Y + ldrVector.Top, ldrVector.Width, ldrVector.Height);
			}
			else if (ldrVector.Type.ToUpper() == "ARC")
			{
				// The sign of Width sets the sweep direction; for example, Width -10 gives a 10 px
				// arc sweeping -180 degrees. The shared pen is thinned for the arc and set back to
				// 2 afterwards.
				drawPen.Width = 1.8f;
				int num = Math.Sign(ldrVector.Width);
				graphics.DrawArc(drawPen, Bound.X + ldrVector.Left, Bound.Y + ldrVector.Top, Math.Abs(ldrVector.Width), ldrVector.Height, 90, num * 180);
				drawPen.Width = 2f;
			}
			else if (ldrVector.Type.ToUpper() == "CIRCLE")
			{
				// Draws a near-full circle, 310 of 360 degrees, leaving a 50-degree gap.
				graphics.DrawArc(drawPen, Bound.X + ldrVector.Left, Bound.Y + ldrVector.Top, Math.Abs(ldrVector.Width), ldrVector.Height, -115, -310);
			}
		}
	}

	protected virtual void DrawStaticText(Graphics graphics, Brush drawBrush)
	{
		if (ContactDesign != null && ContactDesign.StaticTexts != null && ContactDesign.StaticTexts.Length != 0)
		{
			LdrStaticTxt[] staticTexts = ContactDesign.StaticTexts;
			foreach (LdrStaticTxt ldrStaticTxt in staticTexts)
			{
				graphics.DrawString(ldrStaticTxt.Text, SystemFonts.DialogFont, drawBrush, Bound.X + ldrStaticTxt.Xpos, Bound.Y + ldrStaticTxt.Ypos);
			}
		}
	}

	protected virtual void DrawDynamicText(Graphics graphics, Brush drawBrush)
	{
	}

	private void DrawHeader(Graphics graphics, Brush drawBrush)
	{
		// The header band starts 21 px above the body.
		headerRect.Location = new PointF(LadderRung.LocXpos[contactData.Position - 1], Bound.Y - 21);
		if (!string.IsNullOrEmpty(AddressText))
		{
			graphics.DrawString(AddressText.ToUpper(), SystemFonts.DialogFont, drawBrush, headerRect, LadderView.commentFormat);
		}
	}

	private void DrawComment(Graphics graphics, bool printerDraw)
	{
		// The comment goes 5 px below the body, and its background is cleared first so old text
		// does not show through.
		CommentRect = new RectangleF(new Point(LadderRung.LocXpos[contactData.Position - 1], Bound.Y + height + 5), CommentRect.Size);
		graphics.FillRectangle(printerDraw ? printerBackColorBrush : rung.ladderProgramView.BackColorBrush, CommentRect);
		graphics.DrawString(Comment, SystemFonts.DialogFont, printerDraw ? PrinterBrush : CommentBrush, CommentRect, LadderView.commentFormat);
	}

	public override bool IsMouseOver(Point mousePos)
	{
		if (rung == null)
		{
			return false;
		}
		if (MouseOverRectangle(bound, mousePos))
		{
			// Hit-testing includes all four edges and also flags a repaint.
			Redraw = true;
			return true;
		}
		return false;
	}

	public override void CopyToClipboard()
	{
		string name;
		// Short placeholders are not copied; other contacts go on the clipboard under the full
		// type name of Contact.
		if (GetType() != typeof(ShortInputCmd) && GetType() != typeof(ShortOutputCmd))
		{
			name = typeof(Contact).FullName;
			if (name == null)
			{
				return;
			}
		}
		else
		{
			return;
		}
		Clipboard.SetData(DataFormats.GetFormat(name).Name, contactData);
	}

	public override void PasteOverFromClipboard()
	{
		IDataObject dataObject = Clipboard.GetDataObject();
		Contact contact = null;
		string name = typeof(Contact).FullName;
		if (name != null && dataObject != null && dataObject.GetDataPresent(name))
		{
			contact = dataObject.GetData(name) as Contact;
		}
		// A paste is accepted only when source and target are both in column 6 or both outside it,
		// so outputs stay in the output column.
		if (contact != null && (contactData.Position != 6 || contact.Position == 6) && (contactData.Position == 6 || contact.Position != 6))
		{
			contact.UpdateAddresses(LadderProgram);
			LadderCommand ladderCommand = LoadContact(rung, contact.ContactType, contact);
			if (ladderCommand != null)
			{
				OverwriteContact(this, ladderCommand);
			}
			rung.ladderProgramView.Redraw = true;
		}
	}

	public virtual bool Find(string searchString, int findOptions)
	{
		return false;
	}

	public virtual bool Replace(string searchString, string replaceString, bool keepComment = false)
	{
		if (!string.IsNullOrEmpty(searchString))
		{
			// The comment is read before the edit so keepComment can write it back after the raw
			// fields change; matching is literal and ignores case.
			string comment = Comment;
			contactData.RawSource1 = Regex.Replace(contactData.RawSource1, Regex.Escape(searchString), replaceString, RegexOptions.IgnoreCase);
			contactData.RawSource2 = Regex.Replace(contactData.RawSource2, Regex.Escape(searchString), replaceString, RegexOptions.IgnoreCase);
			contactData.RawDestination = Regex.Replace(contactData.RawDestination, Regex.Escape(searchString), replaceString, RegexOptions.IgnoreCase);
			ValuesChanged(updateReferences: true);
			if (keepComment)
			{
				Comment = comment;
			}
			return true;
		}
		return false;
	}

	public virtual void CalculateHeight(Graphics graphics)
	{
		if (rung != null)
		{
			if (string.IsNullOrEmpty(AddressText) && HeaderHeight != 0)
			{
				// Reassigning runs the AddressText setter, which shrinks a header left over from
				// text that has since been cleared.
				AddressText = AddressText;
			}
			SizeF sizeF = graphics.MeasureString(Comment, SystemFonts.DialogFont, bound.Width, LadderView.commentFormat);
			CommentRect = new RectangleF(PointF.Empty, new SizeF(bound.Width, sizeF.Height));
			CommentRect = new RectangleF(CommentRect.Location - new Size(0, 5), CommentRect.Size);
			// Total height is body + header + comment + 20 px of padding; for example 40 + 12 + 26
			// + 20 = 98.
			drawHeight = height + HeaderHeight + (int)CommentRect.Size.Height + 20;
		}
	}

	public virtual void ValuesChanged(bool updateReferences, bool tagLookup = true)
	{
		Redraw = true;
		if (rung != null && rung.ladderProgramView != null)
		{
			// Addresses are re-resolved from the raw text before the view is told to save and
			// repaint.
			contactData.UpdateAddresses(LadderProgram);
			rung.ladderProgramView.SaveRequired = true;
			rung.ladderProgramView.QuickEditEnd();
			rung.ladderProgramView.Invalidate();
		}
		if (updateReferences && Studio.CrossRefWindow.Instance != null)
		{
			Studio.CrossRefWindow.Instance.SearchReferences();
		}
	}

	public virtual void LookupSameAddress()
	{
	}

	public virtual string[] GetContactParameters()
	{
		return null;
	}

	public virtual void ClearParameters()
	{
		contactData.ClearParameters();
	}

	public virtual void Delete()
	{
		// Clears the contact in place and saves the rung, then refreshes the cross-reference
		// window so it drops stale entries.
		contactData.ClearParameters();
		rung.Save();
		if (Studio.CrossRefWindow.Instance != null)
		{
			Studio.CrossRefWindow.Instance.SearchReferences();
		}
	}

	public override void InvalidateParentForm()
	{
		if (rung != null)
		{
			// Only the command's own rectangle is repainted.
			rung.ladderProgramView.Invalidate(Bound);
		}
	}
}
