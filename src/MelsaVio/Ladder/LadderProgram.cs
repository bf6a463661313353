/*
 * Holds a ladder program's rungs and settings, and turns the logical addresses used by its
 * contacts into physical PLC addresses. UpdateAddresses drives the whole pass: it rebuilds scopes
 * from enabled contacts, picks a slave profile for each slave scope, refills the tag DB, rebuilds
 * the address set, then builds the index pack-down map, the logical-to-physical map and the
 * placeholder counts. Resolve and GetTotalFileRAM read the maps that UpdateAddresses left behind,
 * so they are stale until it runs again. Rung edits replace the whole array through the Rungs
 * setter so rung numbers stay 1-based and contiguous. Equality, hashing and ordering all go by
 * Name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using MelsaVio.Device;
using MelsaVio.Ladder.XML;

namespace MelsaVio.Ladder
{
    // A program which can be downloaded to a device's PLC
    public class LadderProgram : ViewModel.BaseVM<LadderProgram>, IEquatable<LadderProgram>, IComparable<LadderProgram>
    {
        public LadderProgram() { }
        protected override LadderProgram Derived => this;
        public Dictionary<DebugLocation, DebugMessage> DebugMessages { get; } = new();
        public TagDB TagDB { get; set; } = new();
        public AddressDB AddressDB { get; } = new();
        /// <summary>
        /// For each non-slave file type, maps an address's original index to its packed-down index;
        /// for example used indices 3 and 7 become 0 and 1. Rebuilt on every UpdateAddressMaps
        /// call.
        /// </summary>
        public Dictionary<FileType, Dictionary<byte, byte>> IndexMap { get; } = new(); // slave-style addresses -> pack-down slave-style addresses
        /// <summary>
        /// Filled only for addresses that mapped successfully; an address missing here is reported
        /// by Resolve as an error.
        /// </summary>
        public Dictionary<LogicalAddress, PhysicalAddress> LogicalToPhysicalMap { get; } = new(); // element-index -> element-index
        public int HeaderSize { get; set; } = 16;
        public Color HeaderColor { get; set; } = Color.White;
        public string Description { get; set; } = "";
        /// <summary>
        /// Highest placeholder ID seen per protocol, so placeholders 1 and 3 give a count of 3, not
        /// 2.
        /// </summary>
        public Dictionary<SlaveProtocol, byte> PlaceholderCounts { get; } = new();
        /// <summary>
        /// Profile name chosen for each slave scope; a name is stored only if it is a key in
        /// SlaveLibrary.SlaveProfiles.
        /// </summary>
        public Dictionary<FileScope, string> SlaveProfiles { get; } = new();
        public bool saveRequired = false;
        public bool Main { get; set; }
        public bool Compiled { get; set; }
        /// <summary>
        /// Recomputed on every read by building a fresh XMLLadderProgram; any exception from the
        /// checksum call is discarded.
        /// </summary>
        public uint Checksum => FileManager.GetObjXMLChecksum(new XMLLadderProgram(this), out Exception _);
        public int downloadSize;

        /// <summary>
        /// A new program starts with one empty rung rather than none.
        /// </summary>
        private Rung[] rungsField = new Rung[] { new Rung() };
        public Rung[] Rungs
        {
            get => rungsField;
            set
            {
                // Null becomes an empty array, and every rung is renumbered from its position, so
                // three rungs get numbers 1, 2 and 3.
                rungsField = value ?? Array.Empty<Rung>();
                for (int i = 0; i < rungsField.Length; i++)
                    rungsField[i].RungNumber = i + 1;
            }
        }

        public bool AutoRun { get; set; }

        private string name;
        public required string Name
        {
            get => name;
            [MemberNotNull(nameof(name))]
            set
            {
                name = value;
                Raise(nameof(Name));
            }
        }

        public void UpdateAddresses(Project project)
        {
            // Both helper passes below add to DebugMessages, so clearing first keeps messages from
            // an earlier pass from lingering.
            DebugMessages.Clear();

            // Update scopes
            AddressDB.ClearScopes();
            foreach (var rung in Rungs) // do not order by descending
                if (rung.Enabled)
                    foreach (var contact in rung.Contacts)
                        if (contact.Enabled)
                        {
                            contact.UpdateScopes();
                            AddressDB.AddScope(contact.Source1Scope);
                            AddressDB.AddScope(contact.Source2Scope);
                            AddressDB.AddScope(contact.DestScope);
                        }

            // Update *FileManager* address DB 
            UpdateSlaveProfileList(project, this, SlaveProfiles, DebugMessages);
            // Runs after UpdateSlaveProfileList because it reads the SlaveProfiles entries that
            // method has just written.
            PopulateTagDB(project, TagDB, SlaveProfiles);
            AddressDB.ClearAddresses();
            // Contacts in disabled rungs, and disabled contacts, are skipped here as in the scope
            // pass, so their addresses never reach the maps built next.
            foreach (var rung in Rungs.OrderByDescending(x => x))
                if (rung.Enabled)
                    foreach (var contact in rung.Contacts.OrderByDescending(x => x))
                        if (contact.Enabled)
                            contact.UpdateAddresses(this);
            UpdateAddressMaps(project, this, SlaveProfiles, PlaceholderCounts, IndexMap, LogicalToPhysicalMap, DebugMessages);
        }

        /// <summary>
        /// Chooses a profile name for each slave scope in the AddressDB: absolute scopes are looked
        /// up in the project's slave configs, placeholder scopes through the mappings agreed by
        /// every instance that uses this ladder.
        /// </summary>
        private static void UpdateSlaveProfileList(Project project, LadderProgram ladderProgram, Dictionary<FileScope, string> slaveProfiles, Dictionary<DebugLocation, DebugMessage> debugMessages)
        {
            var addressDB = ladderProgram.AddressDB;

            slaveProfiles.Clear();


            // The == here is reference comparison, since the class declares no operator, so only
            // instances holding this exact object are considered.
            var instances = project.InstanceLibrary.AllInstances
                .Where(x => x.Ladder == ladderProgram);

            // Find known-good mappings from devices
            var placeholders = new Dictionary<SlaveProtocol, SortedList<PlaceholderIndex, string>>
            {
                [SlaveProtocol.ECAT] = new(),
                [SlaveProtocol.JALDANIX] = new(),
            };
            // The first instance to map a placeholder wins; a later instance naming a different
            // profile records an error instead. Example: instance A maps placeholder index 0 to X,
            // B maps it to Y, giving "Placeholder 1 mapped to both Y and X". All such errors share
            // one key, so only the last survives.
            foreach (var instance in instances)
                foreach (var protocol in new[] { SlaveProtocol.ECAT, SlaveProtocol.JALDANIX })
                    if (placeholders.TryGetValue(protocol, out var protocolMappings) &&
                        instance.PlaceholderMappings.TryGetValue(protocol, out var protocolSourceMappings)
                        ) {
                        foreach (var (plcIdx, slaveIdx) in protocolSourceMappings)
                        {
                            var profile = project.SlaveLibrary.GetProfile(protocol, slaveIdx);
                            // A slave index with no profile in the library is skipped without a
                            // message.
                            if (profile == null)
                                continue;
                            if (protocolMappings.TryGetValue(plcIdx, out var alreadyMapped))
                            {
                                if (alreadyMapped != profile.Name)
                                    debugMessages[new(ladderProgram)] = Compiler.ERROR($"Ladder {ladderProgram} has conflicting device map between two different instances. All instances must have the same device type at each slot: Placeholder {plcIdx.Index + 1} mapped to both {profile.Name} and {alreadyMapped}");
                                continue;
                            }
                            // Empty profile names are never recorded, so such a placeholder falls
                            // back to the default profile below.
                            if (!string.IsNullOrEmpty(profile.Name))
                                protocolMappings[plcIdx] = profile.Name;
                        }
                    }



            // Track mappings from device to ladder
            foreach (var scope in addressDB.SlaveScopes)
            {
                // Scopes whose type has no slave protocol get no profile.
                if (!scope.Type.GetSlaveProtocol(out var scopeProtocol))
                    continue;
                string profile = null;
                switch (scope.SubType)
                {
                    case ScopeSubType.Absolute:
                        switch (scope.SlaveProtocol)
                        {
                            case SlaveProtocol.JALDANIX:
                                // JALDANIX configs are matched by their address, not by position.
                                if (project.SlaveLibrary.JALDANIXExplicitConfigs.FirstOrDefault(x => x.address == scope.ID) is { Mapped: true } jaldanix)
                                    profile = jaldanix.Profile;
                                break;
                            case SlaveProtocol.ECAT:
                                // ECAT scope IDs are 1-based positions: ID 1 reads ECATConfigs[0],
                                // while ID 0 or an ID past the end yields null and no profile.
                                if (project.SlaveLibrary.ECATConfigs.ElementAtOrDefault(scope.ID - 1) is { Mapped: true } ecat)
                                    profile = ecat.Profile;
                                break;
                        }
                        break;
                    case ScopeSubType.LadderPlaceholder:
                        if (scope.PlaceholderIndex is { } plcIdx && placeholders.TryGetValue(scope.SlaveProtocol, out var placeholderMappings))
                            placeholderMappings.TryGetValue(plcIdx, out profile);
                        // A placeholder with no agreed mapping falls back to a fixed default
                        // profile per protocol; other protocols get none.
                        profile ??= scope.SlaveProtocol switch
                        {
                            SlaveProtocol.JALDANIX => SlaveProfile.Prof3GOCTO.Name,
                            SlaveProtocol.ECAT => SlaveProfile.ProfGX20.Name,
                            _ => null,
                        };
                        break;
                }

                // Names not present in the static profile table are dropped here, which
                // PopulateTagDB relies on.
                if (profile != null && SlaveLibrary.SlaveProfiles.ContainsKey(profile))
                    slaveProfiles[scope] = profile;
            }
        }

        /// <summary>
        /// Clears the tag DB, adds the platform's address tags under the implicit scope, then each
        /// chosen profile's tags under its own scope; names missing from the profile table are
        /// skipped.
        /// </summary>
        private static void PopulateTagDB(Project project, TagDB tagDB, Dictionary<FileScope, string> SlaveProfiles)
        {
            tagDB.Clear();
            foreach (var tag in project.Platform.LadderSpecs.AddressTags)
                tagDB.Add(FileScope.Implicit, tag);
            foreach (var (scope, profile_name) in SlaveProfiles)
            {
                if (!SlaveLibrary.SlaveProfiles.TryGetValue(profile_name, out var profile))
                    continue;
                foreach (var tag in profile.AddressTags)
                    tagDB.Add(scope, tag);
            }
        }

        private static void UpdateAddressMaps(Project project, LadderProgram ladderProgram, Dictionary<FileScope, string> slaveProfiles, Dictionary<SlaveProtocol, byte> placeholderCounts, Dictionary<FileType, Dictionary<byte, byte>> IndexMap, Dictionary<LogicalAddress, PhysicalAddress> logicalToPhysicalMap, Dictionary<DebugLocation, DebugMessage> debugMessages)
        {
            // Update *LADDER FILE DB* static address translations
            // (globals and the few files that don't need a slave instance)
            var addressDB = ladderProgram.AddressDB;
            // Per non-slave file type, groups addresses by original index in sorted order, so the
            // pack-down step can number indices by rank.
            var preloadIndex = new Dictionary<FileType, SortedList<byte, List<LogicalAddress>>>();
            IndexMap.Clear();
            logicalToPhysicalMap.Clear();
            if (project.Platform.LadderSpecs is LadderSpecs ladderSpecs)
            {
                // Sort all file addresses by index 
                foreach (var (type, set) in addressDB.Entries)
                {
                    if (LadderSymbol.SlaveFiles.Contains(type))
                        continue; // skip slave files, they're handled separately, below
                    if (!preloadIndex.TryGetValue(type, out var dict))
                        dict = preloadIndex[type] = new();
                    // The test is on each address's own Type, not the entry key. Global-file
                    // addresses are mapped immediately with their index unchanged; all others wait
                    // for pack-down.
                    foreach (var addr in set)
                        if (LadderSymbol.GlobalFiles.Contains(addr.Type))
                        {
                            // static address - can be compiled right now
                            if (ladderSpecs.AddressMappingFunc(project, addr) is PhysicalAddress staticAddress)
                                logicalToPhysicalMap[addr] = staticAddress;
                        }
                        else
                            // dynamic address, defer compile step until pack-down is done
                            (
                                dict.TryGetValue(addr.Index, out var list) ? list :
                                dict[addr.Index] = new List<LogicalAddress>()
                            ).Add(addr);
                }
                // Assign slave indices in order
                foreach (var (type, indexedAddresses) in preloadIndex)
                    foreach (var (PLCIndex, addresses) in indexedAddresses.Values.Select((x, i) => ((byte)i, x)))
                        foreach (var address in addresses)
                        {
                            if (!IndexMap.TryGetValue(type, out var indexMap))
                                indexMap = IndexMap[type] = new();
                            indexMap[address.Index] = PLCIndex;

                            // Only the index changes; the result is stored under the original
                            // address, so callers resolving the contact's own address still find
                            // it.
                            var packedDown = new LogicalAddress
                            {
                                RawAddress = address.RawAddress,
                                Scope = address.Scope,
                                Type = address.Type,
                                Index = PLCIndex,
                                Attribute = address.Attribute
                            };
                            if (ladderSpecs.AddressMappingFunc(project, packedDown) is PhysicalAddress staticAddress)
                                logicalToPhysicalMap[address] = staticAddress;
                        }
            }

            // Track how many placeholders the ladder needs per device type
            placeholderCounts.Clear();
            // Keeps the maximum ID per protocol; the count is not the number of distinct
            // placeholders.
            foreach (var scope in addressDB.SlavePlaceholders)
                if (scope.Type.GetSlaveProtocol(out var protocol))
                    if (!placeholderCounts.TryGetValue(protocol, out var count) || count < scope.ID)
                        placeholderCounts[protocol] = scope.ID;

            // Dynamic Addresses (Slave Files) and Placeholders let project centralize device maps
            foreach (var fileType in LadderSymbol.SlaveFiles)
                if (addressDB.Entries.TryGetValue(fileType, out var map))
                    foreach (var address in map)
                        if (!address.Scope.IsImplicit)
                        {
                            SlaveProfile device = null;
                            switch (address.Scope.SubType)
                            {
                                case ScopeSubType.Absolute:
                                    device = project.SlaveLibrary.GetProfile(address.Scope.SlaveProtocol, new SlaveAddress(address.Scope.ID));
                                    break;
                                case ScopeSubType.LadderPlaceholder:
                                    // This continue moves on to the next address, skipping it
                                    // without a message.
                                    if (!slaveProfiles.TryGetValue(address.Scope, out var profileName))
                                        continue; // error message will have already been generated for ladder editor
                                    device = project.SlaveLibrary.GetProfile(profileName);
                                    break;
                                default:
                                    // Any subtype other than absolute or placeholder is rejected
                                    // with an error keyed to this address.
                                    debugMessages[new(ladderProgram, address)] = Compiler.ERROR($"Address '{address}' has invalid scope subtype {address.Scope.SubType}, which is not intended for direct use in ladder programs.");
                                    continue;
                            }
                            // A null device, either an unconfigured absolute slot or an unknown
                            // profile name, is reported as an error on this address.
                            if (device == null)
                                debugMessages[new(ladderProgram, address)] = Compiler.ERROR($"Device with scope {address.Scope} is not configured in the device list.");
                            else
                            {
                                // Only JALDANIX and ECAT scopes translate. Any other protocol, or a
                                // missing protocol profile, leaves the address unmapped.
                                var physicalAddress = (address.Scope.SlaveProtocol switch
                                {
                                    SlaveProtocol.JALDANIX => (ProtocolProfile)device.JALDANIXProfile,
                                    SlaveProtocol.ECAT => device.ECATProfile,
                                    _ => null,
                                })?.LogicalToPhysical(project, address);
                                if (physicalAddress != null)
                                    logicalToPhysicalMap[address] = physicalAddress;
                            }
                        }
        }

        /// <summary>
        /// Copies stored comments onto contacts, including those in disabled rungs: NO and NC
        /// contacts take their Source1 comment, Output, TC and Reset contacts their Dest comment.
        /// Without a comment in the DB the contact keeps its current one.
        /// </summary>
        public void AddCommentsFromDB(AddressDB addressDB)
        {
            foreach (var rung in Rungs)
                foreach (var contact in rung.Contacts)
                {
                    if (contact.ContactType is ContactType.NO or ContactType.NC)
                        if (contact.Source1 is LogicalAddress source && addressDB.GetComment(source) is string sourceComment)
                            contact.Comment = sourceComment;
                    if (contact.ContactType is ContactType.Output or ContactType.TC or ContactType.Reset)
                        if (contact.Dest is LogicalAddress dest && addressDB.GetComment(dest) is string destComment)
                            contact.Comment = destComment;
                }
        }

        /// <summary>
        /// Returns the mapped address with a null message; otherwise returns null with the error
        /// recorded for this address during UpdateAddresses, or a generic invalid-address error if
        /// none was recorded.
        /// </summary>
        public PhysicalAddress Resolve(Project project, LogicalAddress address, out DebugMessage? debugMessage)
        {
            if (LogicalToPhysicalMap.TryGetValue(address, out var physicalAddress))
            {
                debugMessage = null;
                return physicalAddress;
            }
            if (DebugMessages.TryGetValue(new DebugLocation(this, address), out var message))
                debugMessage = message;
            else
                debugMessage = Compiler.ERROR($"Address '{address}' is invalid!");
            return null;
        }

        /// <summary>
        /// Sums four units per slot up to the highest used index of each instance file type, so a
        /// highest physical index of 9 adds 40. Index 255 and unresolved addresses add nothing, and
        /// without an active project or platform the result is 0.
        /// </summary>
        public int GetTotalFileRAM()
        {
            var project = FileManager.ActiveProject;
            if (project == null || project.Platform == null)
                return 0;
            int total = 0;
            foreach (var fileType in LadderSymbol.InstanceFiles)
            {
                var highest = AddressDB.GetHighest(fileType);
                if (highest is null)
                    continue;
                var physicalAddress = Resolve(project, highest, out _);
                if (physicalAddress != null && physicalAddress.Index != 255)
                    total += (int)Math.Ceiling((physicalAddress.Index + 1) * 4f);
            }
            return total;
        }

        public void AddRung(Rung rung)
        {
            // Going through the setter renumbers all rungs, including the new last one.
            var rungs = Rungs.ToList();
            rungs.Add(rung);
            Rungs = rungs.ToArray();
        }

        public void InsertRung(int index, Rung rung)
        {
            // Rungs from the insert point onwards are renumbered one higher by the setter.
            var rungs = Rungs.ToList();
            rungs.Insert(index, rung);
            Rungs = rungs.ToArray();
        }

        public void RemoveRung(Rung rung)
        {
            // Removing a rung that isn't present does nothing; otherwise only its first match is
            // removed and the rest are renumbered.
            if (!rungsField.Contains(rung))
                return;
            var rungs = Rungs.ToList();
            rungs.Remove(rung);
            Rungs = rungs.ToArray();
        }

        public LadderProgram Copy(Project project)
        {
            // The copy keeps the same Name, so it compares equal to the original; it is never
            // marked Main.
            var copy = new LadderProgram
            {
                Name = Name,
                AutoRun = AutoRun,
                Description = Description,
                HeaderColor = HeaderColor,
                Main = false
            };
            var rungs = new List<Rung>();
            // Each rung is copied through Rung.Copy instead of being shared with the original.
            foreach (var rung in rungsField)
                rungs.Add(rung.Copy());
            copy.Rungs = rungs.ToArray();
            // Rebuilds the copy's scopes, tags and maps against the given project, since none of
            // those are copied over.
            copy.UpdateAddresses(project);
            return copy;
        }

        public override string ToString() => Name;

        /// <summary>
        /// Hashing, Equals and CompareTo all use Name only, so two programs with the same name are
        /// equal; Equals returns false for null.
        /// </summary>
        public override int GetHashCode() => Name.GetHashCode();
        public bool Equals(LadderProgram obj) => string.Equals(Name, obj?.Name);
        public override bool Equals(object obj) => Equals(obj as LadderProgram);
        public int CompareTo(LadderProgram obj) => Name.CompareTo(obj?.Name);
    }
}
