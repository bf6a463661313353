/*
 * Base class for one cell of a ladder rung. It holds the cell's Contact data, works out where the
 * cell sits on screen, and paints it from the vector and text design looked up for its contact
 * type. It also edits the cell through comments, enable state, the clipboard and
 * search-and-replace. Power flows left to right: setting Active or PowerIn calls UpdateDownstream,
 * which makes each connected cell in the next column recompute PowerIn through UpdatePower, so a
 * change ripples rightward until a value stops changing. Edits raise Redraw, which invalidates the
 * cell's area in the rung's view, and Draw clears that flag after painting.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Xml.Serialization;
using MelsaVio.Device;
using MelsaVio.Ladder.XML;

namespace MelsaVio.Ladder
{
    public abstract class LadderCommand : LadderControl
    {
        /// <summary>
        /// Body widths in pixels, chosen by Initialize from Function; INPUT_WIDTH is also the
        /// length of the strike line drawn over disabled contacts in Draw.
        /// </summary>
        public const int INPUT_WIDTH = 90;
        public const int OUTPUT_WIDTH = 110;

        [Browsable(false)]
        public LadderRung Rung { get; private set; }

        [Browsable(false)]
        public abstract bool Valid { get; }

        [Browsable(false)]
        public abstract FunctionType Function { get; }

        /// <summary>
        /// Contact state behind this cell. Position is a 1-based column index into
        /// LadderRung.LocXpos, and the level fields decide which neighbours are wired together in
        /// UpdateDownstream and UpdatePower.
        /// </summary>
        public Contact contactData;

        /// <summary>
        /// Semi-transparent overlays painted over the body in Draw; the alpha channel keeps the
        /// drawn symbol visible under the selection or error tint.
        /// </summary>
        protected SolidBrush selectedInvalidBackColorBrush = new(Color.FromArgb(200, 255, 30, 20));
        protected SolidBrush invalidBackColorBrush = new(Color.FromArgb(170, 255, 30, 20));
        protected SolidBrush selectedBackColorBrush = new(Color.FromArgb(110, 255, 140, 120));
        protected SolidBrush selectedForeColorBrush = new(textColor);

        protected SolidBrush colorDefaultBrush = new(Color.GreenYellow);
        protected SolidBrush colorActiveBrush = new(Color.Red);

        /// <summary>
        /// VectorPen picks one of these pens for the symbol lines; DrawBody narrows the chosen pen
        /// for arcs and sets its width back to 2 afterwards.
        /// </summary>
        public Pen colorDefaultPen = new(Color.GreenYellow, 2);
        public Pen colorActivePen = new(Color.Red, 2);
        public Pen colorDisabledPen = new(disabledColor, 2);

        protected Rectangle bound;

        public Rectangle headerRect = Rectangle.Empty;
        public Rectangle headerRect2 = Rectangle.Empty;
        public Rectangle headerRect3 = Rectangle.Empty;

        // Editing Parameters
        protected const uint GLOBAL = 128;

        // Size on Screen
        protected int height;
        /// <summary>
        /// Total vertical space the cell needs: body, header, wrapped comment and padding, filled
        /// in by CalculateHeight.
        /// </summary>
        private int drawHeight;

        /// <summary>
        /// Drawing design for this contact type, found by using the ContactType value cast to a
        /// byte as an index into the view's format table; the draw methods return early when it is
        /// null.
        /// </summary>
        [Browsable(false)]
        public LdrCMD ContactDesign => LadderView.LdrCmdFmt[(byte)contactData.ContactType];

        [Browsable(false)]
        public ILadderSymbol? Source1 => contactData.Source1;
        [Browsable(false)]
        public ILadderSymbol? Source2 => contactData.Source2;
        [Browsable(false)]
        public LogicalAddress? Dest => contactData.Dest;

        /// <summary>
        /// Address the Comment property uses to read and write the address database; the base
        /// returns null, which keeps the comment local to the contact data.
        /// </summary>
        [Browsable(false)]
        public virtual LogicalAddress? PrimaryAddress => null;
        [Browsable(false)]
        public virtual string? PrimaryAddressString => null;
        [Browsable(false)]
        public virtual bool DoCommentLookup => false;

        /// <summary>
        /// Changing hover marks both the cell and its rung for redraw and invalidates the whole
        /// view, because Draw paints a different background colour under a hovered body.
        /// </summary>
        [Browsable(false)]
        public bool Hovered
        {
            get
            {
                return hovered;
            }
            set
            {
                if (hovered == value) return;

                hovered = value;

                Redraw = true;
                Rung.Redraw = true;
                Rung.ladderProgramView.Invalidate();
            }
        }

        [Browsable(false)]
        public int DrawHeight => drawHeight;

        /// <summary>
        /// Any change of the flag invalidates the cell's bounds in the view; Draw clears the
        /// backing field directly so that finishing a paint does not request another one. The field
        /// is volatile, so a read sees the latest write from any thread.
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
                InvalidateParentForm();
            }
        }

        /// <summary>
        /// Header lines are painted only when an override returns true here and supplies non-empty
        /// HeaderText values; the base getters return null and the setters discard the value.
        /// </summary>
        [Browsable(false)]
        public virtual bool DisplayHeaderText => false;

        [Browsable(false)]
        public virtual string? HeaderText1
        {
            [return: MaybeNull]
            get
            {
                return default;
            }
            set
            {
            }
        }

        [Browsable(false)]
        public virtual string? HeaderText2
        {
            [return: MaybeNull]
            get
            {
                return default;
            }
            set
            {
            }
        }

        [Browsable(false)]
        public virtual string? HeaderText3
        {
            [return: MaybeNull]
            get
            {
                return default;
            }
            set
            {
            }
        }

        /// <summary>
        /// Zero when HeaderText1 was empty at Initialize, so CalculateHeight then reserves no
        /// header space.
        /// </summary>
        [Browsable(false)]
        public int HeaderHeight => headerRect.Height;

        private bool hovered = false;
        private volatile bool redraw = true;

        private bool active = false;

        /// <summary>
        /// A new value marks the cell for redraw and pushes the change to the next column, since
        /// PowerOut depends on it.
        /// </summary>
        [Browsable(false)]
        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                if (active == value) return;

                Redraw = true;
                active = value;
                UpdateDownstream();
            }
        }

        private bool _powerIn = false;

        /// <summary>
        /// A cell whose Position is 1 always reads as powered, whatever UpdatePower stored. A
        /// change re-powers the next column and calls UpdateContact; the equality guard ends the
        /// rightward chain once a value stops changing.
        /// </summary>
        [Browsable(false)]
        public bool PowerIn
        {
            get
            {
                return contactData.Position == 1 || _powerIn;
            }
            private set
            {
                if (_powerIn == value) return;

                _powerIn = value;
                UpdateDownstream();
                UpdateContact();
            }
        }

        [Browsable(false)]
        public bool PowerOut => PowerIn && Active;

        /// <summary>
        /// Finds every command one column to the right whose inclusive span from PointALevel to
        /// Level contains this cell's PointBLevel, and has it recompute its input power. For
        /// example, a cell at position 2 with PointBLevel 1 updates a cell at position 3 with
        /// PointALevel 0 and Level 2, but not one whose PointALevel is 2.
        /// </summary>
        public void UpdateDownstream()
        {
            foreach (LadderCommand command in Rung.Contacts.OfType<LadderCommand>())
            {
                Contact currentContact = command.contactData;

                int? currentPosition = currentContact?.Position;

                if (currentPosition == contactData.Position + 1)
                {
                    if (contactData.PointBLevel >= currentContact!.PointALevel && contactData.PointBLevel <= currentContact.Level)
                    {
                        command.UpdatePower();
                    }
                }
            }
        }

        /// <summary>
        /// Input power is on when any command one column to the left has PowerOut and its
        /// PointBLevel lies within this cell's inclusive range PointALevel..Level; the loop stops
        /// at the first match. With no such neighbour the input goes off, and the assignment
        /// cascades further right only if the value changed.
        /// </summary>
        public void UpdatePower()
        {
            bool newPowerIn = false;

            foreach (LadderCommand command in Rung.Contacts.OfType<LadderCommand>())
            {
                Contact currentContact = command.contactData;

                if (currentContact.Position == contactData.Position - 1 &&
                    currentContact.PointBLevel >= contactData.PointALevel &&
                    currentContact.PointBLevel <= contactData.Level &&
                    command.PowerOut)
                {
                    newPowerIn = true;
                    break;
                }
            }

            PowerIn = newPowerIn;
        }

        [Browsable(false)]
        public bool IsSelected
        {
            get
            {
                if (Rung == null) return false;
                return Rung.ladderProgramView.SelectedContact == this;
            }
        }

        public sealed override Rectangle Bound => bound;

        /// <summary>
        /// Selection takes priority over the disabled colour, so a selected disabled cell still
        /// shows selected text.
        /// </summary>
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

        /// <summary>
        /// Disabled cells draw grey. The red active pen is used only while the device monitor is
        /// running and the cell is active, and short contacts keep the default colour even when
        /// active.
        /// </summary>
        [Browsable(false)]
        private Pen VectorPen
        {
            get
            {
                Pen drawPen = colorDefaultPen;

                if (!Enabled)
                {
                    drawPen = colorDisabledPen;
                }
                else if (Device.Monitor.Monitoring && Active && !contactData.IsShort)
                {
                    drawPen = colorActivePen;
                }

                return drawPen;
            }
        }

        [Browsable(false)]
        public bool IsShort => contactData.ContactType == ContactType.Short || contactData.ContactType == ContactType.ShortOutput;

        [Browsable(false)]
        public override LadderProgram LadderProgram => Rung.LadderProgram;

        /// <summary>
        /// The effective state combines the rung's flag and the contact's flag. The setter ignores
        /// changes when there is no rung or the rung itself is disabled, and calls ValuesChanged
        /// without a cross-reference search.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                if (Rung == null)
                {
                    return contactData.Enabled;
                }
                else
                {
                    return Rung.Enabled && contactData.Enabled;
                }
            }
            set
            {
                if (Rung == null) return;
                if (!Rung.Enabled) return;
                if (contactData.Enabled == value) return;

                contactData.Enabled = value;

                ValuesChanged(false);
            }
        }

        /// <summary>
        /// Reading prefers the comment stored in the address database for PrimaryAddress, and falls
        /// back to the contact's own text when there is no address or no stored comment.
        /// </summary>
        [Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        public override string Comment
        {
            get
            {
                if (PrimaryAddress is LogicalAddress address)
                {
                    string? val = LadderProgram.AddressDB.GetComment(address);
                    if (val != null)
                    {
                        return val;
                    }
                }

                return contactData.Comment;
            }
            set
            {
                if (value == null) return;

                contactData.Comment = value;

                // The new text goes into the address database. It is also copied into every
                // command in every rung whose address maps to the same comment entry, so their
                // stored contact data agrees with the database.
                if (PrimaryAddress is LogicalAddress address)
                {
                    LadderProgram.AddressDB.SetComment(address, value);

                    LogicalAddress reference = AddressDB.GetCommentMapping(address);

                    foreach (LadderRung r in Rung.ladderProgramView.rungList)
                    {
                        foreach (LadderCommand command in r.Contacts)
                        {
                            LogicalAddress? commandAddress = command.PrimaryAddress;
                            if (commandAddress != null)
                            {
                                LogicalAddress commandReference = AddressDB.GetCommentMapping(commandAddress);
                                if (commandReference != null && reference.Equals(commandReference))
                                {
                                    command.contactData.Comment = value;
                                }
                            }
                        }
                    }
                }

                // The last dynamic text of the design entry for this contact type is set to the
                // comment as well.
                if (ContactDesign != null && ContactDesign.DynamicTexts != null)
                    ContactDesign.DynamicTexts[ContactDesign.DynamicTexts.Length - 1].Text = value;

                Redraw = true;
                // Marks the program unsaved, ends any quick edit and asks the rung for a full
                // update, since CalculateHeight measures the comment and its length changes the
                // cell's height.
                if (Rung != null)
                {
                    if(Rung.ladderProgramView != null)
                    {
                        Rung.ladderProgramView.SaveRequired = true;
                        Rung.ladderProgramView.QuickEditEnd(true, false);
                        Rung.ladderProgramView.Invalidate();
                    }

                    Rung.FullUpdate = true;
                }
            }
        }

        /// <summary>
        /// Rung is assigned before ClearParameters runs, because clearing goes through
        /// LadderProgram, which is read from the rung.
        /// </summary>
        public LadderCommand(LadderRung ladderRung, Contact contactFile, bool clearParameters)
        {
            this.Rung = ladderRung;

            contactData = contactFile;

            if (clearParameters) ClearParameters();
        }

        /// <summary>
        /// Sets the body width from Function, leaving it unchanged for NONE, and sizes each header
        /// rectangle to the body width by 12 pixels, or to zero when its text is empty. Position 1
        /// takes the first entry of LadderRung.LocXpos, and DrawHeader later sets the vertical
        /// placement.
        /// </summary>
        protected virtual void Initialize()
        {
            switch (Function)
            {
                case FunctionType.INPUT:
                    bound.Width = INPUT_WIDTH;
                    break;
                case FunctionType.OUTPUT:
                    bound.Width = OUTPUT_WIDTH;
                    break;
            }

            headerRect.Size = string.IsNullOrEmpty(HeaderText1) ? new Size(0, 0) : new Size(bound.Width, 12);
            headerRect.Location = new Point(LadderRung.LocXpos[contactData.Position - 1], 0);

            headerRect2.Size = string.IsNullOrEmpty(HeaderText2) ? new Size(0, 0) : new Size(bound.Width, 12);
            headerRect2.Location = new Point(LadderRung.LocXpos[contactData.Position - 1], 0);

            headerRect3.Size = string.IsNullOrEmpty(HeaderText3) ? new Size(0, 0) : new Size(bound.Width, 12);
            headerRect3.Location = new Point(LadderRung.LocXpos[contactData.Position - 1], 0);
        }

        MonitorData monitorData;

        /// <summary>
        /// Assigning a monitoring snapshot calls UpdateContact straight away.
        /// </summary>
        [Browsable(false)]
        public MonitorData MonitorData 
        {
            get
            {
                return monitorData;
            }
            set
            {
                monitorData = value;
                UpdateContact();
            }
        }

        /// <summary>
        /// Places the body at its column's x position with its top 9 pixels above YPixPos. For
        /// YPixPos 100 the top is at 91, so the strike line that Draw paints at Bound.Y + 9 lands
        /// on y 100.
        /// </summary>
        public virtual void UpdateBound(int YPixPos)
        {
            bound.Location = new Point(LadderRung.LocXpos[contactData.Position - 1], YPixPos - 9);
            bound.Height = height;
        }

        /// <summary>
        /// Repaints the selection state and, for non-short contacts, shows the cell in the toolbox,
        /// editable unless the view is monitoring.
        /// </summary>
        public override void OnSelectedChanged(bool selected)
        {
            Redraw = true;

            if (selected && !IsShort)
            {
                Toolbox.Instance?.SetSelectedObject(this, Rung.ladderProgramView.EditMode != EditMode.Monitoring);
            }
        }

        public abstract void UpdateContact();

        /// <summary>
        /// Paints only when the redraw flag is set or fullDrawOverride asks for it, and returns
        /// whether anything was drawn. Layers go: background (skipped when printing), symbol,
        /// strike line, selection or invalid tint, static and dynamic text, then header and
        /// comment. Printing swaps in the printer pen and brushes.
        /// </summary>
        public bool Draw(Graphics graphics, int drawLocationY, bool fullDrawOverride = false, bool printerDraw = false)
        {
            if (Rung == null) return false;
            if (!redraw && !fullDrawOverride) return false;

            // While monitoring, the layout is frozen unless the whole rung is redrawn, and only the
            // state shading and text are repainted.
            if (Rung.Redraw || Rung.ladderProgramView.EditMode != EditMode.Monitoring)
            {
                UpdateBound(drawLocationY);
            }

            if (!printerDraw)
            {
                graphics.FillRectangle(!Hovered ? Brushes.Black : Brushes.DarkGoldenrod, Bound);
            }

            DrawBody(graphics, printerDraw ? PrinterPen : VectorPen);
            // Checks the contact's own flag rather than Enabled, so a contact disabled only
            // through its rung gets no strike line; cells in the output position never get one.
            if (!contactData.Enabled && contactData.Position != (int)LadderPosition.Output)
            {
                graphics.DrawLine(colorDefaultPen, Bound.X, Bound.Y + 9, Bound.X + INPUT_WIDTH, Bound.Y + 9);
            }

            // A selected, invalid, enabled cell gets the strong red tint; any other selected cell
            // gets the selection tint, and an unselected, invalid, enabled cell gets the lighter
            // red.
            if (Rung.ladderProgramView.SelectedContact == this && !Valid && Enabled)
            {
                graphics.FillRectangle(selectedInvalidBackColorBrush, bound);
            }
            else if (Rung.ladderProgramView.SelectedContact == this)
            {
                graphics.FillRectangle(selectedBackColorBrush, bound);
            }
            else if (!Valid && Enabled)
            {
                graphics.FillRectangle(invalidBackColorBrush, bound);
            }

            DrawStaticText(graphics, printerDraw ? PrinterBrush : TextBrush);
            DrawDynamicText(graphics, printerDraw ? PrinterBrush : TextBrush);

            // Header and comment are placed from the bounds, so they are repainted only when the
            // bounds were recomputed above.
            if (Rung.Redraw || Rung.ladderProgramView.EditMode != EditMode.Monitoring)
            {
                DrawHeader(graphics, printerDraw ? PrinterBrush : (Enabled ? defaultTextBrush : disabledBrush));
                DrawComment(graphics, printerDraw);
            }
            // Sets the field, not the property, so clearing the flag after painting does not
            // invalidate the view again.
            redraw = false;

            return true;
        }

        /// <summary>
        /// Outlines the body with a 5-pixel margin on every side.
        /// </summary>
        public void DrawBound(Graphics graphics)
        {
            graphics.DrawRectangle(Pens.Red, new Rectangle(
                bound.X - 5, bound.Y - 5,
                bound.Width + 10, bound.Height + 10));
        }

        /// <summary>
        /// Draws each vector of the design relative to the body's top-left corner, matching the
        /// type without regard to case and skipping unknown types. For LINE, Width and Height are
        /// the end point's offsets; SQUARE uses them as a size.
        /// </summary>
        protected virtual void DrawBody(Graphics graphics, Pen drawPen)
        {
            if (ContactDesign == null) return;

            foreach (LdrVector drawCommand in ContactDesign.Vectors)
            {
                if (drawCommand.Type.ToUpper() == "LINE")
                {
                    graphics.DrawLine(drawPen,
                        Bound.X + drawCommand.Left, Bound.Y + drawCommand.Top,
                        Bound.X + drawCommand.Width, Bound.Y + drawCommand.Height);
                }
                else if (drawCommand.Type.ToUpper() == "SQUARE")
                {
                    graphics.DrawRectangle(drawPen,
                        Bound.X + drawCommand.Left, Bound.Y + drawCommand.Top,
                        drawCommand.Width, drawCommand.Height);
                }
                else if (drawCommand.Type.ToUpper() == "ARC")
                {
                    // The sign of Width picks the sweep direction, plus or minus 180 degrees, and
                    // its absolute value is the ellipse width. The pen is thinned only for the arc
                    // and set back to 2, so later lines keep the normal width.
                    drawPen.Width = 1.8f;

                    int directionSign = Math.Sign(drawCommand.Width);

                    graphics.DrawArc(drawPen,
                        Bound.X + drawCommand.Left, Bound.Y + drawCommand.Top,
                        Math.Abs(drawCommand.Width), drawCommand.Height,
                        INPUT_WIDTH, directionSign * 180);

                    drawPen.Width = 2;
                }
                else if (drawCommand.Type.ToUpper() == "CIRCLE")
                {
                    // Draws 310 of the 360 degrees, leaving a 50-degree gap in the outline.
                    graphics.DrawArc(drawPen,
                        Bound.X + drawCommand.Left, Bound.Y + drawCommand.Top,
                        Math.Abs(drawCommand.Width), drawCommand.Height,
                        -115, -310);
                }
            }
        }

        /// <summary>
        /// Static texts are placed relative to the body's top-left corner in the dialog font; an
        /// absent or empty list draws nothing.
        /// </summary>
        protected virtual void DrawStaticText(Graphics graphics, Brush drawBrush)
        {
            if (ContactDesign == null) return;
            if (ContactDesign.StaticTexts == null || ContactDesign.StaticTexts.Length == 0) return;

            foreach (LdrStaticTxt textCommand in ContactDesign.StaticTexts)
            {
                graphics.DrawString(textCommand.Text, SystemFonts.DialogFont, drawBrush,
                    Bound.X + textCommand.Xpos, Bound.Y + textCommand.Ypos);
            }
        }

        /// <summary>
        /// Draws nothing here; overrides receive the same brush choice that Draw passes to
        /// DrawStaticText.
        /// </summary>
        protected virtual void DrawDynamicText(Graphics graphics, Brush drawBrush)
        {

        }

        /// <summary>
        /// Stacks up to three upper-cased header lines at 21, 42 and 63 pixels above the body's
        /// top, with HeaderText1 closest to the body. The rectangles keep the sizes set in
        /// Initialize.
        /// </summary>
        private void DrawHeader(Graphics graphics, Brush drawBrush)
        {
            if(DisplayHeaderText)
            {
                headerRect.Location = new Point(LadderRung.LocXpos[contactData.Position - 1], Bound.Y - 21);
                headerRect2.Location = new Point(LadderRung.LocXpos[contactData.Position - 1], Bound.Y - 42);
                headerRect3.Location = new Point(LadderRung.LocXpos[contactData.Position - 1], Bound.Y - 63);

                if (!string.IsNullOrEmpty(HeaderText3))
                {
                    graphics.DrawString(HeaderText3.ToUpper(), SystemFonts.DialogFont, drawBrush, headerRect3, LadderView.commentFormat);
                }

                if (!string.IsNullOrEmpty(HeaderText2))
                {
                    graphics.DrawString(HeaderText2.ToUpper(), SystemFonts.DialogFont, drawBrush, headerRect2, LadderView.commentFormat);
                }

                if (!string.IsNullOrEmpty(HeaderText1))
                {
                    graphics.DrawString(HeaderText1.ToUpper(), SystemFonts.DialogFont, drawBrush, headerRect, LadderView.commentFormat);
                }
            }
        }

        /// <summary>
        /// Moves the comment rectangle to 5 pixels below the body, keeping the size from
        /// CalculateHeight, and fills it with the background first so earlier text is erased before
        /// drawing.
        /// </summary>
        private void DrawComment(Graphics graphics, bool printerDraw)
        {
            CommentRect = new RectangleF(new Point(LadderRung.LocXpos[contactData.Position - 1], Bound.Y + height + 5), CommentRect.Size);

            graphics.FillRectangle(printerDraw ? printerBackColorBrush : Rung.ladderProgramView.BackColorBrush, CommentRect);
            graphics.DrawString(Comment, SystemFonts.DialogFont, printerDraw ? PrinterBrush : CommentBrush, CommentRect, LadderView.commentFormat);
        }

        /// <summary>
        /// Edges count as inside through MouseOverRectangle, and a hit also marks the cell for
        /// redraw.
        /// </summary>
        public override bool IsMouseOver(Point mousePos)
        {
            if (Rung == null) return false;

            if (MouseOverRectangle(bound, mousePos))
            {
                Redraw = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Short contacts are not copied. The contact is written to the clipboard as XMLContact XML
        /// text; any failure, including a null result, is shown in a message box instead of being
        /// thrown.
        /// </summary>
        public override void CopyToClipboard()
        {
            if (GetType() == typeof(ShortInputCmd) || GetType() == typeof(ShortOutputCmd)) return;
            if (typeof((string, string)).FullName == null) return;

            try
            {
                string clipboardText = FileManager.ObjToXML<XMLContact>(new XMLContact(contactData), out _);
                if (clipboardText == null)
                {
                    throw new Exception();
                }

                System.Windows.Forms.Clipboard.SetText(clipboardText);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show($"Failed to copy contact to clipboard:\n\n{e}");
            }
        }

        /// <summary>
        /// Reads XML text from the clipboard, converts it back to a Contact and replaces this cell
        /// with a new command built from it. Read or conversion failures show a message and change
        /// nothing.
        /// </summary>
        public override void PasteOverFromClipboard()
        {
            Contact copyContact;

            try
            {
                string clipboardText = System.Windows.Forms.Clipboard.GetText();
                if (clipboardText == null)
                {
                    throw new Exception("Data on Clipboard is of invalid type.");
                }

                XMLContact xmlCom = FileManager.XMLToObj<XMLContact>(clipboardText, out _);
                if (xmlCom == null || !xmlCom.ConvertFromXML(out copyContact))
                {
                    throw new Exception("Clipboard data could not be converted to contact type.");
                }
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show($"Failed to paste contact. Try copy pasting again. Error details:\n\n{e}");
                return;
            }

            if (contactData.Position == (int)LadderPosition.Output && copyContact.Position != (int)LadderPosition.Output)
            {
                return; // Dont allow pasting contact into coil position
            }

            if (contactData.Position != (int)LadderPosition.Output && copyContact.Position == (int)LadderPosition.Output)
            {
                return; // Dont allow pasting coil into non-coil position
            }

            // Addresses are resolved again against this program before the command is built.
            // Assigning the comment through the property also writes it to the address database
            // and to the commands that share its entry.
            copyContact.UpdateAddresses(this.LadderProgram);
            LadderCommand command = Rung.LoadContact(copyContact.ContactType, copyContact, false);
            
            if (command != null)
            {
                command.Comment = copyContact.Comment;
                Rung.OverwriteContact(this, command);
            }

            Rung.ladderProgramView.Redraw = true;
        }

        /// <summary>
        /// The base class reports no match for every search.
        /// </summary>
        public virtual bool Find(string searchString, int findOptions)
        {
            return false;
        }

        /// <summary>
        /// Replaces the search text literally and without regard to case in both sources and the
        /// destination, then refreshes addresses and cross references. For example, replacing X1
        /// with X2 turns x10 into X20. An empty search string changes nothing and returns false.
        /// </summary>
        public virtual bool Replace(string searchString, string replaceString, bool keepComment = false)
        {
            if (!string.IsNullOrEmpty(searchString))
            {
                string oldComment = Comment;

                contactData.RawSource1 = System.Text.RegularExpressions.Regex.Replace(contactData.RawSource1, System.Text.RegularExpressions.Regex.Escape(searchString), replaceString, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                contactData.RawSource2 = System.Text.RegularExpressions.Regex.Replace(contactData.RawSource2, System.Text.RegularExpressions.Regex.Escape(searchString), replaceString, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                contactData.RawDestination = System.Text.RegularExpressions.Regex.Replace(contactData.RawDestination, System.Text.RegularExpressions.Regex.Escape(searchString), replaceString, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                ValuesChanged(true);

                // The comment was captured before the edit because the new address can map to a
                // different database comment; restoring it writes the old text against the new
                // address.
                if (keepComment)
                {
                    Comment = oldComment;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Measures the comment wrapped to the body width and adds the body, header and comment
        /// heights plus 20 pixels of padding. With a body of 30, a 12-pixel header and a comment 26
        /// high, DrawHeight is 88. DrawComment later sets the comment rectangle's location itself,
        /// so only the size stored here carries over.
        /// </summary>
        public virtual void CalculateHeight(Graphics graphics)
        {
            if (Rung == null) return;

            SizeF commentSize = graphics.MeasureString(Comment, SystemFonts.DialogFont, bound.Width, LadderView.commentFormat);
            CommentRect = new RectangleF(Point.Empty, new SizeF(bound.Width, commentSize.Height));
            CommentRect = new RectangleF(CommentRect.Location - new Size(0, 5), CommentRect.Size);
            drawHeight = height + HeaderHeight + (int)CommentRect.Size.Height + 20;
        }

        /// <summary>
        /// Update addresses, invalidate parent form
        /// </summary>
        public void ValuesChanged(bool updateReferences = true)
        {
            Redraw = true;

            // Without a rung and view, only the redraw flag is raised. With them, addresses are
            // resolved again, the view refreshes its address data, the program is flagged unsaved
            // and any quick edit ends.
            if (Rung != null && Rung.ladderProgramView != null)
            {
                contactData.UpdateAddresses(LadderProgram);

                Rung.ladderProgramView.RefreshAddresses();
                
                Rung.ladderProgramView.SaveRequired = true;

                Rung.ladderProgramView.QuickEditEnd(true, false);
                Rung.ladderProgramView.Invalidate();
            }

            // The Enabled setter passes false here to skip the cross-reference search.
            if (!updateReferences) return;

            CrossRefWindow.Instance?.SearchReferences();
        }

        public virtual void ClearParameters()
        {
            contactData.ClearParameters(LadderProgram);
        }

        /// <summary>
        /// Clears the contact's parameters, saves the rung and refreshes the cross-reference window
        /// if one is open.
        /// </summary>
        public virtual void Delete()
        {
            contactData.ClearParameters(LadderProgram);
            Rung.Save();

            if (CrossRefWindow.Instance != null)
            {
                CrossRefWindow.Instance.SearchReferences();
            }
        }

        /// <summary>
        /// Invalidates only this cell's bounds, so a flag change repaints one cell instead of the
        /// whole view.
        /// </summary>
        public override void InvalidateParentForm()
        {
            if(Rung != null)
            {
                Rung.ladderProgramView.Invalidate(Bound);
            }
        }

        /// <summary>
        /// Chooses the body width in Initialize: INPUT uses INPUT_WIDTH, OUTPUT uses OUTPUT_WIDTH
        /// and NONE leaves the width as it was.
        /// </summary>
        public enum FunctionType 
        {
            NONE,
            INPUT,
            OUTPUT
        }
    }
}
