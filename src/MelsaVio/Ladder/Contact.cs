using System.Diagnostics.CodeAnalysis;

namespace MelsaVio.Ladder
{
    /// <summary>
    /// A contact on the ladder grid. The first region holds the persisted model; Source1, Source2
    /// and Dest are rebuilt from the raw operand text by UpdateAddresses and are never copied or
    /// stored directly.
    /// </summary>
    public class Contact : IComparable<Contact>
    {
        #region DATABASE BACKED MODEL PROPERTIES

        /// <summary>
        /// Memory scope for the first source address of this contact. This is determined at parse-time.
        /// </summary>
        public FileScope Source1Scope { get; set; } = FileScope.Implicit;

        /// <summary>
        /// Memory scope for the second source address of this contact. This is determined at parse-time.
        /// </summary>
        public FileScope Source2Scope { get; set; } = FileScope.Implicit;

        /// <summary>
        /// Memory scope for the destination address of this contact. This is determined at parse-time.
        /// </summary>
        public FileScope DestScope { get; set; } = FileScope.Implicit;

        /// <summary>
        /// If this contact has a size greater than 1, this list will contain all the logical addresses of its block vector.
        /// </summary>
        public List<LogicalAddress> RangeAddresses { get; } = [];

        /// <summary>
        /// Indicates this contact's indentation level in the LD-Grid.
        /// </summary>
        public int Level { get; set; } = 1;

        /// <summary>
        /// Describes this contact's behavior.
        /// </summary>
        public ContactType ContactType { get; set; } = ContactType.Short;

        /// <summary>
        /// Indicates this contact's point-based position in the LD-Grid.
        /// </summary>
        public int Position { get; set; } = 1;

        /// <summary>
        /// Indicates this contact's top-level root/section index.
        /// </summary>
        public int PointALevel { get; set; } = 1;

        /// <summary>
        /// Indicates this contact's bottom-level root/section index.
        /// </summary>
        public int PointBLevel { get; set; } = 1;

        /// <summary>
        /// Indicates the timer/counter type of this contact.
        /// </summary>
        public int TCType { get; set; } = -1;

        /// <summary>
        /// Contextual primary operand. Varies depending on the specific block it represents.
        /// </summary>
        public string Arg1 { get; set; } = "";

        /// <summary>
        /// Raw text representation of the contact's primary operand. Used when parsing and rendering.
        /// </summary>
        public string RawSource1 { get; set; } = "";

        /// <summary>
        /// Raw text representation of the contact's secondary operand. Used when parsing and rendering.
        /// </summary>
        public string RawSource2 { get; set; } = "";

        /// <summary>
        /// Raw text representation of the contact's destination operand. Used when parsing and rendering.
        /// </summary>
        public string RawDestination { get; set; } = "";

        /// <summary>
        /// Indicates the number of addresses used by this contact. A size greater than 1 indicates a block vector.
        /// </summary>
        public int RangeSize { get; set; } = 1;

        /// <summary>
        /// Copied by Copy and reset to true by ClearParameters.
        /// </summary>
        public bool Enabled { get; set; } = true;

        /// <summary>
        /// Comment associated with this contact.
        /// </summary>
        public string Comment { get; set; } = "";

        #endregion

        #region RUNTIME PROPERTIES

        /// <summary>
        /// Memory address or constant parsed from <see cref="RawSource1"/>. Contextually determines the primary operand of this contact.
        /// </summary>
        public ILadderSymbol? Source1 { get; set; }

        /// <summary>
        /// Memory address or constant parsed from <see cref="RawSource2"/>. Contextually determines the secondary operand of this contact.
        /// </summary>
        public ILadderSymbol? Source2 { get; set; }

        /// <summary>
        /// Destination memory address parsed from <see cref="RawDestination"/>.
        /// </summary>
        public LogicalAddress? Dest { get; set; }

