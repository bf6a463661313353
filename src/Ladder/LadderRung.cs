/*
 * Represents one rung of a ladder program in the editor by wrapping a Rung record and a LdrCmdList
 * of LadderCommand objects built from its contacts. CalculateDrawHeight reads that list and builds
 * the layout: input commands grouped by level and sorted by position, the position-6 output
 * commands, the branches, and the y offsets of each level. Draw uses that layout to paint wires,
 * comment, rung number and selection frame, and asks each command to draw itself. The editing
 * methods change the command list, raise the view's SaveRequired flag and set FullUpdate so the
 * next Draw lays the rung out again. Save writes the contacts back into the record in layout
 * order, so it reflects only what the last CalculateDrawHeight collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;
using Studio;
namespace Ladder
{
    /// <summary>
    /// Editor-side view of one rung: it lays out its commands and draws them at a y offset supplied
    /// by the owning LadderView.
    /// </summary>
    [TypeConverter(typeof(PropertySorter))]
    public class LadderRung : LadderControl
    {
        /// <summary>
        /// Two-pixel wire pen used between contacts; ConnectorPen replaces it with the base
        /// disabledPen when the rung is disabled.
        /// </summary>
        private Pen connectorPen = new Pen(LadderRung.connectorColor, 2f);
        /// <summary>
        /// Used only by Draw for the frame around the rung that the view reports as selected.
        /// </summary>
        private Pen highlightPen = new Pen(Color.Magenta, 2f);
        /// <summary>
        /// Shared image drawn near the output column when OneShotOutputs is true; nothing is drawn
        /// while it is null.
        /// </summary>
        public static Image pulseImage;
        /// <summary>
        /// Y offsets from the rung top, rebuilt by CalculateDrawHeight: entry i is the wire line of
        /// level i+1, and the last entry is then overwritten with the total input-side height, so
        /// the list holds LevelCount+1 values.
        /// </summary>
        private List<int> inputLevelHeights = new List<int>();

        /// <summary>
        /// Same scheme for the stacked output commands: entry j is the wire line of output j+1 in
        /// outputContacts order, and the last entry becomes the total output-side height.
        /// </summary>
        private List<int> outputLevelHeights = new List<int>();

        /// <summary>
        /// Index is level minus one; each inner list holds that level's non-output commands sorted
        /// by Position, and empty levels still get an empty list.
        /// </summary>
        private List<List<LadderCommand>> inputContactsByLevel = new List<List<LadderCommand>>();

        /// <summary>
        /// Commands at Position 6, in the order CalculateDrawHeight met them while walking levels
        /// 1, 2, 3 and so on.
        /// </summary>
        private List<LadderCommand> outputContacts = new List<LadderCommand>();

        /// <summary>
        /// Rebuilt on every layout from gaps between positions on levels above 1, plus one
        /// single-contact branch per output below level 1.
        /// </summary>
        public List<Branch> branches = new List<Branch>();

        public LadderView ladderProgramView;

        public LdrCmdList ladderCommandList;

        /// <summary>
        /// Width is fixed at 790 and height comes from the layout; the location is set only during
        /// a full paint in Draw.
        /// </summary>
        private Rectangle bound = Rectangle.Empty;

        /// <summary>
        /// While true, the next Draw recomputes the layout first; Draw clears it after a full
        /// paint.
        /// </summary>
        private bool fullUpdate = true;

        private bool redraw = true;

        /// <summary>
        /// Spacing values in pixels; the layout code writes the same amounts as literals, 30 below
        /// the comment and 15 between stacked levels and outputs.
        /// </summary>
        public const int RUNG_VERTICAL_ALLOWANCE = 30;

        public const int CONTACT_VERTICAL_ALLOWANCE = 15;

        public const int INPUT_CONTACT_SPACE = 30;

        /// <summary>
        /// Top y of the rung from the last Draw call; GenerateBranchPoints adds level offsets to
        /// it, so its points match the screen only after a Draw.
        /// </summary>
        public int currentYDrawPoint;

        public Rung rungData;

        /// <summary>
        /// Left x of each column: position p uses LocXpos[p - 1]. Positions 1 to 5 hold inputs 120
        /// pixels apart, and 680 is the output column. Contacts end 90 pixels to the right of their
        /// column x, which is where the outgoing wires start.
        /// </summary>
        public static readonly int[] LocXpos = new int[]
        {
            50,
            170,
            290,
            410,
            530,
            680
        };

        private static Color connectorColor = Color.LightBlue;

        /// <summary>
        /// Chooses the wire pen by the rung's Enabled state, so a disabled rung is painted in the
        /// base class's disabled colour.
        /// </summary>
        private Pen ConnectorPen
        {
            get
            {
                if (!base.Enabled)
                {
                    return base.disabledPen;
                }
                return this.connectorPen;
            }
        }

        [Category("Ladder Rung")]
        [PropertyOrder(0)]
        public int RungNumber
        {
            get
            {
                return this.rungData.RungNumber;
            }
        }

        /// <summary>
        /// Leaves the view's save flag untouched when the value does not change; only the pulse
        /// image depends on it, so a repaint is enough and no new layout is requested.
        /// </summary>
        [Category("Ladder Rung")]
        [PropertyOrder(10)]
        public bool OneShotOutputs
        {
            get
            {
                return this.rungData.OneShot;
            }
            set
            {
                if (this.rungData.OneShot == value)
                {
                    return;
                }
                this.rungData.OneShot = value;
                this.ladderProgramView.SaveRequired = true;
                this.Redraw = true;
            }
        }

        /// <summary>
        /// Every read also points the static CmdCollectionEditor.currentCmdList at this rung's
        /// list, including reads from OverwriteContact, so the collection editor works on whichever
        /// rung was read last.
        /// </summary>
        [Category("Ladder Rung")]
        [PropertyOrder(20)]
        [Editor(typeof(CmdCollectionEditor), typeof(UITypeEditor))]
        public LdrCmdList Contacts
        {
            get
            {
                CmdCollectionEditor.currentCmdList = this.ladderCommandList;
                return this.ladderCommandList;
            }
        }

        /// <summary>
        /// The value is trimmed before the comparison, so a change in surrounding whitespace alone
        /// is ignored; a new comment can change its measured height, hence FullUpdate rather than
        /// Redraw.
        /// </summary>
        public override string Comment
        {
            get
            {
                return this.rungData.Comment;
            }
            set
            {
                value = value.Trim();
                if (this.rungData.Comment == value)
                {
                    return;
                }
                this.rungData.Comment = value;
                this.ladderProgramView.SaveRequired = true;
                this.FullUpdate = true;
            }
        }

        /// <summary>
        /// Stored in the rung record; the repaint switches the wires to the disabled pen through
        /// ConnectorPen.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                return this.rungData.Enabled;
            }
            set
            {
                if (this.rungData.Enabled == value)
                {
                    return;
                }
                this.ladderProgramView.SaveRequired = true;
                this.rungData.Enabled = value;
                this.Redraw = true;
            }
        }

        [Browsable(false)]
        public override Rectangle Bound
        {
            get
            {
                return this.bound;
            }
        }

        /// <summary>
        /// The setter sets the flag whatever value is passed, and also flags this rung and the view
        /// for redraw; only Draw clears it, through the field.
        /// </summary>
        [Browsable(false)]
        public bool FullUpdate
        {
            get
            {
                return this.fullUpdate;
            }
            set
            {
                this.fullUpdate = true;
                this.Redraw = true;
                if (this.ladderProgramView != null)
                {
                    this.ladderProgramView.Redraw = true;
                }
            }
        }

        /// <summary>
        /// Any assignment, false included, marks every command for redraw and invalidates the view,
        /// which is why Draw clears the field directly instead.
        /// </summary>
        [Browsable(false)]
        public override bool Redraw
        {
            get
            {
                return this.redraw;
            }
            set
            {
                this.redraw = value;
                foreach (LadderCommand ladderCommand in this.ladderCommandList)
                {
                    ladderCommand.Redraw = true;
                }
                if (this.ladderProgramView != null)
                {
                    this.ladderProgramView.Invalidate();
                }
            }
        }

        [Browsable(false)]
        public Rung RungData
        {
            get
            {
                return this.rungData;
            }
        }

        /// <summary>
        /// The program file held by the owning view; PasteOverFromClipboard resolves pasted contact
        /// addresses against it.
        /// </summary>
        public override LadderProgram LadderProgram
        {
            get
            {
                return this.ladderProgramView.ladderProgramFile;
            }
        }

        /// <summary>
        /// The view must be assigned before FullUpdate is set so that the view's redraw flag is
        /// raised too; the first Draw then builds the layout.
        /// </summary>
        public LadderRung(LadderView ladderView, Rung rungFile)
        {
            this.ladderProgramView = ladderView;
            this.rungData = rungFile;
            this.ladderCommandList = new LdrCmdList(this);
            this.ladderCommandList.Populate(rungFile);
            this.FullUpdate = true;
        }

        public LadderRung(LadderView ladderView) : this(ladderView, Rung.Default)
        {
        }

        /// <summary>
        /// Puts the Rung record on the clipboard; PasteOverFromClipboard reads it back by the Rung
        /// type.
        /// </summary>
        public override void CopyToClipboard()
        {
            Clipboard.SetDataObject(this.rungData);
        }

        /// <summary>
        /// Replaces this rung's record with a pasted Rung and rebuilds the commands from it; it
        /// returns without changes when the clipboard holds no Rung.
        /// </summary>
        public override void PasteOverFromClipboard()
        {
            IDataObject dataObject = Clipboard.GetDataObject();
            Rung rung = null;
            if (dataObject != null && dataObject.GetDataPresent(typeof(Rung)))
            {
                rung = (dataObject.GetData(typeof(Rung)) as Rung);
            }
            if (rung == null)
            {
                return;
            }
            // The pasted rung takes this rung's number, so it stays in this rung's place in the
            // program.
            rung.RungNumber = this.rungData.RungNumber;
            this.rungData = rung;
            this.ladderCommandList.Clear();
            this.inputContactsByLevel.Clear();
            // Addresses are updated against this program before the commands are built from the
            // contacts.
            foreach (Contact contact in rung.Contacts)
            {
                contact.UpdateAddresses(this.LadderProgram);
            }
            foreach (Contact dataContact in this.rungData.Contacts)
            {
                // LoadContact may return null; such contacts get no command and do not appear in
                // the rebuilt list.
                LadderCommand ladderCommand = LadderCommand.LoadContact(this, dataContact.ContactType, dataContact, false);
                if (ladderCommand != null)
                {
                    this.ladderCommandList.Add(ladderCommand);
                }
            }
            this.Save();
            // The record object itself was replaced, so the program's Rungs array is rebuilt from
            // every rung in the view's list to hold the new record in this rung's place.
            List<Rung> list = new List<Rung>();
            foreach (LadderRung ladderRung in this.ladderProgramView.rungList)
            {
                list.Add(ladderRung.rungData);
            }
            this.ladderProgramView.ladderProgramFile.Rungs = list.ToArray();
            this.ladderProgramView.SaveRequired = true;
            this.ladderProgramView.Redraw = true;
        }

        /// <summary>
        /// Puts replacement in the slot of ladderCommand and copies over its position, level and
        /// both end-link levels, so the rung's wiring stays the same. Nothing happens when
        /// ladderCommand is not in the list. If the old command was selected, the selection is
        /// cleared first and then set to the replacement.
        /// </summary>
        public void OverwriteContact(LadderCommand ladderCommand, LadderCommand replacement)
        {
            int num = this.Contacts.IndexOf(ladderCommand);
            if (num < 0 || num >= this.Contacts.Count)
            {
                return;
            }
            replacement.rung = this;
            replacement.contactData.PointALevel = ladderCommand.contactData.PointALevel;
            replacement.contactData.PointBLevel = ladderCommand.contactData.PointBLevel;
            replacement.contactData.Position = ladderCommand.contactData.Position;
            replacement.contactData.Level = ladderCommand.contactData.Level;
            this.ladderCommandList[num] = replacement;
            this.FullUpdate = true;
            this.ladderProgramView.SaveRequired = true;
            if (this.ladderProgramView.SelectedContact == ladderCommand)
            {
                this.ladderProgramView.SelectedContact = null;
                this.ladderProgramView.SelectedContact = replacement;
            }
        }

        /// <summary>
        /// Does not remove the command: it is swapped for a short command that reuses the same
        /// contact data, so position and links stay, with a ShortOutputCmd for position 6 and a
        /// ShortInputCmd otherwise. Null and short commands are ignored here; RemoveBranch is what
        /// takes short commands out.
        /// </summary>
        public void DeleteContact(LadderCommand selectedContact)
        {
            if (selectedContact == null || selectedContact.IsShort)
            {
                return;
            }
            for (int i = 0; i < this.ladderCommandList.Count; i++)
            {
                if (this.ladderCommandList[i] == selectedContact)
                {
                    if (selectedContact.contactData.Position == 6)
                    {
                        this.ladderCommandList[i] = new ShortOutputCmd(this, selectedContact.contactData, true);
                    }
                    else
                    {
                        this.ladderCommandList[i] = new ShortInputCmd(this, selectedContact.contactData, true);
                    }
                }
            }
            this.ladderProgramView.SaveRequired = true;
            this.FullUpdate = true;
        }

        /// <summary>
        /// Flattens the last layout into the record: levels 1 upward with each level sorted by
        /// position, then the outputs. Commands that the layout did not place in a level list are
        /// not written.
        /// </summary>
        public Rung Save()
        {
            this.FullUpdate = true;
            List<Contact> list = new List<Contact>();
            foreach (List<LadderCommand> list2 in this.inputContactsByLevel)
            {
                foreach (LadderCommand ladderCommand in list2)
                {
                    list.Add(ladderCommand.contactData);
                }
            }
            foreach (LadderCommand ladderCommand2 in this.outputContacts)
            {
                list.Add(ladderCommand2.contactData);
            }
            this.rungData.LevelCount = this.inputContactsByLevel.Count;
            this.rungData.ContactCount = list.Count;
            this.rungData.Contacts = list.ToArray();
            return this.rungData;
        }

        /// <summary>
        /// Saves first, so the copy holds the current layout order, then wraps a copy of the record
        /// in a new LadderRung for the same view.
        /// </summary>
        public override LadderControl Copy()
        {
            return new LadderRung(this.ladderProgramView, this.Save().Copy());
        }

        /// <summary>
        /// Builds the layout that Draw and Save depend on and ends by calling Save.
        /// </summary>
        public void CalculateDrawHeight(Graphics graphics)
        {
            // The shared comment format is switched to left alignment to measure the comment at a
            // width of 790, then set back to centred for its other users.
            LadderView.commentFormat.Alignment = StringAlignment.Near;
            SizeF sizeF = graphics.MeasureString(this.rungData.Comment, LadderHeader.headerFont, 790, LadderView.commentFormat);
            this.CommentRect = new RectangleF(Point.Empty, new SizeF(780f, sizeF.Height));
            LadderView.commentFormat.Alignment = StringAlignment.Center;
            // LevelCount is reset to 1 and raised inside the loop whenever a command with a higher
            // level is seen, and the loop bound is read again on each pass. Example: commands on
            // levels 1 and 3 raise it to 3 during the first pass, so levels 2 and 3 are also
            // processed, and level 2 gets an empty list.
            this.rungData.LevelCount = 1;
            this.inputLevelHeights.Clear();
            this.outputLevelHeights.Clear();
            this.inputContactsByLevel.Clear();
            this.outputContacts.Clear();
            this.branches.Clear();
            // num is the running input-side y and num2 the running output-side y; both start 30
            // pixels below the measured comment.
            int num = (int)this.CommentRect.Height + 30;
            int num2 = num;
            this.inputLevelHeights.Add(num);
            this.outputLevelHeights.Add(num2);
            // Header height of level 1, kept so it can be added to the first output's wire line
            // and to the final totals.
            int headerHeight = 0;
            for (int i = 1; i <= this.rungData.LevelCount; i++)
            {
                // drawHeight is the tallest body on this level and num3 the tallest header.
                int drawHeight = 0;
                int num3 = 0;
                List<LadderCommand> list = new List<LadderCommand>();
                foreach (LadderCommand ladderCommand in this.ladderCommandList)
                {
                    // Heights are recomputed for every command on every level pass, not only for
                    // commands on the current level.
                    ladderCommand.CalculateHeight(graphics);
                    if (ladderCommand.contactData.Level == i)
                    {
                        if (ladderCommand.contactData.Position != 6)
                        {
                            if (ladderCommand.HeaderHeight > num3)
                            {
                                num3 = ladderCommand.HeaderHeight;
                            }
                            list.Add(ladderCommand);
                            if (ladderCommand.DrawHeight > drawHeight)
                            {
                                drawHeight = ladderCommand.DrawHeight;
                            }
                        }
                        else
                        {
                            // An output's header height counts toward the level's header only on
                            // level 1, the level whose wire line the first output shares.
                            if (ladderCommand.HeaderHeight > num3 && i == 1)
                            {
                                num3 = ladderCommand.HeaderHeight;
                            }
                            this.outputContacts.Add(ladderCommand);
                            // From the second output on, the entry holding that output's wire line
                            // is pushed down by its header height; each output then adds its body
                            // height plus 15 for the next line.
                            if (this.outputLevelHeights.Count > 1)
                            {
                                List<int> list2 = this.outputLevelHeights;
                                list2[list2.Count - 1] += ladderCommand.HeaderHeight;
                            }
                            num2 += ladderCommand.DrawHeight;
                            num2 += 15;
                            this.outputLevelHeights.Add(num2);
                        }
                    }
                    if (ladderCommand.contactData.Level > this.rungData.LevelCount)
                    {
                        this.rungData.LevelCount = ladderCommand.contactData.Level;
                    }
                }
                // Sorts the level's commands by Position in ascending order by swapping whenever
                // an earlier entry has a larger position.
                for (int j = 0; j < list.Count; j++)
                {
                    for (int k = j; k < list.Count; k++)
                    {
                        if (list[j].contactData.Position > list[k].contactData.Position)
                        {
                            LadderCommand value = list[j];
                            list[j] = list[k];
                            list[k] = value;
                        }
                    }
                }
                // Walks columns 1 to 6 to split a lower level into runs of consecutive positions,
                // each a Branch with a left connector at its first column and a right connector at
                // the first column after it. Example: contacts at 2, 3 and 5 give one branch with
                // left 2 and right 4, and another with left 5 and right 6.
                if (i > 1 && list.Count > 0)
                {
                    int num4 = 0;
                    Branch branch = new Branch(this, i);
                    for (int l = 1; l <= 6; l++)
                    {
                        if (num4 >= list.Count)
                        {
                            if (branch.contacts.Count == 0)
                            {
                                break;
                            }
                            branch.right = new VerticalConnector(l);
                            this.branches.Add(branch);
                            break;
                        }
                        else if (list[num4].contactData.Position == l)
                        {
                            if (branch.contacts.Count == 0)
                            {
                                branch.left = new VerticalConnector(l);
                            }
                            branch.contacts.Add(list[num4]);
                            num4++;
                        }
                        else if (list[num4].contactData.Position > l && branch.contacts.Count != 0)
                        {
                            branch.right = new VerticalConnector(l);
                            this.branches.Add(branch);
                            branch = new Branch(this, i);
                        }
                    }
                }
                // Added for every level, empty or not, so the list index always equals level minus
                // one.
                this.inputContactsByLevel.Add(list);
                // Level 1's header height pushes down both the first input wire and the first
                // output wire, so they share one line. Example: comment 20, header 10, body 40
                // with a second level: entry 0 is 20+30+10 = 60 and entry 1 is 50+40+10+15 = 115.
                if (i == 1)
                {
                    headerHeight = num3;
                    num += drawHeight + num3;
                    if (i < this.rungData.LevelCount)
                    {
                        num += 15;
                    }
                    List<int> list3 = this.inputLevelHeights;
                    list3[list3.Count - 1] += num3;
                    this.inputLevelHeights.Add(num);
                    if (this.outputLevelHeights.Count > 0)
                    {
                        List<int> list4 = this.outputLevelHeights;
                        list4[0] += headerHeight;
                    }
                }
                else
                {
                    // Lower levels add their body, 15 when more levels follow, and their own
                    // header height after that.
                    num += drawHeight;
                    if (i < this.rungData.LevelCount)
                    {
                        num += 15;
                    }
                    num += num3;
                    this.inputLevelHeights.Add(num);
                }
            }
            // Each output below level 1 becomes its own single-contact branch, so RemoveBranch can
            // remove it.
            foreach (LadderCommand ladderCommand2 in this.outputContacts)
            {
                if (ladderCommand2.contactData.Level > 1)
                {
                    Branch branch2 = new Branch(this, ladderCommand2.contactData.Level);
                    branch2.contacts.Add(ladderCommand2);
                    this.branches.Add(branch2);
                }
            }
            // The header added to num is taken off again on the next step, so the net change is
            // minus 15. Example: an input total of 150 becomes 135, and one output of height 40
            // after a level-1 header of 10 gives 50+40+15+10-15 = 100.
            num2 += headerHeight;
            num2 -= 15;
            this.outputLevelHeights[this.outputLevelHeights.Count - 1] = num2;
            num += headerHeight;
            num -= 15 + headerHeight;
            this.inputLevelHeights[this.inputLevelHeights.Count - 1] = num;
            this.bound.Width = 790;
            // The rung height is the larger of the input and output totals; a change in height
            // flags the whole view for redraw.
            int height = (num > num2) ? num : num2;
            if (this.bound.Height != height && this.ladderProgramView != null)
            {
                this.ladderProgramView.Redraw = true;
            }
            this.bound.Height = height;
            this.Save();
        }

        /// <summary>
        /// Lays the rung out first when FullUpdate is set. A full paint (background, comment,
        /// number, pulse image, wires, commands and selection frame) happens only when Redraw or
        /// fullDrawOverride is true. The trailing loops call Draw on every command on each call,
        /// after a full paint as well, passing fullDrawOverride and printerDraw through.
        /// </summary>
        public void Draw(Graphics graphics, int drawPointY, bool fullDrawOverride = false, bool printerDraw = false)
        {
            if (this.FullUpdate)
            {
                this.CalculateDrawHeight(graphics);
            }
            // Wire line of level 1; after each level it moves to the next entry of
            // inputLevelHeights.
            int yPoint = drawPointY + this.inputLevelHeights[0];
            this.currentYDrawPoint = drawPointY;
            if (this.Redraw | fullDrawOverride)
            {
                // The rung always starts at x 15; Bound has a valid location only after a full
                // paint.
                this.bound.Location = new Point(15, drawPointY);
                graphics.FillRectangle((printerDraw ? LadderControl.printerBackColorBrush : this.ladderProgramView.BackColorBrush), this.Bound);
                this.ladderProgramView.Invalidate(this.Bound);
                Point loc = new Point(20, this.currentYDrawPoint + 2);
                RectangleF commentRect = this.CommentRect;
                // The comment rectangle keeps its measured size and moves to 20 pixels from the
                // left, 2 below the rung top.
                this.CommentRect = new RectangleF(loc, commentRect.Size);
                if (!string.IsNullOrEmpty(this.rungData.Comment))
                {
                    LadderView.commentFormat.Alignment = StringAlignment.Near;
                    graphics.DrawString(this.rungData.Comment, LadderHeader.headerFont, (printerDraw ? LadderControl.PrinterBrush : Brushes.White), this.CommentRect, LadderView.commentFormat);
                    LadderView.commentFormat.Alignment = StringAlignment.Center;
                }
                // The rung number sits 15 pixels above the level-1 wire at the left edge.
                graphics.DrawString(this.rungData.RungNumber.ToString(), SystemFonts.DialogFont, (printerDraw ? LadderControl.PrinterBrush : Brushes.White), new Point(20, yPoint - 15));
                if (this.OneShotOutputs && LadderRung.pulseImage != null)
                {
                    // The pulse image is placed 50 pixels left of the output column and 20 above
                    // the level-1 wire.
                    graphics.DrawImage(LadderRung.pulseImage, new Point(LadderRung.LocXpos[LadderRung.LocXpos.Length - 1] - 50, yPoint - 20));
                }
                for (int i = 1; i <= this.inputContactsByLevel.Count; i++)
                {
                    foreach (LadderCommand ladderCommand in this.inputContactsByLevel[i - 1])
                    {
                        // The contact's left end joins another level: a 15-pixel stub runs left,
                        // then a vertical line goes to that level's wire, or to the bottom of the
                        // comment when the link level is out of range. Example: position 2 linked
                        // to level 1 puts the stub from x 155 to 170 and the vertical at x 155.
                        if (ladderCommand.contactData.PointALevel != ladderCommand.contactData.Level)
                        {
                            Point point = new Point(LadderRung.LocXpos[ladderCommand.contactData.Position - 1] - 15, yPoint);
                            Point point2 = new Point(LadderRung.LocXpos[ladderCommand.contactData.Position - 1], yPoint);
                            graphics.DrawLine((printerDraw ? LadderControl.PrinterPen : this.ConnectorPen), point, point2);
                            if (ladderCommand.contactData.PointALevel >= 1 && ladderCommand.contactData.PointALevel <= this.inputLevelHeights.Count)
                            {
                                point2 = new Point(point.X, drawPointY + this.inputLevelHeights[ladderCommand.contactData.PointALevel - 1]);
                            }
                            else
                            {
                                RectangleF commentRect2 = this.CommentRect;
                                point2 = new Point(point.X, drawPointY + (int)commentRect2.Height);
                            }
                            graphics.DrawLine((printerDraw ? LadderControl.PrinterPen : this.ConnectorPen), point, point2);
                            foreach (Branch branch in this.branches)
                            {
                                if (branch.contacts.Contains(ladderCommand) && branch.left != VerticalConnector.SelectedConnector)
                                {
                                    VerticalConnector left = branch.left;
                                    if (left != null)
                                    {
                                        left.SetPoints(point2, point);
                                    }
                                }
                            }
                        }
                        else if (ladderCommand.contactData.Position == 1)
                        {
                            Point point7 = new Point(15, yPoint);
                            Point point8 = new Point(LadderRung.LocXpos[0], yPoint);
                            graphics.DrawLine((printerDraw ? LadderControl.PrinterPen : this.ConnectorPen), point7, point8);
                            foreach (Branch branch3 in this.branches)
                            {
                                if (branch3.contacts.Contains(ladderCommand) && branch3.left != VerticalConnector.SelectedConnector)
                                {
                                    VerticalConnector left2 = branch3.left;
                                    if (left2 != null)
                                    {
                                        Point point9 = new Point(15, drawPointY);
                                        Point point10 = new Point(15, yPoint);
                                        left2.SetPoints(point9, point10);
                                    }
                                }
                            }
                        }
                        // Right-end link to another level: a stub from 90 to 105 pixels right of
                        // the column, then a vertical to the target level's wire or to the bottom
                        // of the comment.
                        if (ladderCommand.contactData.PointBLevel != ladderCommand.contactData.Level)
                        {
                            Point point3 = new Point(LadderRung.LocXpos[ladderCommand.contactData.Position - 1] + 90, yPoint);
                            Point point4 = new Point(point3.X + 15, yPoint);
                            graphics.DrawLine((printerDraw ? LadderControl.PrinterPen : this.ConnectorPen), point3, point4);
                            point3 = point4;
                            if (ladderCommand.contactData.PointBLevel >= 1 && ladderCommand.contactData.PointBLevel <= this.inputLevelHeights.Count)
                            {
                                point4 = new Point(point3.X, drawPointY + this.inputLevelHeights[ladderCommand.contactData.PointBLevel - 1]);
                            }
                            else
                            {
                                RectangleF commentRect3 = this.CommentRect;
                                point4 = new Point(point3.X, drawPointY + (int)commentRect3.Height);
                            }
                            graphics.DrawLine((printerDraw ? LadderControl.PrinterPen : this.ConnectorPen), point3, point4);
                            foreach (Branch branch2 in this.branches)
                            {
                                if (branch2.contacts.Contains(ladderCommand) && branch2.right != VerticalConnector.SelectedConnector)
                                {
                                    VerticalConnector right = branch2.right;
                                    if (right != null)
                                    {
                                        right.SetPoints(point4, point3);
                                    }
                                    // The branch's clickable area is 120 pixels per contact,
                                    // starting 15 left of its first contact and 30 high, ending 5
                                    // below the wire. Example: two contacts from position 2 give x
                                    // 155 and width 240.
                                    int width = branch2.contacts.Count * 120;
                                    branch2.bound = new Rectangle(LadderRung.LocXpos[branch2.contacts[0].contactData.Position - 1] - 15, yPoint - 25, width, 30);
                                }
                            }
                        }
                        else if (ladderCommand != this.inputContactsByLevel[i - 1].Last<LadderCommand>())
                        {
                            Point point5 = new Point(LadderRung.LocXpos[ladderCommand.contactData.Position - 1] + 90, yPoint);
                            Point point6 = new Point(LadderRung.LocXpos[ladderCommand.contactData.Position], yPoint);
                            graphics.DrawLine((printerDraw ? LadderControl.PrinterPen : this.ConnectorPen), point5, point6);
                        }
                        ladderCommand.Draw(graphics, yPoint, fullDrawOverride, printerDraw);
                    }
                    yPoint = this.inputLevelHeights[i] + drawPointY;
                }
                // Outputs are stacked in the output column using outputLevelHeights.
                yPoint = drawPointY + this.outputLevelHeights[0];
                for (int j = 1; j <= this.outputContacts.Count; j++)
                {
                    if (j == 1)
                    {
                        // The first output is fed from the end of column 5 (x 620) to the output
                        // column at 680.
                        graphics.DrawLine((printerDraw ? LadderControl.PrinterPen : this.ConnectorPen), new Point(LadderRung.LocXpos[4] + 90, yPoint), new Point(LadderRung.LocXpos[5], yPoint));
                    }
                    else
                    {
                        // Later outputs get a 15-pixel stub left of 680 and a vertical up to the
                        // input level named by their PointALevel; if that index fails, the catch
                        // ends the vertical at the bottom of the comment.
                        Point point11 = new Point(LadderRung.LocXpos[5], yPoint);
                        Point point12 = new Point(LadderRung.LocXpos[5] - 15, yPoint);
                        graphics.DrawLine((printerDraw ? LadderControl.PrinterPen : this.ConnectorPen), point11, point12);
                        try
                        {
                            point11 = new Point(point12.X, drawPointY + this.inputLevelHeights[this.outputContacts[j - 1].contactData.PointALevel - 1]);
                        }
                        catch
                        {
                            RectangleF commentRect4 = this.CommentRect;
                            point11 = new Point(point12.X, drawPointY + (int)commentRect4.Height);
                        }
                        graphics.DrawLine((printerDraw ? LadderControl.PrinterPen : this.ConnectorPen), point11, point12);
                    }
                    // Wire from the output's end to the right rail at x 805.
                    graphics.DrawLine((printerDraw ? LadderControl.PrinterPen : this.ConnectorPen), new Point(LadderRung.LocXpos[5] + 110, yPoint), new Point(805, yPoint));
                    this.outputContacts[j - 1].Draw(graphics, yPoint, fullDrawOverride, printerDraw);
                    yPoint = this.outputLevelHeights[j] + drawPointY;
                }
                if (this.ladderProgramView.SelectedRung == this)
                {
                    // The selection frame is inset 5 pixels at the sides and 1 at the top and
                    // bottom.
                    graphics.DrawRectangle(this.highlightPen, new Rectangle(this.Bound.Location + new Size(5, 1), this.Bound.Size - new Size(10, 2)));
                }
                this.fullUpdate = false;
            }
            yPoint = this.inputLevelHeights[0] + drawPointY;
            for (int k = 1; k <= this.inputContactsByLevel.Count; k++)
            {
                foreach (LadderCommand ladderCommand2 in this.inputContactsByLevel[k - 1])
                {
                    ladderCommand2.Draw(graphics, yPoint, fullDrawOverride, printerDraw);
                }
                yPoint = this.inputLevelHeights[k] + drawPointY;
            }
            yPoint = drawPointY + this.outputLevelHeights[0];
            for (int l = 1; l <= this.outputContacts.Count; l++)
            {
                this.outputContacts[l - 1].Draw(graphics, yPoint, fullDrawOverride, printerDraw);
                yPoint = this.outputLevelHeights[l] + drawPointY;
            }
            // The field is cleared directly, because the Redraw setter would mark every command
            // again and invalidate the view.
            this.redraw = false;
        }

        /// <summary>
        /// Lists the spots where a new branch could attach, with the screen y of each, taken from
        /// currentYDrawPoint plus the level's offset. If the offset index fails, the catch leaves y
        /// at the rung top.
        /// </summary>
        public List<BranchPoint> GenerateBranchPoints()
        {
            List<BranchPoint> list = new List<BranchPoint>();
            foreach (List<LadderCommand> list2 in this.inputContactsByLevel)
            {
                foreach (LadderCommand ladderCommand in list2)
                {
                    int num = this.currentYDrawPoint;
                    try
                    {
                        num += this.inputLevelHeights[ladderCommand.contactData.Level - 1];
                    }
                    catch
                    {
                    }
                    list.Add(new BranchPoint(this.rungData.RungNumber, ladderCommand.contactData.Position, ladderCommand.contactData.Level, num));
                    // The last contact on a level also offers the next column when it sits below
                    // position 5. Example: last at 3 adds a point at 4, and last at 5 adds none.
                    if (ladderCommand == list2.Last<LadderCommand>() && ladderCommand.contactData.Position < 5)
                    {
                        list.Add(new BranchPoint(this.rungData.RungNumber, ladderCommand.contactData.Position + 1, ladderCommand.contactData.Level, num));
                    }
                }
            }
            foreach (LadderCommand ladderCommand2 in this.outputContacts)
            {
                int num2 = this.currentYDrawPoint;
                try
                {
                    // Output offsets are looked up by the output's Level, not by its index in
                    // outputContacts.
                    num2 += this.outputLevelHeights[ladderCommand2.contactData.Level - 1];
                }
                catch
                {
                }
                BranchPoint item = new BranchPoint(this.rungData.RungNumber, ladderCommand2.contactData.Position, ladderCommand2.contactData.Level, num2);
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Adds a run of short input commands from start.position up to end.position - 1 on a new
        /// level below every level used in that range. Nothing happens when start lies right of
        /// end, and equal positions add no commands but still flag a save and a new layout.
        /// </summary>
        public void AddNewInputBranch(BranchPoint start, BranchPoint end)
        {
            if (start.position > end.position)
            {
                return;
            }
            int num = 1;
            int num2 = 1;
            int num3 = 1;
            foreach (LadderCommand ladderCommand in this.ladderCommandList)
            {
                // Ends as the highest level found in the range plus one; it stays 1 when the range
                // is empty.
                if (ladderCommand.contactData.Position >= start.position && ladderCommand.contactData.Position < end.position && ladderCommand.contactData.Level >= num)
                {
                    num = ladderCommand.contactData.Level + 1;
                }
                // The new run's left end links to the highest PointALevel among contacts at the
                // start position, or to 1 if none is higher.
                if (ladderCommand.contactData.Position == start.position && ladderCommand.contactData.PointALevel > num2)
                {
                    num2 = ladderCommand.contactData.PointALevel;
                }
                // Its right end links to the highest PointBLevel among contacts in the last column
                // of the range, or to 1.
                if (ladderCommand.contactData.Position == end.position - 1 && ladderCommand.contactData.PointBLevel > num3)
                {
                    num3 = ladderCommand.contactData.PointBLevel;
                }
            }
            // Example: from 2 to 4 with level-1 contacts at 2 and 3 and a level-2 contact at 3,
            // shorts go to positions 2 and 3 on level 3.
            for (int i = start.position; i < end.position; i++)
            {
                Contact contact = new Contact();
                contact.ContactType = 4;
                contact.Position = i;
                contact.Level = num;
                contact.PointALevel = contact.Level;
                contact.PointBLevel = contact.Level;
                LadderCommand ladderCommand2 = new ShortInputCmd(this, contact, false);
                if (i == start.position)
                {
                    ladderCommand2.contactData.PointALevel = num2;
                }
                if (i == end.position - 1)
                {
                    ladderCommand2.contactData.PointBLevel = num3;
                }
                this.ladderCommandList.Add(ladderCommand2);
            }
            this.ladderProgramView.SaveRequired = true;
            this.FullUpdate = true;
        }

        /// <summary>
        /// Inserts a short output one level below the given point, with both ends tied to level 1.
        /// </summary>
        public void AddNewOutputBranch(BranchPoint branchPoint)
        {
            Contact contact = new Contact
            {
                Position = branchPoint.position,
                Level = branchPoint.level + 1
            };
            contact.PointALevel = contact.Level;
            contact.PointBLevel = contact.Level;
            LadderCommand ladderCommand = new ShortOutputCmd(this, contact, false);
            ladderCommand.contactData.PointALevel = 1;
            ladderCommand.contactData.PointBLevel = 1;
            // Existing outputs at or below the new level move down one to make room. Example:
            // outputs on levels 1 and 2 with a branch at level 1 get the new short on level 2 and
            // the old level-2 output on level 3. The new command is added only after this loop, so
            // it is not shifted itself.
            foreach (LadderCommand ladderCommand2 in this.ladderCommandList)
            {
                if (ladderCommand2.contactData.Position == 6 && ladderCommand2.contactData.Level >= ladderCommand.contactData.Level)
                {
                    ladderCommand2.contactData.Level++;
                }
            }
            this.ladderCommandList.Add(ladderCommand);
            this.ladderProgramView.SaveRequired = true;
            this.FullUpdate = true;
        }

        /// <summary>
        /// Removes each of the branch's commands from the list and calls Delete on it. For a
        /// removed output, the other outputs from the last layout that sit below the branch's first
        /// contact move up one level, closing the gap that AddNewOutputBranch opened.
        /// </summary>
        public void RemoveBranch(Branch branch)
        {
            foreach (LadderCommand ladderCommand in branch.contacts)
            {
                if (this.ladderCommandList.Contains(ladderCommand))
                {
                    this.ladderCommandList.Remove(ladderCommand);
                    ladderCommand.Delete();
                    if (ladderCommand.contactData.Position == 6)
                    {
                        foreach (LadderCommand ladderCommand2 in this.outputContacts)
                        {
                            if (ladderCommand2 != ladderCommand && ladderCommand2.contactData.Level > branch.contacts[0].contactData.Level)
                            {
                                ladderCommand2.contactData.Level--;
                            }
                        }
                    }
                }
            }
            this.ladderProgramView.SaveRequired = true;
            this.FullUpdate = true;
        }
    }
}
