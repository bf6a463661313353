#region File Description
//******************************************************************************
// AddressDB.cs
//
// Class wraps a Dictionary of address tables keyed by file type.  Each table
// tracks the usage count and comment of every address of that file type.
//******************************************************************************
#endregion

namespace Ladder
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    /// <summary>
    /// Keeps one sorted table per tracked file type, mapping each address to an Entry with a usage
    /// count and a comment. AddAddress and RemoveAddress change the counts. The SetComment
    /// overloads add entries without counting them. Clean later drops every entry whose count is
    /// zero or less, including entries that only hold a comment.
    /// </summary>
    public class AddressDB
    {
        /// <summary>
        /// Gathers the distinct ECAT scopes of addresses whose file type is in Address.SlaveFiles.
        /// The SortedSet drops duplicates and orders the scopes. A slave file type with no table in
        /// Entries adds nothing.
        /// </summary>
        public IEnumerable<FileScope> AbsoluteSlaveScopes
        {
            get
            {
                SortedSet<FileScope> scopes = new();
                foreach (FileType fileType in Address.SlaveFiles)
                {
                    if (Entries.TryGetValue(fileType, out SortedDictionary<FileAddress, Entry>? entries))
                    {
                        foreach (FileAddress address in entries.Keys)
                        {
                            if (address.Scope.Type == ScopeType.ECAT)
                            {
                                _ = scopes.Add(address.Scope);
                            }
                        }
                    }
                }

                return scopes;
            }
        }

        public IEnumerable<FileScope> SlavePlaceholders
        {
            get
            {
                SortedSet<FileScope> scopes = new();
                foreach (FileType fileType in Address.SlaveFiles)
                {
                    if (Entries.TryGetValue(fileType, out SortedDictionary<FileAddress, Entry>? entries))
                    {
                        foreach (FileAddress address in entries.Keys)
                        {
                            // Only InstDev scopes with an ID below 191 are collected. Scopes with
                            // higher IDs are skipped even when their type matches.
                            if (address.Scope.ID < 191)
                            {
                                if (address.Scope.Type == ScopeType.InstDev)
                                {
                                    _ = scopes.Add(address.Scope);
                                }
                            }
                        }
                    }
                }

                return scopes;
            }
        }

        /// <summary>
        /// Increments the usage count of an address and returns the new count.  Returns 0 for instance
        /// scoped addresses or file types that are not tracked.
        /// </summary>
        public int AddAddress(FileAddress address)
        {
            // Instance-scoped addresses and file types without a table are never counted and
            // return 0. An address seen for the first time gets a fresh Entry, so its first call
            // returns 1.
            if (address.Scope.Type != ScopeType.Instance &&
                IndexTracker.TryGetValue(address.Type, out SortedDictionary<FileAddress, Entry>? entries))
            {
                if (!entries.ContainsKey(address))
                {
                    entries.Add(address, new());
                }

                Entry entry = entries[address];
                // Entry is a class, so incrementing through the local updates the entry stored in
                // the table.
                return ++entry.Count;
            }

            return 0;
        }

        /// <summary>
        /// Decrements the usage count of an address (never below zero) and returns the new count.  Returns 0
        /// if the address or its file type is not tracked.
        /// </summary>
        public int RemoveAddress(FileAddress address)
        {
            if (IndexTracker.TryGetValue(address.Type, out SortedDictionary<FileAddress, Entry>? entries))
            {
                // An unknown address is not added here, so removing never creates an entry.
                if (!entries.ContainsKey(address))
                {
                    return 0;
                }

                // The count is clamped at zero, so removing an address already at 0 returns 0.
                // Zero-count entries stay in the table until Clean runs.
                entries[address].Count = Math.Max(entries[address].Count - 1, 0);
                return entries[address].Count;
            }

            return 0;
        }

        /// <summary>
        /// Joins the comments of Source1, Source2 and Dest with "/", using AddressMask bits 0x1,
        /// 0x2 and 0x4 to choose them. An invalid address adds no text, but the separators still
        /// follow the bits. For example, with mask 0x3, an invalid Source1 and a Source2 comment
        /// "Lamp", the result is "/Lamp".
        /// </summary>
        public string GetComment(Contact contact)
        {
            string comment = "";
            if ((contact.AddressMask & 0x1) != 0)
            {
                if (contact.Source1 is FileAddress address && address.Valid)
                {
                    comment += GetComment(address);
                }
            }

            if ((contact.AddressMask & 0x2) != 0)
            {
                if (contact.Source2 is FileAddress address && address.Valid)
                {
                    string comment2 = GetComment(address);
                    // The Source2 separator depends only on the Source1 bit, so an empty Source2
                    // comment still keeps its segment.
                    if ((contact.AddressMask & 0x1) != 0)
                    {
                        comment += "/";
                    }

                    comment += comment2;
                }
            }

            if ((contact.AddressMask & 0x4) != 0 && contact.Dest.Valid)
            {
                // The Dest separator depends only on the Source1 and Source2 bits, not on whether
                // they had comments. For example, Source1 "Run", an empty Source2 and Dest "Lamp"
                // give "Run//Lamp".
                if ((contact.AddressMask & 0x3) != 0)
                {
                    comment += "/";
                }

                comment += GetComment(contact.Dest);
            }

            return comment;
        }

        public void SetComment(Contact contact, string comment)
        {
            // Split always returns at least one element, so reading segments[0] for Source1 needs
            // no length check. Segments beyond the third are ignored.
            comment = comment.Trim();
            string[] segments = comment.Split('/');
            int index = 0;
            if ((contact.AddressMask & 0x1) != 0)
            {
                // When Source1 is not a FileAddress, index is not advanced, so Source2 receives
                // the first segment instead of the second.
                if (contact.Source1 is FileAddress address1)
                {
                    SetComment(address1, segments[index++]);
                }
            }

            // Mirrors GetComment's layout, so "Run//Lamp" with all three bits set gives Source2 an
            // empty comment. Source2 and Dest are left unchanged once the segments run out.
            if ((contact.AddressMask & 0x2) != 0 && index < segments.Length)
            {
                if (contact.Source2 is FileAddress address2)
                {
                    _ = SetComment(address2, segments[index++]);
                }
            }

            if ((contact.AddressMask & 0x4) != 0 && index < segments.Length)
            {
                if (contact.Dest is FileAddress destination)
                {
                    _ = SetComment(destination, segments[index++]);
                }
            }
        }

        /// <summary>
        /// Get the comment for an address instance.
        /// </summary>
        public string GetComment(FileAddress address)
        {
            // Returns "" both when the file type has no table and when the address has no entry.
            // Callers cannot tell these cases from an entry with an empty comment.
            if (IndexTracker.TryGetValue(address.Type, out SortedDictionary<FileAddress, Entry>? table) &&
                table.TryGetValue(address, out Entry? entry))
            {
                return entry.Comment;
            }

            return "";
        }

        /// <summary>
        ///  Set the comment for an address instance (does not count as usage).
        /// </summary>
        public bool SetComment(FileAddress address, string comment)
        {
            // A missing address gets an entry with count 0, which keeps the comment only until
            // Clean removes zero-count entries. Returns false only when the file type has no
            // table.
            if (IndexTracker.TryGetValue(address.Type, out SortedDictionary<FileAddress, Entry>? table))
            {
                if (!table.TryGetValue(address, out Entry? entry))
                {
                    entry = new();
                    table.Add(address, entry);
                }

                entry.Comment = comment;
                return true;
            }

            return false;
        }

        public FileAddress GetHighest(FileType fileType)
        {
            // Walks the table from the largest address downward and returns the first one with a
            // positive count. Comment-only entries and entries fully removed by RemoveAddress are
            // passed over. FileAddress.Exception is returned when the table is missing, empty or
            // has no counted address.
            if (IndexTracker.TryGetValue(fileType, out SortedDictionary<FileAddress, Entry>? entries) && entries.Count > 0)
            {
                foreach (KeyValuePair<FileAddress, Entry> kvp in entries.Reverse())
                {
                    if (kvp.Value.Count > 0)
                    {
                        return kvp.Key;
                    }
                }
            }

            return FileAddress.Exception;
        }

        /// <summary>
        /// Entries returns the same dictionary instance as IndexTracker, so changes made through
        /// either one are seen by both.
        /// </summary>
        public Dictionary<FileType, SortedDictionary<FileAddress, Entry>> Entries => IndexTracker;

        public void Clean()
        {
            foreach (SortedDictionary<FileAddress, Entry> dictionary in IndexTracker.Values)
            {
                // ToArray takes a snapshot of each table, so entries can be removed while looping.
                // Removing from the SortedDictionary during its own enumeration would throw.
                foreach (KeyValuePair<FileAddress, Entry> kvp in dictionary.ToArray())
                {
                    if (kvp.Value.Count <= 0)
                    {
                        _ = dictionary.Remove(kvp.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Only these fourteen file types have tables. Any other type makes AddAddress and
        /// RemoveAddress return 0, SetComment return false and GetHighest return
        /// FileAddress.Exception. The property has no setter, but the dictionary itself can still
        /// be changed.
        /// </summary>
        public Dictionary<FileType, SortedDictionary<FileAddress, Entry>> IndexTracker { get; } = new()
        {
            { FileType.Timer,      new() },
            { FileType.Counter,    new() },
            { FileType.Control,    new() },
            { FileType.Integer,    new() },
            { FileType.Flow,       new() },
            { FileType.Float,      new() },
            { FileType.ASCII,      new() },
            { FileType.String,     new() },
            { FileType.Long,       new() },
            { FileType.Double,     new() },
            { FileType.Input,      new() },
            { FileType.Output,     new() },
            { FileType.Bit,        new() },
            { FileType.Status,     new() },
        };

        /// <summary>
        /// The Entry class tracks the comment and count associates with an address.
        /// </summary>
        public class Entry
        {
            /// <summary>
            /// RemoveAddress keeps this count at zero or above. Zero means the address is currently
            /// unused, and Clean removes such entries.
            /// </summary>
            public int Count = 0;

            public string Comment = "";
        }
    }
}