        /// <summary>
        /// An associative mapping between the type of each block and the operands that point to memory addresses.
        /// </summary>
        public static Dictionary<ContactType, HashSet<AddressSource>> AddressSources { get; } = new()
        {
            [ContactType.Short] = new(),
            [ContactType.ShortOutput] = new(),
            [ContactType.NO] = [ AddressSource.Source1 ],
            [ContactType.NC] = [ AddressSource.Source1 ],
            [ContactType.Compare] = [ AddressSource.Source1, AddressSource.Source2 ],
            [ContactType.Output] = [ AddressSource.Destination ],
            [ContactType.Reset] = [ AddressSource.Destination ],
            [ContactType.TC] = [ AddressSource.Destination ],
            [ContactType.Move] = [ AddressSource.Source1, AddressSource.Destination ],
            [ContactType.MoveRange] = [ AddressSource.Source1, AddressSource.Destination ],
            [ContactType.SendMessage] = [ AddressSource.Source1, AddressSource.Destination ],
            [ContactType.Math] = [ AddressSource.Source1, AddressSource.Source2, AddressSource.Destination ],
        };

        #endregion

        #region IMPLICIT METHODS

        /// <summary>
        /// Timer/counter and math fields outside the documented model region; Copy and
        /// ClearParameters still carry and reset them, so a new field here must be added to both
        /// methods.
        /// </summary>
        public int TCIndex { get; set; }
        public int TCPreset { get; set; }
        public int MathBOP { get; set; }
        public int MathUOP { get; set; }
        public int OpCode { get; set; }
        /// <summary>
        /// Copies only the persisted fields. Scopes, parsed symbols and RangeAddresses stay at
        /// their defaults, so callers must run UpdateScopes and UpdateAddresses on the copy before
        /// its operands can be used.
        /// </summary>
        public Contact Copy() => new()
        {
            Arg1 = Arg1,
            Comment = Comment,
            ContactType = ContactType,
            Enabled = Enabled,
            Level = Level,
            MathBOP = MathBOP,
            MathUOP = MathUOP,
            OpCode = OpCode,
            PointALevel = PointALevel,
            PointBLevel = PointBLevel,
            Position = Position,
            RangeSize = RangeSize,
            TCIndex = TCIndex,
            TCPreset = TCPreset,
            TCType = TCType,
            RawDestination = RawDestination,
            RawSource1 = RawSource1,
            RawSource2 = RawSource2,
        };

        /// <summary>
        /// Shows only the grid coordinates, which are also the sort key used by CompareTo.
        /// </summary>
        public override string ToString() => $"Position:{Position}, Level:{Level}";

        /// <summary>
        /// Clears all model parameters to their default values and updates the addresses.
        /// </summary>
        public void ClearParameters(LadderProgram prog)
        {
            // Position 6 resets to an output block and every other position resets to a plain
            // short contact, so the last grid column stays an output after clearing.
            ContactType = Position == (int)LadderPosition.Output ? ContactType.ShortOutput : ContactType.Short;
            TCType = -1;
            TCIndex = 0;
            TCPreset = 0;
            MathBOP = 0;
            MathUOP = 0;
            Arg1 = "";
            RawSource1 = "";
            RawSource2 = "";
            RawDestination = "";
            RangeSize = 1;
            OpCode = 0;
            Enabled = true;
            Comment = "";
            // Runs after the raw operands are emptied, so all three parsed operands become null
            // and RangeAddresses is emptied.
            UpdateAddresses(prog);
        }

        /// <summary>
        /// Updates the file scope properties from the raw operands.
        /// </summary>
        public void UpdateScopes()
        {
            // The parse result is ignored. When parsing fails, each scope takes whatever TryParse
            // writes to its out value, and that can differ from the Implicit default.
            FileScope.TryParse(this.RawSource1, out var scope, out _);
            FileScope.TryParse(this.RawSource2, out var scope2, out _);
            FileScope.TryParse(this.RawDestination, out var scope3, out _);
            this.Source1Scope = scope;
            this.Source2Scope = scope2;
            this.DestScope = scope3;
        }

