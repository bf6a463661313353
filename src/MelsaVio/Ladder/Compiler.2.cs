/*
 * Models parallel branches of a ladder rung and the constant operands that rung commands read. A
 * Branch keeps its contacts in one row (its level) of the rung and stretches or trims them when an
 * end moves: UpdateFromRight and UpdateFromLeft add ShortInputCmd filler contacts or remove
 * IsShort ones, and update both the branch's list and the rung's command list. The root call of
 * either update then re-runs both updates on deeper branches that begin with an output command,
 * and sets the rung's FullUpdate flag. VerticalConnector holds the rectangles used for mouse hit
 * tests and drawing. LadderSymbol resolves operand text, trying a constant before a logical
 * address, and ConstValue turns bool, decimal, hex and float literals into a float value plus its
 * type.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using static MelsaVio.Ladder.LadderCommand;

namespace MelsaVio.Ladder
{
    /// <summary>
    /// One horizontal run of contacts on a rung, with optional vertical connectors at its two ends.
    /// </summary>
    public class Branch
    {
        public LadderRung rung;
        /// <summary>
        /// Held in ascending Position order: the update methods add new contacts at the end or
        /// insert them at index 0, and read Last() and [0] as the branch's right and left ends.
        /// </summary>
        public List<LadderCommand> contacts = [];
        public VerticalConnector? left;
        public VerticalConnector? right;
        /// <summary>
        /// Hit-test rectangle for the whole branch, used by IsOverBranch.
        /// </summary>
        public Rectangle bound;
        /// <summary>
        /// Row index within the rung; higher values are drawn further down, and the updates compare
        /// levels to decide which branches limit or feed this one.
        /// </summary>
        public int level;

        public Branch(LadderRung rung, int level)
        {
            this.rung = rung;
            this.level = level;
        }

        /// <summary>
        /// Outlines the hit areas: the left connector in red at 2px, the right in blue, and the
        /// branch itself in yellow.
        /// </summary>
        public void DrawConnectorBounds(Graphics graphics)
        {
            if (left is not null)
            {
                graphics.DrawRectangle(new Pen(Color.Red, 2f), left.bound);
            }
            if (right is not null)
            {
                graphics.DrawRectangle(Pens.Blue, right.bound);
            }
            graphics.DrawRectangle(Pens.Yellow, this.bound);
        }

        /// <summary>
        /// Edges count as inside. With a bound of (95, 21, 10, 39), the point (105, 60) hits, but
        /// (106, 60) does not.
        /// </summary>
        public bool IsOverLeftVConnector(Point translatedMousePosition)
        {
            if (this.left is null)
            {
                return false;
            }
            return translatedMousePosition.X >= this.left.bound.X
                && translatedMousePosition.X <= this.left.bound.X + this.left.bound.Width
                && translatedMousePosition.Y >= this.left.bound.Y
                && translatedMousePosition.Y <= this.left.bound.Y + this.left.bound.Height;
        }

        /// <summary>
        /// Same inclusive rectangle test as IsOverLeftVConnector, applied to the right connector's
        /// bound.
        /// </summary>
        public bool IsOverRightVConnector(Point translatedMousePosition)
        {
            if (this.right is null)
            {
                return false;
            }
            return translatedMousePosition.X >= this.right.bound.X
                && translatedMousePosition.X <= this.right.bound.X + this.right.bound.Width
                && translatedMousePosition.Y >= this.right.bound.Y
                && translatedMousePosition.Y <= this.right.bound.Y + this.right.bound.Height;
        }

        public bool IsOverBranch(Point translatedMousePosition)
        {
            if (this.right is null)
            {
                return false;
            }
            return translatedMousePosition.X >= this.bound.X
                && translatedMousePosition.X <= this.bound.X + this.bound.Width
                && translatedMousePosition.Y >= this.bound.Y
                && translatedMousePosition.Y <= this.bound.Y + this.bound.Height;
        }

        public void EndCreate()
        {
        }

        /// <summary>
        /// Moves the branch's right end to newLastPosition. Moving right appends filler contacts,
        /// and moving left removes trailing IsShort contacts. Position 0 is treated as "no
        /// position" and ignored. rootOfUpdate false is used for the nested refresh calls so that
        /// they do not start another cascade.
        /// </summary>
        public void UpdateFromRight(int newLastPosition, bool rootOfUpdate = true)
        {
            if (newLastPosition == 0)
            {
                return;
            }

            int highestLevel;
            bool fullUpdate;
            // Repeats when trimming stops early at a real contact. The next pass then runs with
            // that contact's position, so highestLevel and the limits are worked out again for
            // where the branch really ends.
            do
            {
                fullUpdate = false;
                highestLevel = 1;
                // Furthest position a new filler contact may take, unless a same-level branch to
                // the right begins sooner.
                int pointBMaxPos = 5;
                int oldLastPos = this.contacts.Last().contactData.Position;

                //find higher level
                foreach (Branch branch in this.rung.branches)
                {
                    if (branch != this
                        && branch.level > this.level
                        && branch.contacts.Last().contactData.Position > newLastPosition
                        && branch.contacts.Last().contactData.Position < oldLastPos)
                    {
                        return;
                    }
                }

                foreach (Branch branch in this.rung.branches)
                {
                    if (branch != this)
                    {
                        bool lessLevel = branch.level < this.level;
                        // Contacts of shallower branches that sit at the new end position decide
                        // which level the right side of this branch's last contact joins.
                        if (lessLevel)
                        {
                            foreach (LadderCommand command in branch.contacts)
                            {
                                if (command.contactData.Position == newLastPosition
                                    && command.contactData.Level > highestLevel)
                                {
                                    highestLevel = command.contactData.PointBLevel;
                                }
                            }
                        }
                        else if (branch.level == this.level)
                        {
                            // A same-level branch that starts after this one ends sets the ceiling
                            // for growth, so the two runs cannot overlap on the same row.
                            if (branch.contacts[0].contactData.Position > this.contacts.Last().contactData.Position)
                            {
                                pointBMaxPos = Math.Min(pointBMaxPos, branch.contacts[0].contactData.Position);
                            }
                        }
                    }
                }

                int lastIndex = this.contacts.Count - 1;
                // Equals lastIndex plus the signed distance being moved. Example: with four
                // contacts, the last at 2, and newLastPosition 4, it is 3 + 2 = 5. The grow loop
                // then runs for index 3 and 4 and adds contacts at positions 3 and 4.
                int validIndexForLastPos = this.contacts.Count - (this.contacts.Last().contactData.Position - newLastPosition) - 1;

                if (newLastPosition > this.contacts.Last().contactData.Position)
                {
                    // The old last contact now connects on to the new fillers, so its right point
                    // stays on this branch's own level.
                    this.contacts.Last().contactData.PointBLevel = level;
                    for (int index = lastIndex; index < validIndexForLastPos; index++)
                    {
                        // lastIndex is fixed before the loop, so contacts[lastIndex] stays the old
                        // last contact and each pass adds exactly one position beyond it.
                        int nextPos = this.contacts[lastIndex].contactData.Position + (index - lastIndex) + 1;
                        if (nextPos > pointBMaxPos)
                        {
                            break;
                        }
                        Contact contact = new Contact();
                        contact.Position = nextPos;
                        contact.Level = level;
                        contact.PointALevel = contact.Level;
                        contact.PointBLevel = contact.Level;
                        ShortInputCmd otherNewContact = new ShortInputCmd(this.rung, contact, false);
                        otherNewContact.contactData.PointALevel = level;
                        otherNewContact.contactData.PointBLevel = level;
                        this.rung.ladderCommandList.Add(otherNewContact);
                        this.contacts.Add(otherNewContact);
                    }
                }
                else if (newLastPosition < this.contacts.Last().contactData.Position)
                {
                    // Walks back from the end, removing one contact per unit of distance. The Max
                    // with -1 keeps the index from going negative when the move is longer than the
                    // branch.
                    for (int index = lastIndex; index > Math.Max(validIndexForLastPos, -1); index--)
                    {
                        if (this.contacts[index].IsShort)
                        {
                            this.rung.ladderCommandList.Remove(this.contacts[index]);
                            this.contacts.Remove(this.contacts[index]);
                        }
                        else
                        {
                            // A non-short contact cannot be removed, so the end snaps to the
                            // current last contact and the outer loop runs again with that
                            // position.
                            newLastPosition = this.contacts.Last().contactData.Position;
                            fullUpdate = true;
                            break;
                        }
                    }
                }
            }
            while (fullUpdate);

            // Every contact was filler and has been trimmed away, so the branch is dropped from
            // the rung.
            if (this.contacts.Count == 0)
            {
                this.rung.RemoveBranch(this);
                return;
            }
            this.contacts.Last().contactData.PointBLevel = highestLevel;

            // After the root change, each branch below level lv that starts with an output command
            // re-runs both updates at its current ends. This brings its end levels and fillers up
            // to date with the new layout. The nested calls pass false, so they do not cascade
            // further.
            if (rootOfUpdate)
            {
                for (int lv = level; lv <= rung.rungData.LevelCount; lv++)
                {
                    foreach (Branch rootBranch in rung.branches)
                    {
                        if (rootBranch.level > lv
                            && rootBranch.contacts[0].Function == LadderCommand.FunctionType.OUTPUT)
                        {
                            rootBranch.UpdateFromLeft(rootBranch.contacts[0].contactData.Position, false);
                            rootBranch.UpdateFromRight(rootBranch.contacts.Last().contactData.Position, false);
                        }
                    }
                }
                rung.FullUpdate = true;
            }
        }

        /// <summary>
        /// Mirror of UpdateFromRight for the left end. Moving left inserts filler contacts at the
        /// front, and moving right removes leading IsShort contacts. Reaching the output position
        /// is ignored.
        /// </summary>
        public void UpdateFromLeft(int newFirstPosition, bool rootOfUpdate = true)
        {
            if (newFirstPosition == (int)LadderPosition.Output)
            {
                return;
            }

            int highestLevel;
            bool fullUpdate;
            do
            {
                fullUpdate = false;
                highestLevel = 1;
                // Lowest position a new filler contact may take, unless a same-level branch to the
                // left ends later.
                int pointAMinPos = 1;
                int oldFirstPos = this.contacts[0].contactData.Position;

                //find higher level
                foreach (Branch branch in this.rung.branches)
                {
                    if (branch != this
                        && branch.level > this.level
                        && branch.contacts[0].contactData.Position< newFirstPosition
                        && branch.contacts[0].contactData.Position > oldFirstPos)
                    {
                        return;
                    }
                }

                foreach (Branch branch in this.rung.branches)
                {
                    if (branch != this)
                    {
                        bool lessLevel = branch.level < this.level;
                        if (lessLevel)
                        {
                            foreach (LadderCommand command in branch.contacts)
                            {
                                if (command.contactData.Position == newFirstPosition 
                                    && command.contactData.Level > highestLevel)
                                {
                                    highestLevel = command.contactData.PointALevel;
                                }
                            }
                        }
                        else if (branch.level == this.level)
                        {
                            // A same-level branch that ends before this one starts sets the floor
                            // for growth. Its own end position is still allowed, because the check
                            // only stops below pointAMinPos.
                            if (branch.contacts.Last().contactData.Position < this.contacts[0].contactData.Position)
                            {
                                pointAMinPos = Math.Max(pointAMinPos, branch.contacts.Last().contactData.Position);
                            }
                        }
                    }
                }

                int lastIndex = this.contacts.Count - 1;
                // When growing, this equals lastIndex plus the distance moved. Example: first
                // contact at 4 and newFirstPosition 2 give two passes, which insert positions 3
                // and then 2.
                int validIndexForFirstPos = this.contacts.Count - (newFirstPosition - this.contacts[0].contactData.Position) - 1;

                if (newFirstPosition < this.contacts[0].contactData.Position)
                {
                    this.contacts[0].contactData.PointALevel = level;
                    for (int index = lastIndex; index < validIndexForFirstPos; index++)
                    {
                        // contacts[0] changes after each insert, so each pass goes one position
                        // further left of the current first contact.
                        int preNextPos = this.contacts[0].contactData.Position - 1;

                        if (preNextPos < pointAMinPos)
                        {
                            break;
                        }
                        Contact contact = new Contact();
                        contact.Position = preNextPos;
                        contact.Level = level;
                        contact.PointALevel = contact.Level;
                        contact.PointBLevel = contact.Level;
                        ShortInputCmd otherNewContact = new ShortInputCmd(this.rung, contact, false);
                        otherNewContact.contactData.PointBLevel = level;
                        otherNewContact.contactData.PointALevel = level;
                        this.rung.ladderCommandList.Add(otherNewContact);
                        this.contacts.Insert(0, otherNewContact);
                    }
                }
                else if (newFirstPosition > this.contacts[0].contactData.Position)
                {
                    for (int index = lastIndex; index > Math.Max(validIndexForFirstPos, -1); index--)
                    {
                        // Always removes from the front, because the loop index only counts how
                        // many positions to drop.
                        if (this.contacts[0].IsShort)
                        {
                            this.rung.ladderCommandList.Remove(this.contacts[0]);
                            this.contacts.Remove(this.contacts[0]);
                        }
                        else
                        {
                            newFirstPosition = this.contacts[0].contactData.Position;
                            fullUpdate = true;
                            break;
                        }
                    }
                }
            }
            while (fullUpdate);

            if (this.contacts.Count == 0)
            {
                this.rung.RemoveBranch(this);
                return;
            }
            // The left point of the new first contact joins the level found among shallower
            // branches at that position, or level 1 if none was found.
            this.contacts[0].contactData.PointALevel = highestLevel;

            if (rootOfUpdate)
            {
                for (int lv = level; lv <= rung.rungData.LevelCount; lv++)
                {
                    foreach (Branch rootBranch in rung.branches)
                    {
                        if (rootBranch.level > lv
                            && rootBranch.contacts[0].Function == LadderCommand.FunctionType.OUTPUT)
                        {
                            rootBranch.UpdateFromLeft(rootBranch.contacts[0].contactData.Position, false);
                            rootBranch.UpdateFromRight(rootBranch.contacts.Last().contactData.Position, false);
                        }
                    }
                }
                rung.FullUpdate = true;
            }
        }
    }

    /// <summary>
    /// Vertical line joining a branch end to the row above, together with a 10 pixel wide hit area
    /// around it.
    /// </summary>
    public class VerticalConnector
    {
        /// <summary>
        /// Static, so only one connector can be selected at a time across all instances.
        /// </summary>
        private static VerticalConnector? selectedConnector;

        public static VerticalConnector? SelectedConnector
        {
            get { return selectedConnector; }
            set { selectedConnector = value; }
        }

        public Rectangle bound;
        private Point up;
        private Point down;

        public int XPosition
        {
            get => up.X;
            set
            {
                this.up.X = value;
                this.down.X = value;
                // Rebuilds the hit area around the moved line. It stays 10 wide centred on X and
                // starts 1 pixel below the top point.
                this.bound = new Rectangle(up.X - 5, up.Y + 1, 10, down.Y - up.Y - 1);
            }
        }
        /// <summary>
        /// Ladder position at which this connector stands, set once by the constructor.
        /// </summary>
        public int rootPosition;

        public VerticalConnector(int rootPosition)
        {
            this.rootPosition = rootPosition;
        }

        public void SetPoints(Point up, Point down)
        {
            this.up = up;
            this.down = down;
            // Example: up (100, 20) and down (100, 60) give Rectangle(95, 21, 10, 39).
            this.bound = new Rectangle(up.X - 5, up.Y + 1, 10, down.Y - up.Y - 1);
        }

        public void Draw(Graphics graphics, Pen pen)
        {
            graphics.DrawLine(pen, up, down);
        }
    }

    public static class LadderSymbol
    {
        /// <summary>
        /// A constant is tried first, so any text that parses as a number or bool never resolves as
        /// an address. On failure, debugMessage is the one left by LogicalAddress.TryParse, because
        /// that attempt overwrites the constant's message.
        /// </summary>
        public static bool TryParse(string addressText, TagDB tagDB,
            [NotNullWhen(true)] out ILadderSymbol? readable, [NotNullWhen(false)] out DebugMessage? debugMessage)
        {
            if (ConstValue.TryParse(addressText, out ConstValue? constValue, out debugMessage))
            {
                readable = constValue;
                return true;
            }
            if (LogicalAddress.TryParse(addressText, tagDB, out LogicalAddress? address, out debugMessage))
            {
                readable = address;
                return true;
            }
            readable = null;
            return false;
        }

        /// <summary>
        /// File types that contain instance values
        /// </summary>
        public static HashSet<FileType> InstanceFiles { get; } = [FileType.REG,
            FileType.FLT,
            FileType.XLK,
            FileType.TC_PR,
            FileType.TC_AC,
            FileType.BIN,
            FileType.TC
        ];

        /// <summary>
        /// File types that contain values from slave devices
        /// </summary>
        public static HashSet<FileType> SlaveFiles { get; } = [FileType.IN, 
            FileType.OUT, 
            FileType.INEX, 
            FileType.OUTEX];

        /// <summary>
        /// File types that contain instance values from network
        /// </summary>
        public static HashSet<FileType> GlobalFiles { get; } = [
            FileType.CW,
            FileType.CB,
            FileType.GREG,
            FileType.GBIN];
        /// <summary>
        /// File types that are Outputs
        /// </summary>
        public static HashSet<FileType> OutputFiles { get; } = [
            FileType.CW,
            FileType.CB,
            FileType.GREG,
            FileType.GBIN,
            FileType.REG,
            FileType.FLT,
            FileType.XLK,
            FileType.BIN,
            FileType.OUT,
            FileType.TC,
            FileType.TC_AC,
            FileType.OUTEX,
            FileType.TC_PR
        ];
        /// <summary>
        /// File types that are Inputs
        /// </summary>
        public static HashSet<FileType> InputFiles { get; } = [
            FileType.CW,
            FileType.CB,
            FileType.GREG,
            FileType.GBIN,
            FileType.IN,
            FileType.OUT,
            FileType.INEX,
            FileType.OUTEX,
            FileType.REG,
            FileType.FLT,
            FileType.TC_PR,
            FileType.TC_AC,
            FileType.XLK,
            FileType.BIN,
            FileType.TC
        ];
    }

    /// <summary>
    /// Literal operand. Every literal is held as a float, and Type records which kind of text it
    /// came from.
    /// </summary>
    public class ConstValue : ILadderSymbol, IReadable
    {
        /// <summary>
        /// The formats are tried in order: bool, int in the current culture, "0x" hex, and then
        /// float in the invariant culture. Example: "0x1F" gives an int with value 31, and "1,000"
        /// fails the int parse but passes the float parse with thousands allowed, giving a float
        /// with value 1000.
        /// </summary>
        public static bool TryParse(string rawAddress,
            [NotNullWhen(true)] out ConstValue? address, [NotNullWhen(false)] out DebugMessage? debugMessage)
        {
            debugMessage = null;
            // bool.TryParse accepts "true" or "false" in any case, and the result is stored as 1
            // or 0.
            if (bool.TryParse(rawAddress, out bool boolResult))
            {
                address = new ConstValue
                {
                    RawString = rawAddress,
                    Type = typeof(bool),
                    Value = boolResult ? 1 : 0,
                };
            }
            else if (
                int.TryParse(rawAddress, out int intResult)
                || (rawAddress.StartsWith("0x", StringComparison.InvariantCultureIgnoreCase)
                    && int.TryParse(rawAddress.AsSpan(2), System.Globalization.NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out intResult)))
            {
                address = new ConstValue
                {
                    RawString = rawAddress,
                    Type = typeof(int),
                    Value = intResult,
                };
            }
            else if (float.TryParse(rawAddress, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float realResult))
            {
                address = new ConstValue
                {
                    RawString = rawAddress,
                    Type = typeof(float),
                    Value = realResult,
                };
            }
            else
            {
                address = null;
            }

            if (address is null)
            {
                // Only reached when no format matched, and it is the only path that leaves
                // debugMessage set.
                debugMessage = Compiler.ERROR(rawAddress + " is not a valid constant value!");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Private, so instances come only from TryParse, which always sets Type.
        /// </summary>
        private ConstValue()
        {
        }

        public required string RawString { get; init; }

        public required Type Type { get; init; }

        public float Value { get; init; }

        public static implicit operator float(ConstValue cValue) => cValue.Value;

        /// <summary>
        /// Truncates toward zero, so a value of 2.7 becomes 2.
        /// </summary>
        public static explicit operator int(ConstValue cValue) => (int)cValue.Value;
        /// <summary>
        /// Any non-zero value, including fractions such as 0.5, converts to true.
        /// </summary>
        public static explicit operator bool(ConstValue cValue) => cValue.Value != 0f;

        public bool ValidType => Type is not null;

        /// <summary>
        /// Returns the same result as ValidType and only produces an error message when it returns
        /// false.
        /// </summary>
        public bool Validate([NotNullWhen(false)] out DebugMessage? errorMessage)
        {
            if (Type is not null)
            {
                errorMessage = null;
            }
            else
            {
                errorMessage = Compiler.ERROR("'" + RawString + "' is not a valid value");
            }
            return ValidType;
        }

        /// <summary>
        /// Emits the literal exactly as written, so "0x1F" stays in hex form in the compiled output
        /// instead of being rewritten as 31.
        /// </summary>
        public string? CompileRead()
        {
            if (!ValidType)
            {
                return null;
            }
            return this.RawString;
        }

        public Type? GetCompileType()
        {
            return Type;
        }

        public override string ToString()
        {
            return RawString;
        }
    }
}
