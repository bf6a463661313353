using System.Collections;

namespace MelsaVio.Ladder
{
    /// <summary>
    /// Tags grouped per file scope, each scope's set kept sorted and free of duplicates by the
    /// ordering of AddressTag.
    /// </summary>
    public class TagDB : IEnumerable<AddressTag>
    {
        private Dictionary<FileScope, SortedSet<AddressTag>> Tags { get; } = [];

        /// <summary>
        /// Creates the scope's set on first use. Returns false when an equal tag is already present
        /// in that scope.
        /// </summary>
        public bool Add(FileScope scope, AddressTag tag)
        {
            if (!Tags.TryGetValue(scope, out var list))
            {
                Tags[scope] = list = [];
            }

            return list.Add(tag);
        }

        public bool Remove(FileScope scope, AddressTag tag)
        {
            // False both when the scope has never been seen and when the tag is not in its set.
            return Tags.TryGetValue(scope, out var list) && list.Remove(tag);
        }

        public void Clear()
        {
            Tags.Clear();
        }

        /// <summary>
        /// Fills each output from the first matching tag that supplies it, scanning tags in the
        /// set's sort order. Returns false only when two matching tags both supply the same part. A
        /// scope with no tags, or text matching nothing, returns true with every output null.
        /// </summary>
        public bool Evaluate(Span<string> addressText, FileScope scope, out FileType? type, out byte? index, out FileAttribute? attribute, out uint? bitmask)
        {
            type = null;
            index = null;
            attribute = null;
            bitmask = null;

            if (Tags.TryGetValue(scope, out var tags))
            {
                bool hasDuplicate = false;

                // scan every tag and see if any cases of the text we see are equal to any of the tags text
                foreach (var tag in tags)
                {
                    // The tag text is upper-cased before comparing, so this only matches when the
                    // address text pieces are already upper case.
                    if (addressText.IndexOf(tag.SearchText.ToUpper()) >= 0)
                    {
                        // Tested before the ??= assignments so a part set by an earlier tag counts
                        // as a conflict. A later tag that only fills empty parts does not.
                        if ( (type != null && tag.Type != null) ||
                            (index != null && tag.Index != null) ||
                            (attribute != null && tag.Attribute != null) ||
                            (bitmask != null && tag.Bitmask != null) )
                        {
                            hasDuplicate = true;
                        }

                        // First match wins. A conflicting later tag still goes through the loop
                        // but never overrides an earlier value.
                        type ??= tag.Type;
                        index ??= tag.Index;
                        attribute ??= tag.Attribute;
                        bitmask ??= tag.Bitmask;
                    }
                }

                return hasDuplicate == false;
            }
            else
            {
                return true;
            }
        }