        /// <summary>
        /// Clears the block vector addresses held in <see cref="RangeAddresses"/>.
        /// </summary>
        public void ClearAddresses() => this.RangeAddresses.Clear();

        /// <summary>
        /// Attempts to parse <see cref="RawSource1"/>, <see cref="RawSource2"/>, and <see cref="RawDestination"/> using the program's tag database, and registers each parsed logical address in the address database.
        /// </summary>
        public void UpdateAddresses(LadderProgram prog)
        {
            // Clears the old vector first so that calling this again does not append a second copy
            // of the range.
            this.ClearAddresses();
            // Failed parses leave the operand null instead of throwing, so empty or invalid raw
            // text is allowed here.
            this.Source1 = LadderSymbol.TryParse(this.RawSource1, prog.TagDB, out var source, out var msg) ? source : null;
            this.Source2 = LadderSymbol.TryParse(this.RawSource2, prog.TagDB, out var source2, out var msg2) ? source2 : null;
            this.Dest = LogicalAddress.TryParse(this.RawDestination, prog.TagDB, out var dest, out var msg3) ? dest : null;
            if (this.Source1 is LogicalAddress laddr)
            {
                prog.AddressDB.AddAddress(laddr);
                // Only NO and NC contacts push their comment onto the source address.
                // An empty comment never overwrites a comment already in the database.
                if ((this.ContactType == ContactType.NO || this.ContactType == ContactType.NC) && !string.IsNullOrEmpty(this.Comment))
                    prog.AddressDB.SetComment(laddr, this.Comment);
            }
            if (this.Source2 is LogicalAddress laddr2)
            {
                prog.AddressDB.AddAddress(laddr2);
            }
            if (this.Dest is LogicalAddress laddr3)
            {
                prog.AddressDB.AddAddress(laddr3);
                // Output, TC and Reset contacts attach the comment to the destination address
                // instead of the source.
                if ((this.ContactType == ContactType.Output || this.ContactType == ContactType.TC || this.ContactType == ContactType.Reset) && !string.IsNullOrEmpty(this.Comment))
                    prog.AddressDB.SetComment(laddr3, this.Comment);
            }
            // Only Source1 and Dest are extended into a vector; Source2 is never expanded.
            if (this.RangeSize > 1)
            {
                for (var i = 1; i < this.RangeSize; i++)
                {
                    // Each following element is the base index plus i, cast to a byte. For
                    // example, base 10 with RangeSize 4 adds indexes 11, 12 and 13. Indexes past
                    // 255 wrap around.
                    var laddr8 = this.Source1 is LogicalAddress laddr9 ? new LogicalAddress(laddr9.Scope, laddr9.Type, (byte)(laddr9.Index + i), (FileAttribute)32) : null;
                    var laddr7 = this.Dest is LogicalAddress laddr6 ? new LogicalAddress(laddr6.Scope, laddr6.Type, (byte)(laddr6.Index + i), (FileAttribute)32) : null;
                    if (laddr8 != null)
                    {
                        prog.AddressDB.AddAddress(laddr8);
                        this.RangeAddresses.Add(laddr8);
                    }
                    if (laddr7 != null)
                    {
                        prog.AddressDB.AddAddress(laddr7);
                        this.RangeAddresses.Add(laddr7);
                    }
                }
            }
        }

        /// <summary>
        /// Indicates if this contact follows the execution flow of a short/short-out instruction.
        /// </summary>
        public bool IsShort => ContactType == ContactType.ShortOutput || ContactType == ContactType.Short;

        #endregion

        #region SORTING

        /// <summary>
        /// Orders contacts by Level first, then by Position within the same level. A null other
        /// compares as different from every level.
        /// </summary>
        public int CompareTo(Contact? other) => Level == other?.Level ? Position.CompareTo(other?.Position) : Level.CompareTo(other?.Level);

        #endregion
    }
}
