/*
 * Builds the on-screen and printed picture of one ladder rung and edits the contacts in it. A
 * rung's `Rung` data is wrapped in an `LdrCmdList` of command objects. `CalculateDrawHeight`
 * groups those commands by level, finds the parallel branches and works out the vertical offset of
 * every wire row. `Draw` then paints connectors and commands from that cached layout. Edit methods
 * (overwrite, delete, add or remove branches, paste) change the command list and set `FullUpdate`,
 * so the layout is rebuilt on the next `Draw`. `Save` writes the commands back into `rungData` in
 * a stable order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelsaVio.Ladder.XML;

namespace MelsaVio.Ladder
{
    [TypeConverter(typeof(PropertySorter))]
    public class LadderRung : LadderControl
    {
        /// <summary>
        /// Font used both to measure and to draw the rung comment, so the measured height matches
        /// what is painted.
        /// </summary>
        static Font DefaultFont { get; } = new Font(SystemFonts.DialogFont.FontFamily, 12f);
        static Color connectorColor = Color.LightBlue;
        public static Image pulseImage;
        /// <summary>
        /// Gap between the bottom of the comment and the first wire row.
        /// </summary>
        public const int RUNG_VERTICAL_ALLOWANCE = 30;
        /// <summary>
        /// Used as the vertical gap between stacked levels and also as a horizontal length: the
        /// rail's x coordinate and the length of the short stubs where branch verticals attach.
        /// </summary>
        public const int CONTACT_VERTICAL_ALLOWANCE = 15;
        public const int INPUT_CONTACT_SPACE = 30;
        /// <summary>
        /// X coordinate of each column, indexed by position minus one: five input columns 120
        /// apart, then the output column at 680.
        /// </summary>
        public static readonly int[] LocXpos = { 50, 170, 290, 410, 530, 680 };

        private Pen connectorPen = new Pen(connectorColor, 2f);
        /// <summary>
        /// Connectors switch to `disabledPen` whenever the rung is disabled, so the whole rung
        /// looks inactive.
        /// </summary>
        private Pen ConnectorPen
        {
            get
            {
                if (!Enabled)
                    return disabledPen;
                else
                    return connectorPen;
            }
        }

        private Pen highlightPen = new Pen(Color.Magenta, 2f);


        /// <summary>
        /// Vertical offsets from the rung top. Entry 0 is the wire row of level 1 and entry n is
        /// the row of level n+1, with the last entry replaced by the rung's input-side height.
        /// `Draw` indexes one past the level count, so the list must hold one more entry than
        /// `inputContactsByLevel`.
        /// </summary>
        private List<int> inputLevelHeights = new List<int>();
        /// <summary>
        /// Same scheme for the output column: entry 0 is the first output's row and entry n the row
        /// after the nth output, with the last entry replaced by the output-side height.
        /// </summary>
        private List<int> outputLevelHeights = new List<int>();
        /// <summary>
        /// Input commands grouped by level (index = level − 1), each group sorted by column. This
        /// is filled only by `CalculateDrawHeight`.
        /// </summary>
        private List<List<LadderCommand>> inputContactsByLevel = new List<List<LadderCommand>>();
        private List<LadderCommand> outputContacts = new List<LadderCommand>();
        /// <summary>
        /// Screen rectangle of the rung. Width is fixed at 790, height comes from the layout, and
        /// the location is set when the rung is painted.
        /// </summary>
        private Rectangle bound = Rectangle.Empty;


        public LadderView ladderProgramView;
        public LdrCmdList ladderCommandList;
        private bool fullUpdate = true;
        private bool redraw = true;

        public int currentYDrawPoint;
        public Rung rungData;

        [Category("Ladder Rung"), PropertyOrder(0)]
        public int RungNumber => rungData.RungNumber;
        [Category("Ladder Rung"), PropertyOrder(10)]
        public bool OneShotOutputs
        {
            get => rungData.OneShot;
            set
            {
                // Assigning the current value does nothing, so the program is not marked dirty.
                if (rungData.OneShot == value)
                    return;
                rungData.OneShot = value;
                ladderProgramView.SaveRequired = true;
                Redraw = true;
            }
        }
        [Browsable(false)]
        public LdrCmdList Contacts
        {
            // Reading this property also points the static `CmdCollectionEditor.currentCmdList` at
            // this rung's list, so that editor works on whichever rung was read last.
            get
            {
                CmdCollectionEditor.currentCmdList = ladderCommandList;
                return ladderCommandList;
            }
        }


        public override string Comment
        {
            get => rungData.Comment;
            set
            {
                // Trimmed before comparison, so an edit that only adds surrounding whitespace
                // leaves the program clean.
                value = value.Trim();
                if (rungData.Comment == value)
                    return;
                rungData.Comment = value;
                ladderProgramView.SaveRequired = true;
                // A new comment can change its measured height and move every row below it, so a
                // full layout pass is needed rather than a repaint.
                FullUpdate = true;
            }
        }
        public override bool Enabled
        {
            get => rungData.Enabled;
            set
            {
                if (rungData.Enabled == value)
                    return;
                ladderProgramView.SaveRequired = true;
                rungData.Enabled = value;
                // The view's address data is rebuilt after the enabled state changes.
                ladderProgramView.RefreshAddresses();
                Redraw = true;
            }
        }
        [Browsable(false)]
        public override Rectangle Bound => bound;
        [Browsable(false)]
        public bool FullUpdate
        {
            get => fullUpdate;
            // Any assignment sets the flag to true and requests a repaint of this rung and the
            // whole view; only `Draw` clears it.
            set
            {
                fullUpdate = true;
                Redraw = true;
                if (ladderProgramView != null)
                    ladderProgramView.Redraw = true;
            }
        }
        [Browsable(false)]
        public override bool Redraw
        {
            get => redraw;
            // Every assignment marks each command for repaint and invalidates the view, whatever
            // value is assigned.
            set
            {
                redraw = value;
                foreach (var c in ladderCommandList)
                    c.Redraw = true;

                if (ladderProgramView != null)
                    ladderProgramView.Invalidate();
            }
        }
        [Browsable(false)]
        public Rung RungData => rungData;
        public override LadderProgram LadderProgram => ladderProgramView.LadderProgram;

        public List<Branch> branches = new List<Branch>();

        /// <summary>
        /// The command list is built from the stored contacts, and `FullUpdate` is set so the first
        /// `Draw` computes the layout before anything is painted.
        /// </summary>
        public LadderRung(LadderView ladderView, Rung rungFile)
        {
            ladderProgramView = ladderView;
            rungData = rungFile;
            ladderCommandList = new LdrCmdList(this);
            ladderCommandList.Populate(rungFile);
            FullUpdate = true;
        }
        public LadderRung(LadderView ladderView) : this(ladderView, new Rung()) { }



        public override void CopyToClipboard()
        {
            try
            {
                // If serialization yields no text, the clipboard is left untouched and nothing is
                // reported.
                string text = FileManager.ObjToXML(new XMLRung(rungData), out Exception error);
                if (!string.IsNullOrEmpty(text)) Clipboard.SetText(text);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to copy rung to clipboard:\n\n{ex}");
            }
        }

        /// <summary>
        /// Replaces this rung's content with a rung read from clipboard XML. If parsing fails or
        /// the text is not a rung, a message is shown and the rung is left unchanged.
        /// </summary>
        public override void PasteOverFromClipboard()
        {
            Rung newRung;
            try
            {
                var clipboardString = Clipboard.GetText();
                var xmlRungData = FileManager.XMLToObj<XMLRung>(clipboardString, out Exception error);
                if (xmlRungData == null || !xmlRungData.ConvertFromXML(out newRung)) throw new Exception("Clipboard Data is not a Rung.");
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Failed to paste rung. Try copy pasting again. Error details:\n\n{ex}");
                return;
            }
            // The pasted rung takes this rung's number, so numbering in the program stays the
            // same.
            newRung.RungNumber = rungData.RungNumber;
            rungData = newRung;
            ladderCommandList.Clear();
            inputContactsByLevel.Clear();
            foreach (var c in newRung.Contacts)
            {
                // Addresses in the pasted contacts are resolved against this program before any
                // commands are built.
                c.UpdateAddresses(LadderProgram);
            }
            foreach (var c in rungData.Contacts)
            {
                // Contacts rejected by `LoadContact` (an input command in the output column or the
                // reverse) come back null and are dropped.
                LadderCommand cmd = LoadContact(c.ContactType, c, false);
                if (cmd != null)
                    ladderCommandList.Add(cmd);
            }
            Save();
            // `rungData` is now a new object, so the program's rung array is rebuilt from the
            // view's rung list in order. Without this the program would still refer to the old
            // `Rung`.
            var rungs = new List<Rung>();
            foreach (var rung in ladderProgramView.rungList)
                rungs.Add(rung.rungData);
            ladderProgramView.LadderProgram.Rungs = rungs.ToArray();
            ladderProgramView.RefreshAddresses();
            ladderProgramView.Redraw = true;
        }



        /// <summary>
        /// Builds the replacement from a copy of the old contact data with parameters cleared. It
        /// returns null and changes nothing when the new type does not suit the column.
        /// </summary>
        public LadderCommand OverwriteContact(LadderCommand ladderCommand, ContactType contactType)
        {
            LadderCommand replacementCmd = LoadContact(contactType, ladderCommand.contactData.Copy(), true);
            if (replacementCmd == null)
                return null;
            OverwriteContact(ladderCommand, replacementCmd);
            return replacementCmd;
        }

        /// <summary>
        /// Creates the command class for a contact type. An unrecognized type falls back to a short
        /// suited to the column: `ShortOutputCmd` in the output column, `ShortInputCmd` elsewhere.
        /// That short is built on fresh `Contact` data at the same position and level. A recognized
        /// type whose function does not match its column returns null.
        /// </summary>
        public LadderCommand LoadContact(ContactType type, Contact contactData, bool clearParameters = false)
        {
            LadderCommand cmd = null;
            switch (type)
            {
                case ContactType.Short: cmd = new ShortInputCmd(this, contactData, clearParameters); break;
                case ContactType.NO: cmd = new NOCmd(this, contactData, clearParameters); break;
                case ContactType.NC: cmd = new NCCmd(this, contactData, clearParameters); break;
                case ContactType.Compare: cmd = new CompareCmd(this, contactData, clearParameters); break;
                case ContactType.ShortOutput: cmd = new ShortOutputCmd(this, contactData, clearParameters); break;
                case ContactType.Output: cmd = new OutputCmd(this, contactData, clearParameters); break;
                case ContactType.TC: cmd = new TimerCmd(this, contactData, clearParameters); break;
                case ContactType.Move: cmd = new MoveCmd(this, contactData, clearParameters); break;
                case ContactType.MoveRange: cmd = new MoveRangeCmd(this, contactData, clearParameters); break;
                case ContactType.Reset: cmd = new ResetCmd(this, contactData, clearParameters); break;
                case ContactType.SendMessage: cmd = new SendMessageCommand(this, contactData, clearParameters); break;
                case ContactType.Math: cmd = new MathCmd(this, contactData, clearParameters); break;
            }

            if (cmd == null)
            {
                // Both branch points are tied to the contact's own level, so the short sits on a
                // straight wire.
                Contact shortData = new Contact { Position = contactData.Position, Level = contactData.Level, PointALevel = contactData.Level, PointBLevel = contactData.Level };
                if (contactData.Position == (int)LadderPosition.Output)
                {
                    shortData.ContactType = ContactType.ShortOutput;
                    if (cmd?.Function != LadderCommand.FunctionType.OUTPUT)
                        cmd = new ShortOutputCmd(this, shortData, true);
                }
                else
                {
                    shortData.ContactType = ContactType.Short;
                    if (cmd?.Function != LadderCommand.FunctionType.INPUT)
                        cmd = new ShortInputCmd(this, shortData, true);
                }
            }
            else if (contactData.Position == (int)LadderPosition.Output && cmd.Function == LadderCommand.FunctionType.INPUT ||
                contactData.Position != (int)LadderPosition.Output && cmd.Function == LadderCommand.FunctionType.OUTPUT)
                cmd = null;


            return cmd;
        }

        /// <summary>
        /// Does nothing if `ladderCommand` is not in this rung.
        /// </summary>
        public void OverwriteContact(LadderCommand ladderCommand, LadderCommand replacement)
        {
            int i = Contacts.IndexOf(ladderCommand);
            if (i < 0 || i >= Contacts.Count) return;

            // The replacement inherits the old command's place and branch links, so the rung's
            // wiring is unchanged and only the element differs.
            replacement.contactData.PointALevel = ladderCommand.contactData.PointALevel;
            replacement.contactData.PointBLevel = ladderCommand.contactData.PointBLevel;
            replacement.contactData.Position = ladderCommand.contactData.Position;
            replacement.contactData.Level = ladderCommand.contactData.Level;

            // The old command's addresses are cleared before it leaves the list.
            ladderCommand.contactData.ClearAddresses();

            ladderCommandList[i] = replacement;
            FullUpdate = true;
            ladderProgramView.SaveRequired = true;

            // Setting the selection to null first and then to the replacement makes the view
            // register a change even though the selection stays at the same spot.
            if (ladderProgramView.SelectedContact != ladderCommand) return;
            ladderProgramView.SelectedContact = null;
            ladderProgramView.SelectedContact = replacement;
        }

        /// <summary>
        /// Deleting leaves a placeholder instead of removing the slot. The command is replaced by a
        /// short of the column's kind that reuses the same contact data, so levels and branch links
        /// survive. Null and short commands are ignored.
        /// </summary>
        public void DeleteContact(LadderCommand selectedContact)
        {
            if (selectedContact == null || selectedContact.IsShort) return;
            int i = ladderCommandList.IndexOf(selectedContact);
            if (i < 0) return;
            if (selectedContact.contactData.Position == (int)LadderPosition.Output)
                ladderCommandList[i] = new ShortOutputCmd(this, selectedContact.contactData, true);
            else
                ladderCommandList[i] = new ShortInputCmd(this, selectedContact.contactData, true);
            ladderProgramView.SaveRequired = true;
            FullUpdate = true;
        }


        /// <summary>
        /// Writes the command list back to `rungData`. Inputs come before outputs (false orders
        /// before true), then contacts are ordered by level, then by column. For example, inputs at
        /// (level 2, position 1) and (level 1, position 3) plus one output are stored as L1P3,
        /// L2P1, output.
        /// </summary>
        public Rung Save()
        {
            FullUpdate = true;
            Contact[] contactArray = ladderCommandList.ToArray()
                .Select(cmd => cmd.contactData)
                .OrderBy(x => x.Position == (int)LadderPosition.Output)
                .ThenBy(x => x.Level)
                .ThenBy(x => x.Position)
                .ToArray();
            // The level count comes from the last layout pass, not from the contacts themselves.
            rungData.LevelCount = inputContactsByLevel.Count;
            rungData.ContactCount = contactArray.Length;
            rungData.Contacts = contactArray;
            return rungData;
        }

        public override LadderControl Copy()
        {
            // `Save` runs first so the copy includes any unsaved edits to the command list.
            var rungCopy = Save().Copy();
            return new LadderRung(ladderProgramView, rungCopy);
        }

        /// <summary>
        /// Recomputes the rung layout from the current commands: comment size, per-level groups,
        /// branches and row offsets. It ends by saving the rung.
        /// </summary>
        public void CalculateDrawHeight(Graphics graphics)
        {
            // The shared format is switched to left alignment for measuring, then put back to
            // Center.
            LadderView.commentFormat.Alignment = StringAlignment.Near;
            var commentSize = graphics.MeasureString(rungData.Comment, DefaultFont, 790, LadderView.commentFormat);
            CommentRect = new RectangleF(Point.Empty, new SizeF(780, commentSize.Height));
            LadderView.commentFormat.Alignment = StringAlignment.Center;

            // The level count starts at 1 and grows while level 1 is scanned. That first pass
            // visits every command and raises the count to the deepest level found, so the loop
            // below then covers all levels.
            rungData.LevelCount = 1;
            inputLevelHeights.Clear();
            outputLevelHeights.Clear();
            inputContactsByLevel.Clear();
            outputContacts.Clear();
            branches.Clear();

            int inputHeight = 0;
            int outputHeight = 0;
            int upperContactsHeight = 0;
            // Both sides start their first row below the comment plus the rung gap. For example, a
            // 20-pixel comment puts both at 50.
            inputHeight = outputHeight = (int)CommentRect.Height + RUNG_VERTICAL_ALLOWANCE;
            inputLevelHeights.Add(inputHeight);
            outputLevelHeights.Add(outputHeight);
            for (int i = 1; i <= rungData.LevelCount; i++)
            {
                int contactPairHeight = 0;
                int lowerContactsHeight = 0;
                List<LadderCommand> inputContacts = new List<LadderCommand>();
                foreach (LadderCommand contact in ladderCommandList)
                {
                    contact.CalculateHeight(graphics);
                    if (contact.contactData.Level == i)
                    {
                        if (contact.contactData.Position != (int)LadderPosition.Output)
                        {
                            // An input's header height is the extra space above its wire at this
                            // level. A level's height is the tallest input draw height plus the
                            // tallest header.
                            if (contact.HeaderHeight > lowerContactsHeight)
                                lowerContactsHeight = contact.HeaderHeight;
                            inputContacts.Add(contact);
                            if (contact.DrawHeight > contactPairHeight)
                                contactPairHeight = contact.DrawHeight;
                        }
                        else
                        {
                            // Only level-1 outputs can widen the header allowance. Outputs are
                            // stacked one per row, so each adds its own draw height plus the level
                            // gap.
                            if (contact.HeaderHeight > lowerContactsHeight && i == 1)
                                lowerContactsHeight = contact.HeaderHeight;
                            outputContacts.Add(contact);
                            // Once a row exists beyond the first, that row is pushed down by this
                            // output's header height.
                            if (outputLevelHeights.Count > 1)
                                outputLevelHeights[outputLevelHeights.Count - 1] += contact.HeaderHeight;
                            outputHeight += contact.DrawHeight;
                            outputHeight += CONTACT_VERTICAL_ALLOWANCE;
                            outputLevelHeights.Add(outputHeight);
                        }
                    }
                    if (contact.contactData.Level > rungData.LevelCount)
                        rungData.LevelCount = contact.contactData.Level;
                }
                // sort inputContacts by their position
                for (int j = 0; j < inputContacts.Count; j++)
                    for (int k = j; k < inputContacts.Count; k++)
                        if (inputContacts[j].contactData.Position > inputContacts[k].contactData.Position)
                        {
                            LadderCommand temp = inputContacts[j];
                            inputContacts[j] = inputContacts[k];
                            inputContacts[k] = temp;
                        }
                // generate the branching connectors for this set of input contacts
                if (i > 1 && inputContacts.Count > 0)
                {
                    int cover = 0;
                    var b = new Branch(this, i);
                    for (int j = 1; j <= 6; j++)
                    {
                        if (cover >= inputContacts.Count)
                        {
                            if (b.contacts.Count > 0)
                            {
                                b.right = new VerticalConnector(j);
                                branches.Add(b);
                            }
                            break;
                        }

                        if (inputContacts[cover].contactData.Position == j)
                        {
                            if (b.contacts.Count == 0)
                            {
                                b.left = new VerticalConnector(j);
                            }
                            b.contacts.Add(inputContacts[cover]);

                            cover++;
                        }
                        else if (inputContacts[cover].contactData.Position > j)
                        {
                            if (b.contacts.Count > 0)
                            {
                                b.right = new VerticalConnector(j);
                                branches.Add(b);
                                b = new Branch(this, i);
                            }
                        }
                    }

                }
                // add the fully calculated upper contacts (inputContacts) to the level list
                inputContactsByLevel.Add(inputContacts);

                // generate additional height based on the type of data (upper or lower contacts) and where it is
                if (i == 1)
                {
                    // Worked example: comment 20, one level-1 input (draw height 40, header 10)
                    // and one output (draw height 40, header 10). The input rows end as [60, 85]
                    // and the output rows as [60, 100], so the rung height is 100.
                    upperContactsHeight = lowerContactsHeight;
                    inputHeight += contactPairHeight + lowerContactsHeight;
                    if (i < rungData.LevelCount)
                        inputHeight += CONTACT_VERTICAL_ALLOWANCE;
                    inputLevelHeights[inputLevelHeights.Count - 1] += lowerContactsHeight;
                    inputLevelHeights.Add(inputHeight);
                    if (outputLevelHeights.Count > 0)
                        outputLevelHeights[0] += upperContactsHeight;
                }
                else
                {
                    inputHeight += contactPairHeight;
                    if (i < rungData.LevelCount)
                        inputHeight += CONTACT_VERTICAL_ALLOWANCE;
                    inputHeight += lowerContactsHeight;
                    inputLevelHeights.Add(inputHeight);
                }
            }
            // generate the output branches
            foreach (var contact in outputContacts)
            {
                if (contact.contactData.Level > 1)
                {
                    Branch b = new Branch(this, contact.contactData.Level);
                    b.contacts.Add(contact);
                    branches.Add(b);
                }
            }
            // The final height drops the trailing level gap that was added after the last output.
            outputHeight += upperContactsHeight;
            outputHeight -= CONTACT_VERTICAL_ALLOWANCE;
            outputLevelHeights[outputLevelHeights.Count - 1] = outputHeight;
            inputHeight += upperContactsHeight;
            inputHeight -= CONTACT_VERTICAL_ALLOWANCE + upperContactsHeight;
            inputLevelHeights[inputLevelHeights.Count - 1] = inputHeight;

            bound.Width = 790;
            int maxHeight = inputHeight > outputHeight ? inputHeight : outputHeight;
            // A height change moves every rung below this one, so the whole view repaints.
            if (bound.Height != maxHeight && ladderProgramView != null)
                ladderProgramView.Redraw = true;

            bound.Height = maxHeight;
            Save();
        }

        /// <summary>
        /// Paints the rung with its top at `drawPointY`. The layout is recomputed first if
        /// `FullUpdate` is set. The rung body (background, comment, connectors) is repainted only
        /// when `Redraw` or `fullDrawOverride` is set, while the commands themselves are drawn on
        /// every call. `printerDraw` swaps screen brushes and pens for the printer ones.
        /// </summary>
        public void Draw(Graphics graphics, int drawPointY, bool fullDrawOverride = false, bool printerDraw = false)
        {
            if (FullUpdate)
            {
                CalculateDrawHeight(graphics);
            }

            // Despite its name, `drawPointX` holds a vertical position: the wire row of the level
            // being drawn, starting at level 1.
            int drawPointX = drawPointY + inputLevelHeights[0];

            currentYDrawPoint = drawPointY;

            if ((Redraw | fullDrawOverride))
            {
                // The rung rectangle is placed at x 15, which is where the left rail sits.
                bound.Location = new Point(CONTACT_VERTICAL_ALLOWANCE, drawPointY);
                graphics.FillRectangle(printerDraw ? printerBackColorBrush : ladderProgramView.BackColorBrush, Bound);
                ladderProgramView.Invalidate(Bound);
                var l = new Point(20, currentYDrawPoint + 2);
                CommentRect = new RectangleF(l, CommentRect.Size);
                if (!string.IsNullOrEmpty(rungData.Comment))
                {
                    LadderView.commentFormat.Alignment = StringAlignment.Near;
                    graphics.DrawString(rungData.Comment, LadderRung.DefaultFont, printerDraw ? PrinterBrush : Brushes.White, CommentRect, LadderView.commentFormat);
                    LadderView.commentFormat.Alignment = StringAlignment.Center;
                }
                graphics.DrawString($"{rungData.RungNumber}", SystemFonts.DialogFont, printerDraw ? PrinterBrush : Brushes.White,
                    new Point(20, drawPointX - CONTACT_VERTICAL_ALLOWANCE));
                if (OneShotOutputs && pulseImage != null)
                {
                    graphics.DrawImage(pulseImage, new Point(LocXpos[LocXpos.Length - 1] - 50, drawPointX - 20));
                }
                for (int i = 1; i <= inputContactsByLevel.Count; i++)
                {
                    foreach (LadderCommand c in inputContactsByLevel[i - 1])
                    {
                        {
                            // The contact's left side joins another level. A short stub goes left
                            // by 15 and a vertical goes to the row of `PointALevel`. If that level
                            // has no row, the vertical goes to the comment's bottom instead. The
                            // branch's left connector takes these points unless it is the
                            // connector currently selected, which keeps its own position.
                            if (c.contactData.PointALevel != c.contactData.Level)
                            {
                                var p0 = new Point(LocXpos[c.contactData.Position - 1] - CONTACT_VERTICAL_ALLOWANCE, drawPointX);
                                var p1 = new Point(LocXpos[c.contactData.Position - 1], drawPointX);
                                graphics.DrawLine(printerDraw ? PrinterPen : ConnectorPen, p0, p1);
                                if (c.contactData.PointALevel >= 1 && c.contactData.PointALevel <= inputLevelHeights.Count)
                                    p1 = new Point(p0.X, drawPointY + inputLevelHeights[(c.contactData.PointALevel) - 1]);
                                else
                                    p1 = new Point(p0.X, drawPointY + (int)CommentRect.Height);
                                graphics.DrawLine(printerDraw ? PrinterPen : ConnectorPen, p0, p1);
                                foreach (Branch branch in branches)
                                {
                                    if (branch.contacts.Contains(c))
                                    {
                                        if (branch.left != VerticalConnector.SelectedConnector)
                                        {
                                            branch.left?.SetPoints(p1, p0);
                                        }
                                    }
                                }
                            }
                            else if (c.contactData.Position == 1)
                            {
                                // A first-column contact on its own level joins the left rail at x
                                // 15 directly.
                                graphics.DrawLine(printerDraw ? PrinterPen : ConnectorPen, new Point(CONTACT_VERTICAL_ALLOWANCE, drawPointX), new Point(LocXpos[0], drawPointX));
                                foreach (Branch branch in branches)
                                {
                                    if (branch.contacts.Contains(c))
                                    {
                                        if (branch.left != VerticalConnector.SelectedConnector)
                                        {
                                            branch.left?.SetPoints(new Point(CONTACT_VERTICAL_ALLOWANCE, drawPointY), new Point(CONTACT_VERTICAL_ALLOWANCE, drawPointX));
                                        }
                                    }
                                }
                            }
                            // The right side mirrors the left. It starts at the contact's right
                            // edge (x + 90) and runs 15 further before the vertical drop. The
                            // branch's clickable bound spans 120 pixels per contact, which is one
                            // column pitch.
                            if (c.contactData.PointBLevel != c.contactData.Level)
                            {
                                var p0 = new Point(LocXpos[c.contactData.Position - 1] + 90, drawPointX);
                                var p1 = new Point(p0.X + CONTACT_VERTICAL_ALLOWANCE, drawPointX);
                                graphics.DrawLine(printerDraw ? PrinterPen : ConnectorPen, p0, p1);
                                p0 = p1;
                                if (c.contactData.PointBLevel >= 1 && c.contactData.PointBLevel <= inputLevelHeights.Count)
                                    p1 = new Point(p0.X, drawPointY + inputLevelHeights[c.contactData.PointBLevel - 1]);
                                else
                                    p1 = new Point(p0.X, drawPointY + (int)CommentRect.Height);
                                graphics.DrawLine(printerDraw ? PrinterPen : ConnectorPen, p0, p1);
                                foreach (Branch branch in branches)
                                {
                                    if (branch.contacts.Contains(c))
                                    {
                                        if (branch.right != VerticalConnector.SelectedConnector)
                                        {
                                            branch.right?.SetPoints(p1, p0);
                                            int width = branch.contacts.Count * (120);
                                            branch.bound = new Rectangle(LocXpos[branch.contacts[0].contactData.Position - 1] - CONTACT_VERTICAL_ALLOWANCE, drawPointX - 25, width, 30);
                                        }
                                    }
                                }
                            }
                            else if (c != inputContactsByLevel[i - 1].Last())
                            {
                                var p0 = new Point(LocXpos[c.contactData.Position - 1] + 90, drawPointX);
                                var p1 = new Point(LocXpos[c.contactData.Position], drawPointX);
                                graphics.DrawLine(printerDraw ? PrinterPen : ConnectorPen, p0, p1);
                            }
                            c.Draw(graphics, drawPointX, fullDrawOverride, printerDraw);
                        }
                    }
                    // Moves to the next level's row. This needs `inputLevelHeights` to hold one
                    // more entry than there are levels, which the layout pass guarantees.
                    drawPointX = inputLevelHeights[i] + drawPointY;
                }
                drawPointX = drawPointY + outputLevelHeights[0];

                for (int i = 1; i <= outputContacts.Count; i++)
                {
                    if (i == 1)
                    {
                        // The first output is fed from the end of column 5 (x 620) to the output
                        // column at 680.
                        graphics.DrawLine(printerDraw ? PrinterPen : ConnectorPen, new Point(LocXpos[4] + 90, drawPointX), new Point(LocXpos[5], drawPointX));
                    }
                    else
                    {
                        // Each further output gets a stub left of the output column and a vertical
                        // up to the input row named by its `PointALevel`. An out-of-range level is
                        // caught and falls back to the comment's bottom.
                        var p0 = new Point(LocXpos[5], drawPointX);
                        var p1 = new Point(LocXpos[5] - CONTACT_VERTICAL_ALLOWANCE, drawPointX);
                        graphics.DrawLine(printerDraw ? PrinterPen : ConnectorPen, p0, p1);
                        try
                        {
                            p0 = new Point(p1.X, drawPointY + inputLevelHeights[outputContacts[i - 1].contactData.PointALevel - 1]);
                        }
                        catch
                        {
                            p0 = new Point(p1.X, drawPointY + (int)CommentRect.Height);
                        }
                        graphics.DrawLine(printerDraw ? PrinterPen : ConnectorPen, p0, p1);
                    }
                    // Every output is wired from its right edge (x 790) to the right rail at 805.
                    graphics.DrawLine(printerDraw ? PrinterPen : ConnectorPen, new Point(LocXpos[5] + 110, drawPointX), new Point(805, drawPointX));
                    outputContacts[i - 1].Draw(graphics, drawPointX, fullDrawOverride, printerDraw);
                    drawPointX = outputLevelHeights[i] + drawPointY;
                }

                if (ladderProgramView.SelectedRung == this)
                {
                    graphics.DrawRectangle(highlightPen, new Rectangle(Bound.Location + new Size(5, 1), Bound.Size - new Size(10, 2)));
                }

                fullUpdate = false;
            }
            // This second pass gives every command a draw call on each frame, even when the rung
            // body itself was not repainted.
            drawPointX = inputLevelHeights[0] + drawPointY;
            for (int i = 1; i <= inputContactsByLevel.Count; i++)
            {
                foreach (LadderCommand cmd in inputContactsByLevel[i - 1])
                {
                    cmd.Draw(graphics, drawPointX, fullDrawOverride, printerDraw);
                }
                drawPointX = inputLevelHeights[i] + drawPointY;
            }
            drawPointX = drawPointY + outputLevelHeights[0];

            for (int i = 1; i <= outputContacts.Count; i++)
            {
                outputContacts[i - 1].Draw(graphics, drawPointX, fullDrawOverride, printerDraw);
                drawPointX = outputLevelHeights[i] + drawPointY;
            }
            redraw = false;
        }

        /// <summary>
        /// Lists the points where a new branch may attach: one per input contact at its column and
        /// level row, plus one past the last contact of a level when that contact is left of column
        /// 5. Each output also gets one point. If a level has no row entry, the point falls back to
        /// the rung top.
        /// </summary>
        public List<BranchPoint> GenerateBranchPoints()
        {
            List<BranchPoint> result = new List<BranchPoint>();
            foreach (List<LadderCommand> level in inputContactsByLevel)
            {
                foreach (LadderCommand contact in level)
                {
                    int drawY = currentYDrawPoint;
                    try { drawY += inputLevelHeights[contact.contactData.Level - 1]; } catch { }
                    result.Add(new BranchPoint(rungData.RungNumber, contact.contactData.Position, contact.contactData.Level, drawY));
                    if (contact == level.Last() && contact.contactData.Position < 5)
                    {
                        result.Add(new BranchPoint(rungData.RungNumber, contact.contactData.Position + 1, contact.contactData.Level, drawY));
                    }
                }
            }
            foreach (LadderCommand contact in outputContacts)
            {
                int drawY = currentYDrawPoint;
                try { drawY += outputLevelHeights[contact.contactData.Level - 1]; } catch { }
                BranchPoint b = new BranchPoint(rungData.RungNumber, contact.contactData.Position, contact.contactData.Level, drawY);
                result.Add(b);
            }

            return result;
        }

        /// <summary>
        /// Adds a parallel branch of shorts across columns from `start` up to but not including
        /// `end`. Reversed points are ignored, and equal positions add nothing but still mark the
        /// rung dirty.
        /// </summary>
        public void AddNewInputBranch(BranchPoint start, BranchPoint end)
        {
            if (start.position > end.position)
                return;
            int minLevel = 1;
            int startPointA = 1, endPointB = 1;
            foreach (LadderCommand contact in ladderCommandList)
            {
                // The new branch goes one level below the deepest contact in its span. For
                // example, with span 2–3 and contacts at level 1 in columns 2 and 3 plus one at
                // level 2 in column 3, the new shorts go on level 3.
                if (contact.contactData.Position >= start.position && contact.contactData.Position < end.position && contact.contactData.Level >= minLevel)
                    minLevel = contact.contactData.Level + 1;
                // The branch's ends join the deepest level already linked at those columns, with a
                // minimum of 1.
                if (contact.contactData.Position == start.position && contact.contactData.PointALevel > startPointA)
                    startPointA = contact.contactData.PointALevel;
                if (contact.contactData.Position == (end.position - 1) && contact.contactData.PointBLevel > endPointB)
                    endPointB = contact.contactData.PointBLevel;
            }
            for (int pos = start.position; pos < end.position; pos++)
            {
                Contact contact = new Contact();
                contact.ContactType = ContactType.Short;
                contact.Position = pos;
                contact.Level = minLevel;
                contact.PointALevel = contact.Level;
                contact.PointBLevel = contact.Level;
                LadderCommand c = new ShortInputCmd(this, contact, false);
                if (pos == start.position)
                    c.contactData.PointALevel = startPointA;
                if (pos == (end.position - 1))
                    c.contactData.PointBLevel = endPointB;
                ladderCommandList.Add(c);
            }
            ladderProgramView.SaveRequired = true;
            FullUpdate = true;
        }

        /// <summary>
        /// Inserts a new output short one level below the given point, tied on both sides to level
        /// 1. Existing outputs at that level or below move down one, so no two outputs share a
        /// level.
        /// </summary>
        public void AddNewOutputBranch(BranchPoint branchPoint)
        {
            Contact newOutput = new Contact();
            newOutput.Position = branchPoint.position;
            newOutput.Level = branchPoint.level + 1;
            newOutput.PointALevel = newOutput.Level;
            newOutput.PointBLevel = newOutput.Level;
            LadderCommand output = new ShortOutputCmd(this, newOutput, false);
            output.contactData.PointALevel = 1;
            output.contactData.PointBLevel = 1;
            foreach (LadderCommand command in ladderCommandList)
            {
                if (command.contactData.Position == (int)LadderPosition.Output && command.contactData.Level >= output.contactData.Level)
                    command.contactData.Level++;
            }
            ladderCommandList.Add(output);
            ladderProgramView.SaveRequired = true;
            FullUpdate = true;
        }

        /// <summary>
        /// Removes the branch's commands from the rung. For each removed output, the outputs below
        /// the branch's first contact move up one level to close the gap. Those outputs are taken
        /// from the last layout pass.
        /// </summary>
        public void RemoveBranch(Branch branch)
        {
            foreach (var command in branch.contacts)
                if (ladderCommandList.Contains(command))
                {
                    ladderCommandList.Remove(command);
                    command.Delete();
                    if (command.contactData.Position == (int)LadderPosition.Output)
                        foreach (var c in outputContacts)
                            if (c != command && c.contactData.Level > branch.contacts[0].contactData.Level)
                                c.contactData.Level--;
                }
            ladderProgramView.SaveRequired = true;
            FullUpdate = true;
        }
    }

    /// <summary>
    /// Column of a contact in a rung: inputs take positions 1 to 5 and the output block sits at 6.
    /// </summary>
    public enum LadderPosition
    {
        Output = Compiler.OUTPUT_CONTACT_POS,
    }
}
