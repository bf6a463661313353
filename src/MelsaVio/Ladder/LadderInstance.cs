/*
 * Ties a named ladder program to an instance library and keeps that instance's
 * placeholder-to-slave mappings and its init parameter values. It turns the ladder's logical
 * addresses into monitor addresses and builds the per-instance config record. UpdateAddresses
 * fills LogicalToMonitorMap, and Resolve reads that map first, so Resolve gives only index-map
 * results until UpdateAddresses has run. Two interlock structs link a channel of an instance
 * either to a remote device or to another instance, and each writes a four-byte record through
 * Compile. An instance's scope ID is its position in the library's instance array, so reordering
 * that array changes the compiled scopes.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using MelsaVio.Device;
using MelsaVio.Ladder.XML;

namespace MelsaVio.Ladder
{
    /// <summary>
    /// Equality and hashing follow Name only, while ordering compares the ladder name first and
    /// then the instance name.
    /// </summary>
    public class LadderInstance : ViewModel.BaseVM<LadderInstance>, IEquatable<LadderInstance>, IComparable<LadderInstance>
    {
        protected override LadderInstance Derived => this;

        /// <summary>
        /// Scope looks this instance up in the library's AllInstances, so it must be set before
        /// Scope, CreateInstanceConfig or any interlock Compile is used.
        /// </summary>
        public required InstanceLibrary InstanceLibrary { get; set; }

        public bool Main { get; set; }

        /// <summary>
        /// Cleared and rebuilt by UpdateAddresses; Resolve checks it before falling back to the
        /// ladder's index map.
        /// </summary>
        public Dictionary<LogicalAddress, MonitorAddress> LogicalToMonitorMap = [];

        private string name = "";

        /// <summary>
        /// JALDANIX and ECAT are seeded here so that the two placeholder properties below find their
        /// lists.
        /// </summary>
        public Dictionary<SlaveProtocol, SortedList<PlaceholderIndex, SlaveIndex>> PlaceholderMappings { get; } = new()
        {
            { SlaveProtocol.JALDANIX, [] },
            { SlaveProtocol.ECAT, [] }
        };

        /// <summary>
        /// Raw address and value text from XML, parsed and checked only when CreateInstanceConfig
        /// runs.
        /// </summary>
        public List<XMLLadderValue> InitParams { get; set; } = [];

        /// <summary>
        /// Leaves the required members to an object initializer.
        /// </summary>
        public LadderInstance()
        {
        }

        [SetsRequiredMembers]
        public LadderInstance(string name, LadderProgram ladder, InstanceLibrary library)
        {
            this.name = name;
            Ladder = ladder;
            // Registers this instance with the given library.
            library.AddInstance(this);
        }

        /// <summary>
        /// The ID is found with Array.IndexOf, which matches through the Name-based Equals. An
        /// instance missing from the array gives -1, and the byte cast turns that into 255.
        /// </summary>
        public FileScope Scope => new(ScopeType.Instance, ScopeSubType.Absolute, (byte)Array.IndexOf(InstanceLibrary.AllInstances, this));

        /// <summary>
        /// Most members dereference this without a check, although UpdateAddresses and
        /// CreateInstanceConfig test it for null.
        /// </summary>
        public required LadderProgram Ladder { get; set; }

        /// <summary>
        /// A null, empty or unchanged value is ignored, so only a real rename raises the change
        /// notification.
        /// </summary>
        public string Name
        {
            get => name;
            set
            {
                if (!string.IsNullOrEmpty(value) && !value.Equals(name))
                {
                    name = value;
                    Raise(nameof(Name));
                }
            }
        }

        /// <summary>
        /// When the JALDANIX key is missing, the getter returns a new empty list that is not
        /// stored, so entries added to it are lost. The setter stores the list it is given.
        /// </summary>
        public SortedList<PlaceholderIndex, SlaveIndex> JALDANIXPlaceholders
        {
            get
            {
                return PlaceholderMappings.TryGetValue(SlaveProtocol.JALDANIX, out SortedList<PlaceholderIndex, SlaveIndex>? _output) ? _output : [];
            }
            set
            {
                PlaceholderMappings[SlaveProtocol.JALDANIX] = value;
            }
        }

        /// <summary>
        /// Works like JALDANIXPlaceholders, but for the ECAT key.
        /// </summary>
        public SortedList<PlaceholderIndex, SlaveIndex> ECATPlaceholders
        {
            get
            {
                return PlaceholderMappings.TryGetValue(SlaveProtocol.ECAT, out SortedList<PlaceholderIndex, SlaveIndex>? _output) ? _output : [];
            }
            set
            {
                PlaceholderMappings[SlaveProtocol.ECAT] = value;
            }
        }

        /// <summary>
        /// Builds a text listing in two parts: first each distinct slave placeholder scope used in
        /// the ladder's logical-to-physical map, then one line per placeholder mapping in
        /// PlaceholderMappings. For example, a JALDANIX placeholder whose DisplayNumber is 2,
        /// mapped to slave 0 whose config address is 5, gives "V(2) = JALDANIX 5".
        /// </summary>
        public string GetSlavemapString(SlaveLibrary slaveLibrary)
        {
            string retVal = "";
            // The HashSet keeps each scope once, however many addresses share it.
            HashSet<FileScope> scopes = new(Ladder.LogicalToPhysicalMap.Keys.Where(x => x.Scope.SubType == ScopeSubType.LadderPlaceholder && x.Scope.IsSlaveScope).Select((x) => x.Scope));
            foreach (FileScope scope in scopes)
            {
                retVal += $"{scope}\n";
            }
            // ASI lines appear only if ASI keys have been added, because the dictionary seeds only
            // JALDANIX and ECAT.
            foreach ((SlaveProtocol protocol, SortedList<PlaceholderIndex, SlaveIndex> mapping) in PlaceholderMappings)
            {
                foreach ((PlaceholderIndex placeholder, SlaveIndex id) in mapping)
                {
                    switch (protocol)
                    {
                        case SlaveProtocol.JALDANIX:
                            // A JALDANIX entry is left out when there is no slave library, the id is
                            // invalid, or the id is past the end of the configs.
                            XMLVSIConfig[]? configs = slaveLibrary?.JALDANIXExplicitConfigs;
                            if (configs != null)
                            {
                                if(id.IsValid && (int)id < configs.Length)
                                {
                                    byte address = configs[(int)id].address;
                                    retVal += $"V({placeholder.DisplayNumber}) = JALDANIX {address}\n";
                                }
                            }
                            break;

                        case SlaveProtocol.ASIStandard:
                        case SlaveProtocol.ASIExtended:
                            // The slave index goes through int to byte before
                            // ASIUtility.GetAddress formats it.
                            retVal += $"A({placeholder.DisplayNumber}) = ASI {ASIUtility.GetAddress((byte)(int)id)}\n";
                            break;

                        case SlaveProtocol.ECAT:
                            retVal += $"E({placeholder.DisplayNumber}) = ECAT {id.ToECATAddress()}\n";
                            break;
                    }
                }
            }
            return retVal;
        }

        public int Position { get; set; }

        /// <summary>
        /// Walks every contact of every rung and maps Source1, Source2 and Dest when each is a
        /// LogicalAddress, plus every range address.
        /// </summary>
        public void UpdateAddresses(Project project)
        {
            // The map is cleared before the null check, so a missing ladder leaves it empty
            // instead of stale.
            LogicalToMonitorMap.Clear();

            if (Ladder == null)
                return;

            foreach (Rung rung in Ladder.Rungs)
            {
                foreach (Contact curContact in rung.Contacts)
                {
                    if (curContact.Source1 is LogicalAddress source1)
                    {
                        AddLogicalToMonitorMapping(project, source1);
                    }
                    if (curContact.Source2 is LogicalAddress source2)
                    {
                        AddLogicalToMonitorMapping(project, source2);
                    }
                    if (curContact.Dest is LogicalAddress dest)
                    {
                        AddLogicalToMonitorMapping(project, dest);
                    }
                    foreach (var rangeAddress in curContact.RangeAddresses)
                    {
                        AddLogicalToMonitorMapping(project, rangeAddress);
                    }
                }
            }
        }

        /// <summary>
        /// Adds nothing for an address missing from the ladder's logical-to-physical map. Global
        /// files copy the physical address as it is, and implicit-scope data takes this instance's
        /// Scope. Slave scopes go through the slave profile. An address that fits none of these, or
        /// whose slave lookup fails, gets no entry. A repeated address overwrites its earlier
        /// entry.
        /// </summary>
        public void AddLogicalToMonitorMapping(Project project, LogicalAddress logicalAddress)
        {
            if (!Ladder.LogicalToPhysicalMap.TryGetValue(logicalAddress, out PhysicalAddress? physicalAddress))
                return;

            if (LadderSymbol.GlobalFiles.Contains(logicalAddress.Type))
            {
                //Globals are already a global address so don't need any extra work to resolve
                LogicalToMonitorMap[logicalAddress] = new()
                {
                    Scope = physicalAddress.Scope,
                    Type = physicalAddress.Type,
                    Index = physicalAddress.Index,
                };
            }       
            else if (logicalAddress.Scope.IsImplicit)
            {
                //Instance data
                //Dynamic but this doesn't resolve slot configuration changes
                LogicalToMonitorMap[logicalAddress] = new()
                {
                    Scope = this.Scope,
                    Type = physicalAddress.Type,
                    Index = physicalAddress.Index,
                };
            }   
            else if (logicalAddress.Scope.IsSlaveScope)
            {
                FileScope slaveScope = logicalAddress.Scope;
                SlaveIndex? slaveIndex = null;
                // For a placeholder scope, the scope ID is the placeholder number, which is looked
                // up in this instance's mapping for that protocol.
                if (slaveScope.SubType == ScopeSubType.LadderPlaceholder)
                {
                    if (PlaceholderMappings.TryGetValue(slaveScope.SlaveProtocol, out SortedList<PlaceholderIndex, SlaveIndex>? placeholderToSlave))
                    {
                        if (placeholderToSlave.TryGetValue(new(slaveScope.ID), out SlaveIndex sIndex))
                        {
                            slaveIndex = sIndex;
                        }
                    }
                }
                else if (slaveScope.SubType == ScopeSubType.FirmwareSlot)
                {
                    // For a firmware slot scope, the ID already names the slave.
                    slaveIndex = new(slaveScope.ID);
                }

                if(slaveIndex != null)
                {
                    SlaveProfile? profile = project.SlaveLibrary.GetProfile(slaveScope.SlaveProtocol, slaveIndex.Value);
                    if(profile != null)
                    {
                        // The scope is rebuilt as a firmware slot holding the resolved slave
                        // index, so the profile resolves a real slot and not a placeholder.
                        slaveScope = new(slaveScope.Type, ScopeSubType.FirmwareSlot, (byte)(int)slaveIndex.Value);
                        //Slave then lookup regular slave address
                        if (profile.ProtocolProfiles.TryGetValue(logicalAddress.Scope.SlaveProtocol, out ProtocolProfile? firmwareProfile))
                        {
                            PhysicalAddress? physicalAddress1 = firmwareProfile.LogicalToPhysical(project, slaveScope, logicalAddress.Type, logicalAddress.Index, logicalAddress.Attribute, logicalAddress.Bitmask);
                            if(physicalAddress1 != null)
                            {
                                LogicalToMonitorMap[logicalAddress] = new()
                                {
                                    Scope = physicalAddress1.Scope,
                                    Type = physicalAddress1.Type,
                                    Index = physicalAddress1.Index,
                                };
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the entry from LogicalToMonitorMap when there is one. Otherwise it uses the
        /// ladder's IndexMap and keeps the address's scope and type but puts in the mapped index.
        /// For example, index 3 mapped to 7 gives index 7. Null means neither source knows the
        /// address.
        /// </summary>
        public MonitorAddress? Resolve(LogicalAddress address)
        {
            if (LogicalToMonitorMap.TryGetValue(address, out MonitorAddress value))
                return value;

            if (Ladder.IndexMap.TryGetValue(address.Type, out Dictionary<byte, byte>? fileMap))
            {
                if (fileMap.TryGetValue(address.Index, out byte value1))
                {
                    return new MonitorAddress
                    {
                        Scope = address.Scope,
                        Type = address.Type,
                        Index = value1,
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// instanceConfig is always assigned, even when false is returned. False follows a user
        /// message when the ladder is not in the library or any init parameter fails to resolve or
        /// parse.
        /// </summary>
        public bool CreateInstanceConfig(Project project, out InstanceConfig instanceConfig)
        {
            instanceConfig = new()
            {
                binaryID = project.LadderLibrary.GetID(Ladder.Name),
            };

            // GetID signals an unknown ladder name with byte.MaxValue.
            if (instanceConfig.binaryID == byte.MaxValue)
            {
                MessageBox.Show($"Ladder Program {Ladder.Name} not found for conveyor section {Name}.\nTry reassigning the ladder in the Conveyor Layout window.");
                return false;
            }

            var initparams = instanceConfig.initParams;

            int initParamCount = 0;
            // Parameters past MaxInstParams are skipped without a message.
            for (int i = 0; i < InitParams.Count && initParamCount < project.Platform.LadderSpecs.MaxInstParams; i++)
            {
                XMLLadderValue param = InitParams[i];
                // A parameter must parse against the ladder's tag database, resolve to a physical
                // address, and be of an instance file type. Failing any of these aborts the whole
                // config.
                if (!LogicalAddress.TryParse(param.Address, Ladder?.TagDB, out LogicalAddress logical, out DebugMessage? errmsg) || Ladder?.Resolve(project, logical, out errmsg) is not { } physical || !LadderSymbol.InstanceFiles.Contains(logical.Type))
                {
                    IDE.NotifyUser(NotifyType.ERROR_MISC, "Invalid Parameter Initialization\n\nOnly valid Instance files found within the ladder program can be used for instance Init Params.\n\nInstance: " + Name + "\nAddress: " + param.Address);
                    return false;
                }

                // The value is parsed with the invariant number format, then with the current culture's.
                if (double.TryParse(param.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double val) || double.TryParse(param.Value, out val))
                {
                    // Each value carries this instance's scope ID, so the value is tied to this
                    // instance.
                    initparams[initParamCount++] = new LadderValue(Scope.ID, physical, val);
                }
                else
                {
                    MessageBox.Show("Failed to parse initparam " + param.Value + " as a valid number");
                    return false;
                }
            }

            instanceConfig.initParamCount = (byte)initParamCount;

            // The array is a reference, so writes through this local fill the config's own
            // slaveMappings.
            byte[] slaveMappings = instanceConfig.slaveMappings;
            int slaveMappingIndex = 0;
            // The order is fixed: the JALDANIX block comes first and the ECAT block follows it with no
            // gap.
            foreach (SlaveProtocol protocol in new SlaveProtocol[] { SlaveProtocol.JALDANIX, SlaveProtocol.ECAT })
            {
                // A protocol is skipped unless this instance has a mapping for it and the ladder
                // records a placeholder count for it.
                if (PlaceholderMappings.TryGetValue(protocol, out SortedList<PlaceholderIndex, SlaveIndex>? mapping) && Ladder != null && Ladder.PlaceholderCounts.TryGetValue(protocol, out byte count))
                {
                    // The stored count is treated as the highest placeholder index, so one more
                    // slot is written. For example, a JALDANIX value of 2 fills slots 0 to 2, and
                    // ECAT then starts at slot 3.
                    count++;
                    for (int i = 0; i < count; i++)
                    {
                        int j = i + slaveMappingIndex;
                        // Slots that would fall past the fixed array length are dropped.
                        if (j >= slaveMappings.Length) break;
                        PlaceholderIndex placeholder = new(i);
                        if (!mapping.TryGetValue(placeholder, out SlaveIndex id))
                        {
                            // An unassigned placeholder is marked with byte.MaxValue.
                            slaveMappings[j] = byte.MaxValue;
                        }
                        else
                        {
                            FileScope scope = new(protocol, ScopeSubType.FirmwareSlot, (byte)(int)id);
                            // The firmware slot scope is resolved and lowered by 64 before being
                            // stored; for example, a resolved value of 70 is stored as 6.
                            slaveMappings[j] = (byte)(project.Platform.LadderSpecs.ResolveScope(scope) - 64);
                        }
                    }

                    slaveMappingIndex += count;
                }
            }

            // All slots after the last protocol block, including every slot when no protocol
            // qualified, are set to byte.MaxValue.
            for (int i = slaveMappingIndex; i < slaveMappings.Length; i++)
            {
                slaveMappings[i] = byte.MaxValue;
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Name is never null, because its field starts empty and the setter rejects null, so
            // this call cannot throw.
            return Name.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }

        public bool Equals(LadderInstance? other)
        {
            // A null other compares Name with null and gives false.
            return Name.Equals(other?.Name);
        }

        public int CompareTo(LadderInstance? other)
        {
            // A null other compares against a null string, which places this instance after it.
            var compare = Ladder.Name.CompareTo(other?.Ladder.Name);
            if (compare == 0)
                return Name.CompareTo(other?.Name);
            return compare;
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as LadderInstance);
        }
    }

    /// <summary>
    /// Links a channel of a local instance to a channel on a remote device and compiles to a
    /// four-byte record. The record holds the instance scope, the device's index in the library,
    /// the translated local channel and the remote channel.
    /// </summary>
    public readonly struct RemoteInterlock : ICompilable<Project>
    {
        public required LadderInstance LadderInstance { get; init; }
        public required RemoteDevice RemoteDevice { get; init; }
        public byte ChannelLocal { get; init; }
        public byte ChannelRemote { get; init; }

        public RemoteInterlock()
        {
        }

        [SetsRequiredMembers]
        public RemoteInterlock(LadderInstance instance, RemoteDevice remoteDevice, byte localChannel, byte remoteChannel)
        {
            LadderInstance = instance;
            RemoteDevice = remoteDevice;
            ChannelLocal = localChannel;
            ChannelRemote = remoteChannel;
        }

        /// <summary>
        /// Channels are left out of the hash. Equal values share the same instance and device
        /// references, so their hashes still match.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(LadderInstance, RemoteDevice);

        public override bool Equals(object? obj)
        {
            if (obj is RemoteInterlock remoteInterlock)
            {
                return Equals(remoteInterlock);
            }
            return false;
        }

        public bool Equals(RemoteInterlock interlock)
        {
            // Equality requires the same object references, not the Name-based equality of the
            // instances, and both channels must match.
            return ReferenceEquals(LadderInstance, interlock.LadderInstance) && ChannelLocal == interlock.ChannelLocal && ReferenceEquals(RemoteDevice, interlock.RemoteDevice) && ChannelRemote == interlock.ChannelRemote;
        }

        public static int Size => 4;

        public bool Compile(Project project, BinaryWriter writer)
        {
            int remoteIndex = project.InstanceLibrary.RemoteDevices.IndexOf(RemoteDevice);
            // Nothing is written when the device is not in the library's remote device list, and
            // false is returned.
            if (remoteIndex < 0) return false;
            writer.Write(project.Platform.LadderSpecs.ResolveScope(LadderInstance.Scope));
            writer.Write((byte)remoteIndex);
            // The local channel is translated through the ladder's XLK index map. A channel that
            // is not mapped is written as byte.MaxValue.
            if (!LadderInstance.Ladder.IndexMap.TryGetValue(FileType.XLK, out var cmap) || !cmap.TryGetValue(ChannelLocal, out byte newChannel))
            {
                writer.Write(byte.MaxValue);
            }
            else
            {
                writer.Write(newChannel);
            }
            // The remote channel is written without any translation.
            writer.Write(ChannelRemote);
            return true;
        }

        /// <summary>
        /// Delegates to the reference-and-channel Equals.
        /// </summary>
        public static bool operator ==(RemoteInterlock left, RemoteInterlock right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(RemoteInterlock left, RemoteInterlock right)
        {
            return !(left == right);
        }

    }

    /// <summary>
    /// Links a channel of one local instance to a channel of another and compiles to a four-byte
    /// record.
    /// </summary>
    public readonly struct Interlock : ICompilable<Project>, IEquatable<Interlock>
    {
        public static int Size => 4;

        public required LadderInstance Instance1 { get; init; }
        public required LadderInstance Instance2 { get; init; }
        public required byte Channel1 { get; init; }
        public required byte Channel2 { get; init; }

        /// <summary>
        /// Reads the instance's live Name on each call.
        /// </summary>
        public string Name1 => Instance1.Name;
        public string Name2 => Instance2.Name;

        public Interlock()
        {
        }

        [SetsRequiredMembers]
        public Interlock(LadderInstance instance1, LadderInstance instance2, byte channel1, byte channel2)
        {
            Instance1 = instance1;
            Instance2 = instance2;
            Channel1 = channel1;
            Channel2 = channel2;
        }

        // Equality can hold through any single shared endpoint in either orientation, so no
        // field-based hash stays consistent with it.
        public override int GetHashCode() => 0;

        public override bool Equals(object? obj)
        {
            if (obj is Interlock interlock)
            {
                return Equals(interlock);
            }
            return false;
        }

        /// <summary>
        /// True when any endpoint, meaning an instance reference with its channel, matches on the
        /// same side or crossed. For example, A/1 with B/2 equals C/5 with A/1, because the first
        /// Instance1 and Channel1 match the second Instance2 and Channel2.
        /// </summary>
        public bool Equals(Interlock interlock)
        {
            return  (ReferenceEquals(Instance1, interlock.Instance1) && Channel1 == interlock.Channel1) ||
                    (ReferenceEquals(Instance2, interlock.Instance2) && Channel2 == interlock.Channel2) ||
                    (ReferenceEquals(Instance1, interlock.Instance2) && Channel1 == interlock.Channel2) ||
                    (ReferenceEquals(Instance2, interlock.Instance1) && Channel2 == interlock.Channel1);
        }

        /// <summary>
        /// The record holds the two instance scopes, then each channel translated through its own
        /// ladder's XLK map. Untranslated channels become byte.MaxValue. This always returns true.
        /// </summary>
        public bool Compile(Project project, BinaryWriter writer)
        {
            writer.Write(project.Platform.LadderSpecs.ResolveScope(Instance1.Scope));
            writer.Write(project.Platform.LadderSpecs.ResolveScope(Instance2.Scope));

            if (!Instance1.Ladder.IndexMap.TryGetValue(FileType.XLK, out var cmap1) || !cmap1.TryGetValue(Channel1, out var newch1))
            {
                writer.Write(byte.MaxValue);
            }
            else
            {
                writer.Write(newch1);
            }

            if (!Instance2.Ladder.IndexMap.TryGetValue(FileType.XLK, out var cmap2) || !cmap2.TryGetValue(Channel2, out var newch2))
            {
                writer.Write(byte.MaxValue);
            }
            else
            {
                writer.Write(newch2);
            }
            return true;
        }

        /// <summary>
        /// So == is also the shared-endpoint test and not a field-by-field comparison.
        /// </summary>
        public static bool operator ==(Interlock left, Interlock right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Interlock left, Interlock right)
        {
            return !(left == right);
        }
    }       
}
