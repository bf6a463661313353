/*
 * Holds a project's ladder instances: the main instance plus a list of section instances kept in
 * sorted order, together with interlocks, remote devices and remote interlocks. AddInstance,
 * RemoveInstance and RenameInstance keep that list sorted and names unique, then raise
 * InstancesUpdated with a fresh snapshot that puts Main first. Update refreshes addresses and
 * prunes placeholder mappings and remote interlocks that no longer resolve. OnLaddersUpdated and
 * OnLadderNameUpdated follow ladder changes by dropping or re-sorting instances. Compile writes
 * instances, interlocks, remote devices and remote interlocks in that order, padding each table to
 * the platform limits.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using MelsaVio.Device;
using MelsaVio.ViewModel;

namespace MelsaVio.Ladder
{
    public class InstanceLibrary : BaseVM<InstanceLibrary>, IDownloadable, ICompilable<Project>
    {
        /// <summary>
        /// Backing field for MainInst, set through the property setter in the constructor; the
        /// MemberNotNull attribute on the setter is what lets the compiler accept that.
        /// </summary>
        private LadderInstance mainInst;

        protected override InstanceLibrary Derived => this;

        public event Action<IEnumerable<LadderInstance>>? InstancesUpdated;

        public required LadderLibrary LadderLibrary { get; init; }

        public LadderInstance MainInst
        {
            get => mainInst;
            // Every instance assigned here is tied to this library, flagged as main and renamed to
            // Main whatever its name was; it is not placed in the section list.
            [MemberNotNull(nameof(mainInst))]
            set
            {
                value.InstanceLibrary = this;
                value.Main = true;
                value.Name = "Main";

                mainInst = value;
            }
        }

        private readonly List<LadderInstance> _sectionInstances = [];
        /// <summary>
        /// Builds a new array on each read: index 0 is Main and the rest are the section instances
        /// in sorted order, so three sections give four entries. Adding or removing instances later
        /// does not change an array already returned.
        /// </summary>
        public LadderInstance[] AllInstances
        {
            get
            {
                var main = MainInst;
                var instances = _sectionInstances;
                var index = 0;

                var array = new LadderInstance[1 + instances.Count];

                array[index] = main;
                index++;

                instances.CopyTo(array, index);
                index += instances.Count;

                return array;
            }
        }
        public IEnumerable<LadderInstance> SectionInstances
        {
            get => _sectionInstances;
            // Adds each given instance through AddInstance, so existing section instances stay and
            // names may change; the list is not replaced.
            set
            {
                foreach (var inst in value)
                {
                    AddInstance(inst);
                }
            }
        }
        public HashSet<Interlock> Interlocks { get; set; } = [];
        public List<RemoteDevice> RemoteDevices { get; } = [];
        public HashSet<RemoteInterlock> RemoteInterlocks { get; } = [];

        [SetsRequiredMembers]
        public InstanceLibrary(LadderLibrary ladderLibrary)
        {
            LadderLibrary = ladderLibrary;

            MainInst = new LadderInstance()
            {
                InstanceLibrary = this,
                Ladder = LadderLibrary.Main,
                Name = "Main",
                Main = true
            };
        }

        /// <summary>
        /// Searches Main and the section instances by exact, case-sensitive name and gives null
        /// when none matches.
        /// </summary>
        public LadderInstance? this[string name] => AllInstances.FirstOrDefault(inst => inst.Name == name);
        public LadderInstance this[int index] => AllInstances[index];

        /// <summary>
        /// For every instance, refreshes its addresses against the project and drops placeholder
        /// mappings for both slave protocols that no longer resolve; then removes remote interlocks
        /// whose instance has left the library.
        /// </summary>
        public void Update(Project project)
        {
            foreach (var instance in AllInstances)
            {
                instance.UpdateAddresses(project);

                var ladder = instance.Ladder;
                if (ladder != null)
                {
                    // Make sure each Slave Protocol reference is valid
                    foreach (var protocol in new SlaveProtocol[]
                    {
                        SlaveProtocol.JALDANIX,
                        SlaveProtocol.ECAT
                    })
                    {
                        // If the Slave or the Ladder is no longer referenced, remove the mapping:
                        // - placeholder is no longer found in the ladder's slave placeholders
                        // - placholderIndex <= 15 (zero indexed :: 1== +1)
                        // - slaveIndex <= 63 / 127 (zero indexed :: 1== +1)
                        // - slave is no longer mapped / valid
                        bool RemoveFunc(PlaceholderIndex placeholderIndex, SlaveIndex slaveIndex)
                        {
                            // A mapping survives only while the ladder still has a slave
                            // placeholder scope with an equal PlaceholderIndex.
                            if (ladder.AddressDB.SlavePlaceholders.Any(@do => @do.PlaceholderIndex?.Equals(placeholderIndex) == true) == false)
                            {
                                return true;
                            }

                            if (placeholderIndex.IsValid == false || placeholderIndex >= 16)
                            {
                                return true;
                            }

                            if (slaveIndex.IsValid == false)
                            {
                                return true;
                            }

                            switch (protocol)
                            {
                                case SlaveProtocol.JALDANIX:
                                    // JALDANIX slave indices are limited to 0..63. The range is checked
                                    // before the config lookup, so the indexer is never reached
                                    // with an out-of-range index.
                                    if (slaveIndex >= 64 || project.SlaveLibrary.JALDANIXExplicitConfigs[slaveIndex].Mapped == false)
                                    {
                                        return true;
                                    }
                                    break;
                                case SlaveProtocol.ECAT:
                                    // ECAT slave indices are limited to 0..127, also checked
                                    // before the config lookup.
                                    if (slaveIndex >= 128 || project.SlaveLibrary.ECATConfigs[slaveIndex].Mapped == false)
                                    {
                                        return true;
                                    }
                                    break;
                            }

                            return false;
                        }

                        if (instance.PlaceholderMappings.TryGetValue(protocol, out var dict))
                        {
                            // Walks from the end so RemoveAt does not shift entries that are still
                            // to be checked.
                            for (var index = dict.Count - 1; index >= 0; index--)
                            {
                                if (RemoveFunc(dict.Keys[index], dict.Values[index]))
                                {
                                    dict.RemoveAt(index);
                                }
                            }
                        }
                    }
                }
            }

            var references = AllInstances;

            // Update the Remote Interlock Library of dead refs
            foreach (var xlk in RemoteInterlocks.ToArray())
            {
                // The loop runs over a ToArray copy, so removing from RemoteInterlocks here does
                // not disturb it.
                if (!references.Contains(xlk.LadderInstance))
                {
                    RemoteInterlocks.Remove(xlk);
                }
            }
        }

        public void AddInstance(LadderInstance instance)
        {
            // An instance that already belongs to a library is first removed from it, which drops
            // its interlocks there; this applies when that library is this one too.
            instance.InstanceLibrary?.RemoveInstance(instance);
            // Only section instance names are checked, not Main. An empty or duplicate name is
            // replaced: with ladder Pump and Pump-1 taken, the instance becomes Pump-2.
            if (string.IsNullOrEmpty(instance.Name) || _sectionInstances.Any(inst => inst.Name == instance.Name))
            {
                instance.Name = GetFreeName(instance.Ladder.Name);
            }

            // The list stays sorted by LadderInstance's comparison; an instance that compares
            // equal to one already present is not inserted and no event is raised.
            var index = _sectionInstances.BinarySearch(instance);
            if (index < 0)     //  BinarySearch will return the bitwise complement of where the item should be inserted as a negative value
            {
                instance.InstanceLibrary = this;
                _sectionInstances.Insert(~index, instance);
                InstancesUpdated?.Invoke(AllInstances);
            }
        }

        public void RemoveInstance(LadderInstance instance)
        {
            // Interlocks that reference the instance in either slot are dropped first; the ToArray
            // copy lets the set change inside the loop.
            foreach (var xlk in Interlocks.ToArray())
            {
                if (xlk.Instance1 == instance || xlk.Instance2 == instance)
                {
                    Interlocks.Remove(xlk);
                }
            }
            // The event fires even when the instance was not in the section list, as for Main.
            _sectionInstances.Remove(instance);
            InstancesUpdated?.Invoke(AllInstances);
        }

        public bool RenameInstance(LadderInstance instance, string newName)
        {
            // CheckValidName gives a non-empty string when it rejects a name.
            if (string.IsNullOrEmpty(newName) || !string.IsNullOrEmpty(Compiler.Instance.CheckValidName(newName)))
            {
                IDE.NotifyUser(NotifyType.ERROR_MISC, $"Instance name \"{newName}\" is invalid.");
                return false;
            }

            // The lookup includes Main, so no section instance can take Main's name. Renaming to
            // the current name finds the instance itself and returns false without an error.
            var clash = this[newName];
            if (clash != null)
            {
                if (!ReferenceEquals(instance, clash))
                {
                    IDE.NotifyUser(NotifyType.ERROR_MISC, $"Instance with name \"{newName}\" already exists within the project.");
                }
                return false;
            }

            instance.Name = newName;
            // Re-sorting after the name change keeps the list sorted for the BinarySearch in
            // AddInstance.
            _sectionInstances.Sort();
            InstancesUpdated?.Invoke(AllInstances);

            return true;
        }

        /// <summary>
        /// Counts section instances only, without Main, so the result is one less than the
        /// AllInstances index. FindIndex gives -1 for an unknown name, which the byte cast turns
        /// into 255.
        /// </summary>
        public byte GetID(string name) => (byte)_sectionInstances.FindIndex(x => x.Name == name);

        public string GetFreeName(string ladderName)
        {
            // Counts up from 1 until ladderName-ID is unused among section instances: with Pump-1
            // and Pump-3 present the result is Pump-2.
            byte ID = 1;
            while (_sectionInstances.Any(inst => inst.Name == $"{ladderName}-{ID}"))
            {
                ID++;
            }
            return $"{ladderName}-{ID}";
        }

        public void OnLaddersUpdated(IEnumerable<LadderProgram> ladders)
        {
            // Iterates over a copy because RemoveInstance changes the list; Main is never removed
            // here.
            foreach (var instance in _sectionInstances.ToArray())
            {
                if (!ladders.Any(ladder => ladder == instance.Ladder))
                {
                    RemoveInstance(instance);
                }
            }
        }

        public void OnLadderNameUpdated(string oldName, string newName)
        {
            // Re-sorts and raises the event so that the list order and listeners follow the
            // renamed ladder.
            _sectionInstances.Sort();
            InstancesUpdated?.Invoke(AllInstances);
        }

        public DownloadType DownloadType => DownloadType.INST;

        /// <summary>
        /// Output layout: a uint instance count, then MaxInstances config blocks with empty slots
        /// zero-filled; a uint interlock count, then twice MaxInstances blocks padded with 0xFF;
        /// MaxRemoteDevices device blocks, zero-padded and with no count; a uint remote interlock
        /// count, then MaxRemoteInterlocks blocks padded with 0xFF. With MaxInstances 4 and three
        /// instances, the count 3 is followed by three configs and one zero block.
        /// </summary>
        public bool Compile(Project project, BinaryWriter writer)
        {
            // Instance configs are built against FileManager.ActiveProject rather than the project
            // argument, so compiling needs an active project.
            if (FileManager.ActiveProject == null)
            {
                return false;
            }
            var device = project.Platform;
            var specs = device.LadderSpecs;

            var allInstances = AllInstances;

            // Write number of sections
            writer.Write((uint)allInstances.Length);

            var size = Marshal.SizeOf(typeof(InstanceConfig));

            // Write section instance configs
            for (var i = 0U; i < specs.MaxInstances; i++)
            {
                if (i < allInstances.Length)
                {
                    var instance = allInstances[i];
                    // A failed config ends compilation with false; bytes already written stay in
                    // the writer.
                    if (instance.CreateInstanceConfig(FileManager.ActiveProject, out var config) == false)
                    {
                        return false;
                    }
                    writer.Write(FileManager.StructToBytes(config));
                }
                else
                {
                    writer.Write(new byte[size]);
                }
            }

            // Write number of interlocks
            var interlocks = Interlocks.ToArray();
            writer.Write((uint)interlocks.Length);

            // Write interlock configs
            size = Interlock.Size;
            for (var i = 0; i < (specs.MaxInstances * 2U); i++)
            {
                if (i < interlocks.Length)
                {
                    interlocks[i].Compile(project, writer);
                }
                else
                {
                    writer.Write(Enumerable.Repeat((byte)0xFF, size).ToArray());
                }
            }

            // Write remote devices
            size = RemoteDevice.Size;
            for (var i = 0; i < specs.MaxRemoteDevices; i++)
            {
                if (i < RemoteDevices.Count)
                {
                    RemoteDevices[i].Compile(writer);
                }
                else
                {
                    writer.Write(new byte[size]);
                }
            }

            var remoteInterlocks = RemoteInterlocks.ToArray();
            writer.Write((uint)remoteInterlocks.Length);
            size = RemoteInterlock.Size;
            for (var i = 0U; i < specs.MaxRemoteInterlocks; i++)
            {
                if (i < remoteInterlocks.Length)
                {
                    remoteInterlocks[i].Compile(project, writer);
                }
                else
                {
                    writer.Write(Enumerable.Repeat((byte)0xFF, size).ToArray());
                }
            }

            return true;
        }
    }
}