        public IEnumerator<AddressTag> GetEnumerator()
        {
            return Tags.Values.SelectMany(tags => tags).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// An empty Types set passes every address, so the Empty filter applies no restriction.
    /// </summary>
    public class AddressFilter
    {
        /// <summary>
        /// File Types that must be contained within address.  If empty, no file type filter is applied, and all address types pass
        /// </summary>
        public HashSet<FileType> Types { get; set; } = [];
        public string CategoryName { get; set; } = "";

        /// <summary>
        /// Returns a new instance on each access, so changing it never affects other callers.
        /// </summary>
        public static AddressFilter Empty => new();

        public AddressFilter()
        {

        }

        public AddressFilter(IEnumerable<FileType>? types, string categoryName = "")
        {
            CategoryName = categoryName;

            if (types != null)
            {
                // Copies into a new set, so later changes to the caller's sequence are not seen.
                Types = [.. types];
            }
        }
        public bool Apply(LogicalAddress address)
        {
            return Types.Count == 0 || Types.Contains(address.Type);
        }
    }

    public class AddressDB
    {
        /// <summary>
        /// Set of unique FileScopes that have been identified at least once within this ladder.
        /// </summary>
        public SortedSet<FileScope> ScopeTracker { get; } = [];

        /// <summary>
        /// Dictionay of unique FileTypes that have been mapped to a unique set of addresses within this ladder.
        /// Each address is unique to the FileType+Index.
        /// </summary>
        public Dictionary<FileType, SortedSet<LogicalAddress>> AddressTracker { get; } = new()
        {
            { FileType.BIN,         [] },
            { FileType.REG,         [] },
            { FileType.FLT,         [] },
            { FileType.TC,          [] },
            { FileType.TC_PR,       [] },
            { FileType.TC_AC,       [] },
            { FileType.XLK,         [] },
            { FileType.GBIN,        [] },
            { FileType.GREG,        [] },
            { FileType.CB,          [] },
            { FileType.CW,          [] },
            { FileType.IN,          [] },
            { FileType.OUT,         [] },
            { FileType.INEX,        [] },
            { FileType.OUTEX,       [] }
        };

        /// <summary>
        /// Comments are keyed per FileType like AddressTracker. TC, TC_PR and TC_AC comments
        /// are all stored under TC through GetCommentMapping.
        /// </summary>
        public Dictionary<FileType, SortedList<LogicalAddress, string>> CommentTracker { get; } = new()
        {
            { FileType.BIN,         [] },
            { FileType.REG,         [] },
            { FileType.FLT,         [] },
            { FileType.TC,          [] },
            { FileType.TC_PR,       [] },
            { FileType.TC_AC,       [] },
            { FileType.XLK,         [] },
            { FileType.GBIN,        [] },
            { FileType.GREG,        [] },
            { FileType.CB,          [] },
            { FileType.CW,          [] },
            { FileType.IN,          [] },
            { FileType.OUT,         [] },
            { FileType.INEX,        [] },
            { FileType.OUTEX,       [] }
        };

        public bool AddScope(FileScope scope) => ScopeTracker.Add(scope);
        public void ClearScopes() => ScopeTracker.Clear();

        public IEnumerable<FileScope> SlaveScopes => ScopeTracker.Where(scope => scope.IsSlaveScope);

        public IEnumerable<FileScope> AbsoluteSlaveScopes => SlaveScopes.Where(x => x.SubType == ScopeSubType.Absolute);

        public IEnumerable<FileScope> SlavePlaceholders => SlaveScopes.Where(x => x.SubType == ScopeSubType.LadderPlaceholder);

        /// <summary>
        /// Instance-scoped addresses are never tracked. Types with no tracker entry are dropped and
        /// return false.
        /// </summary>
        public bool AddAddress(LogicalAddress address)
        {
            if (address.Scope.Type == ScopeType.Instance)
            {
                return false;
            }

            if (AddressTracker.TryGetValue(address.Type, out var sortedSet))
            {
                return sortedSet.Add(address);
            }
            else
            {
                return false;
            }
        }

        public void ClearAddresses()
        {
            foreach (var typeGroup in AddressTracker)
            {
                typeGroup.Value.Clear();
            }
        }

        public string? GetComment(LogicalAddress address)
        {
            // Uses the same mapping as SetComment, so a comment set through a TC_AC address is
            // read back through the TC or TC_PR address with the same scope and index.
            address = GetCommentMapping(address);

            if (CommentTracker.TryGetValue(address.Type, out var list) && list.TryGetValue(address, out var comment))
            {
                return comment;
            }

            return null;
        }

        /// <summary>
        /// Sets ot overrides an LogicalAddress's comment attribute
        /// </summary>
        /// <param name="address"></param>
        /// <param name="comment"></param>
        public bool SetComment(LogicalAddress address, string? comment)
        {
            address = GetCommentMapping(address);

            if (CommentTracker.TryGetValue(address.Type, out var list))
            {
                // Overwrites any existing comment. A null comment is stored as a null entry rather
                // than removing the key.
                list[address] = comment!;

                return true;
            }            

            return false;
        }

        /// <summary>
        /// TC, TC_PR and TC_AC share one comment slot. They become a TC address with the
        /// None attribute and bitmask 0, so they compare equal by scope and index. All other
        /// types keep their own address.
        /// </summary>
        public static LogicalAddress GetCommentMapping(LogicalAddress address)
        {
            switch (address.Type)
            {
                case FileType.TC:
                case FileType.TC_PR:
                case FileType.TC_AC:
                    return new LogicalAddress(address.RawAddress, address.Scope, FileType.TC, address.Index, FileAttribute.None, 0);
                default:
                    return address;
            }
        }

        public LogicalAddress? GetHighest(FileType fileType)
        {
            if (AddressTracker.TryGetValue(fileType, out var addresses) && addresses.Count > 0)
            {
                // Max follows the LogicalAddress ordering, which need not be the numerically
                // highest index.
                return addresses.Max;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Dictionay of unique FileTypes that have been mapped to a unique set of addresses within this ladder.
        /// Each address is unique to the FileType+Index.
        /// </summary>
        public Dictionary<FileType, SortedSet<LogicalAddress>> Entries => AddressTracker;
    }
}
