/*
 * Keeps the project's ladder instances, a single main instance plus a list sorted by ladder name
 * then instance name, together with the interlocks that pair two instances, and turns them into a
 * binary download block and an XML project form. InstanceLibrary owns the list, so adding,
 * renaming and ladder changes go through it to keep names unique and order sorted, and it raises
 * an event after each change. An instance's scope number is its index in AllInstances, with main
 * first, and Resolve uses that scope to rewrite implicit addresses, caching each result.
 * Interlocks are saved by instance name and tied back to instance objects by name when added, so
 * instances must be loaded before them. The remaining types are plain serializable shapes: a
 * packed status flag reader and the shape and text layout data for ladder commands.
 */
using Device;
using Studio;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Ladder.XML;
using static Device.Platform;
using System.Drawing.Design;
using Ladder;
using System.ComponentModel;

/* Instance Library Class
 * 
 * Manages the contents of IO instances that are each built from a LadderProgram
 * 
 */

public class InstanceLibrary : IDownloadable, ICompilable
{
    /// <summary>
    /// Handlers receive the internal sorted list itself, which excludes the main instance, after
    /// each add, remove, rename or re-sort.
    /// </summary>
    public event Action<IEnumerable<LadderInstance>> InstancesUpdated;
    /// <summary>
    /// Handlers receive the live interlock set after each add or remove.
    /// </summary>
    public event Action<IEnumerable<Interlock>> InterlocksUpdated;

    public LadderInstance MainInst
    {
        get { return mainInst; }
        // A null value is ignored and the current main instance stays; any accepted value is
        // forced to the name "Main" and flagged as main, whatever it carried before.
        set
        {
            if (value != null)
            {
                value.library = this;
                value.Main = true;
                value.Name = "Main";
                mainInst = value;
            }
        }
    }
    /// <summary>
    /// Main always sits at index 0, followed by the sorted list, so index N here is the scope
    /// number that instance gets from LadderInstance.Scope.
    /// </summary>
    public LadderInstance[] AllInstances
    {
        get
        {
            var result = new List<LadderInstance>(1 + instances.Count) { MainInst };
            result.AddRange(instances);
            return result.ToArray();
        }
    }
    /// <summary>
    /// The setter appends each element through AddInstance instead of replacing the list, so
    /// clashing names are renamed and sorted order is kept; null is ignored.
    /// </summary>
    public LadderInstance[] Instances
    {
        get { return instances.ToArray(); }
        [param: System.Diagnostics.CodeAnalysis.AllowNull]
        set
        {
            if (value != null)
            {
                for (int i = 0; i < value.Length; i++)
                    AddInstance(value[i]);
            }
        }
    }

    /// <summary>
    /// Created without a library; the constructor attaches it.
    /// </summary>
    private LadderInstance mainInst = new LadderInstance { LadderName = "Main", Name = "Main", Main = true };
    private List<LadderInstance> instances = new List<LadderInstance>();
    private HashSet<Interlock> interlocks = new HashSet<Interlock>();

    public InstanceLibrary()
    {
        mainInst.library = this;
    }

    /// <summary>
    /// Searches main as well as the list and returns the first match, or null when no instance has
    /// that name.
    /// </summary>
    public LadderInstance this[string name]
    {
        get { return AllInstances.FirstOrDefault(inst => inst.Name == name); }
    }
    /// <summary>
    /// Index 0 is main; an index past the end throws as any array access would.
    /// </summary>
    public LadderInstance this[int index]
    {
        get { return AllInstances[index]; }
    }
    /// <summary>
    /// Detaches the instance from its current library first, which also drops every interlock that
    /// referred to it; when that library is this one, the instance is removed and then re-added
    /// here.
    /// </summary>
    public void AddInstance(LadderInstance instance)
    {
        instance.library?.RemoveInstance(instance);
        // Only the non-main list is checked for a clash; an empty or clashing name is replaced, so
        // a second instance of ladder "Pump" becomes "Pump 0" or the next free number.
        if (string.IsNullOrEmpty(instance.Name) || instances.Any(inst => inst.Name == instance.Name))
            instance.Name = GetFreeName(instance.LadderName);
        // BinarySearch relies on the list already being sorted by CompareTo; a negative result is
        // the complement of the insertion point that keeps it sorted, for example -3 becomes index
        // 2.
        var index = instances.BinarySearch(instance);
        if (index < 0)
        {
            instance.library = this;
            instances.Insert(~index, instance);
            InstancesUpdated?.Invoke(instances);
        }
    }
    /// <summary>
    /// Interlocks pointing at the instance are removed first, iterating over a copy because
    /// RemoveInterlock changes the set; the event fires even if the instance was not in the list.
    /// </summary>
    public void RemoveInstance(LadderInstance instance)
    {
        foreach (var il in interlocks.ToArray())
            if (il.Instance1 == instance || il.Instance2 == instance)
                RemoveInterlock(il);
        instances.Remove(instance);
        InstancesUpdated?.Invoke(instances);
    }
    /// <summary>
    /// Rejects empty names and any name the compiler's name check flags, then any name already used
    /// by an instance, main included.
    /// </summary>
    public bool RenameInstance(LadderInstance instance, string newName)
    {
        if (string.IsNullOrEmpty(newName)
            || !string.IsNullOrEmpty(Ladder.Compiler.Instance.CheckValidName(newName)))
        {
            IDE.NotifyUser(NotifyType.ERROR_MISC, "Instance name \"" + newName + "\" is invalid.");
            return false;
        }
        var instByName = this[newName];
        if (instByName != null)
        {
            // Renaming an instance to its own current name returns false without a message.
            if (instance != instByName)
                IDE.NotifyUser(NotifyType.ERROR_MISC, "Instance with name \"" + newName + "\" already exists within the project.");
            return false;
        }
        instance.Name = newName;
        // Sorting again is needed because CompareTo uses Name, and AddInstance's BinarySearch
        // depends on sorted order.
        instances.Sort();
        InstancesUpdated?.Invoke(instances);
        return true;
    }
    /// <summary>
    /// The index is into the non-main list, so it is one less than the instance's scope number; a
    /// missing name gives -1, which casts to 255.
    /// </summary>
    public byte GetID(string name)
    {
        return (byte)instances.FindIndex(x => x.Name == name);
    }
    /// <summary>
    /// Tries "&lt;ladder&gt; 0", "&lt;ladder&gt; 1" and so on until no non-main instance uses the
    /// name; for ladder "Valve" with "Valve 0" and "Valve 1" taken this returns "Valve 2".
    /// </summary>
    public string GetFreeName(string ladderName)
    {
        byte ID = 0;
        while (instances.Any(inst => inst.Name == $"{ladderName} {ID}"))
            ID++;
        return $"{ladderName} {ID}";
    }
    /// <summary>
    /// Drops each non-main instance whose ladder name no longer appears, looping over a copy
    /// because RemoveInstance edits the list; main is never removed here.
    /// </summary>
    public void OnLaddersUpdated(IEnumerable<LadderProgram> ladders)
    {
        foreach (var instance in instances.ToArray())
        {
            if (!ladders.Any(ladder => ladder.Name.Equals(instance.LadderName)))
                RemoveInstance(instance);
        }
    }
    /// <summary>
    /// Points instances of a renamed ladder at the new name, then re-sorts because ladder name is
    /// the primary sort key; the event fires even when nothing matched.
    /// </summary>
    public void OnLadderNameUpdated(string oldName, string newName)
    {
        foreach (var instance in instances)
        {
            if (instance.LadderName.Equals(oldName))
                instance.LadderName = newName;
        }
        instances.Sort();
        InstancesUpdated?.Invoke(instances);
    }

    /// <summary>
    /// Like Instances, the setter appends each element through AddInterlock and ignores null.
    /// </summary>
    public Interlock[] Interlocks
    {
        get { return interlocks.ToArray(); }
        set
        {
            if (value != null)
            {
                foreach (Interlock intlock in value)
                    AddInterlock(intlock);
            }
        }
    }
    /// <summary>
    /// Names are resolved against all instances, main included, before the set is touched, because
    /// Interlock equality compares these instance references; if either name does not resolve, the
    /// interlock is dropped without notice.
    /// </summary>
    public void AddInterlock(Interlock interlock)
    {
        interlock.Instance1 = this[interlock.Name1];
        interlock.Instance2 = this[interlock.Name2];
        if (interlock.Instance1 != null && interlock.Instance2 != null)
        { // Only valid interlocks should be added
            // Remove first so update is explicit
            interlocks.Remove(interlock);
            // HashSet.Add keeps an existing equal element, so without the removal a new interlock
            // on the same pair with different channels would be discarded.
            interlocks.Add(interlock);
            InterlocksUpdated?.Invoke(interlocks);
        }
    }
    public void RemoveInterlock(Interlock interlock)
    {
        interlocks.Remove(interlock);
        InterlocksUpdated?.Invoke(interlocks);
    }

    public DownloadType DownloadType => DownloadType.INST; 
    /// <summary>
    /// Writes a fixed-size block: instance count, then exactly maxInstances InstanceConfig slots,
    /// then interlock count, then twice maxInstances slots of Interlock.size bytes. Unused slots
    /// and instances whose config fails are written as zero bytes, so the block length does not
    /// change; with maxInstances 8 and three instances, three configs are followed by five zeroed
    /// slots. Without an active project nothing is written and false is returned.
    /// </summary>
    public bool Compile(BinaryWriter writer)
    {
        if (FileManager.ActiveProject == null)
            return false;

        var instances = AllInstances;
        // The count is the full AllInstances length, main included, even when some of those slots
        // end up zero-filled.
        writer.Write((uint)instances.Length);
        var maxInst = (int)Platform.Current.SyncedProperties.maxInstances;
        // Marshal.SizeOf gives the unmanaged size of the struct, which is the length of each
        // zeroed slot.
        var size = Marshal.SizeOf(typeof(InstanceConfig));
        for (int i = 0; i < maxInst; i++)
        {
            if (i < instances.Length && instances[i].CreateInstanceConfig(FileManager.ActiveProject, out var instConfig))
                writer.Write(FileManager.StructToBytes(instConfig));
            else
                writer.Write(new byte[size]);
        }

        writer.Write((uint)Interlocks.Length);
        size = Interlock.size;
        for (int i = 0; i < maxInst * 2; i++)
        {
            if (i < Interlocks.Length)
                Interlocks[i].Compile(writer);
            else
                writer.Write(new byte[size]);
        }

        return true;
    }
}
public class XMLInstanceLibrary : IXMLFormat<InstanceLibrary>
{
    public XMLInstanceLibrary() { }
    public XMLInstanceLibrary(InstanceLibrary instanceLibrary) { ConvertToXML(instanceLibrary); }

    [XmlElement("MainInst")]
    public XMLLadderInstance MainInst { get; set; }
    [XmlArray("Instances"), XmlArrayItem(ElementName = "Inst")]
    public XMLLadderInstance[] Instances { get; set; }
    [XmlArray("Interlocks"), XmlArrayItem(ElementName = "XLK")]
    public XMLInterlock[] Interlocks { get; set; }


    /// <summary>
    /// Order matters: main and the instances are added before interlocks, because AddInterlock
    /// finds its two instances by name in the library being built. Entries that fail to convert are
    /// skipped, and the method returns true in every case.
    /// </summary>
    public bool ConvertFromXML([System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out InstanceLibrary obj)
    {
        obj = new InstanceLibrary();

        if (MainInst != null && MainInst.ConvertFromXML(out var mainInst))
            obj.MainInst = mainInst;

        if (Instances != null)
        {
            foreach (var xmlInst in Instances)
            {
                if (xmlInst.ConvertFromXML(out var Inst))
                    obj.AddInstance(Inst);
            }
        }

        if (Interlocks != null)
        {
            foreach (var xmlInt in Interlocks)
            {
                if (xmlInt.ConvertFromXML(out var Int))
                    obj.AddInterlock(Int);
            }
        }

        return true;
    }
    /// <summary>
    /// Interlock names come from Name1 and Name2, which read the live instance names, so instances
    /// renamed since loading are saved under their new names.
    /// </summary>
    public bool ConvertToXML(InstanceLibrary obj)
    {
        MainInst = new XMLLadderInstance(obj.MainInst);
        Interlocks = obj.Interlocks.Select(x => new XMLInterlock(x)).ToArray();
        Instances = obj.Instances.Select(x => new XMLLadderInstance(x)).ToArray();

        return true;
    }
}

/// <summary>
/// Equality and hashing use Name alone while ordering uses ladder name then name; the library keeps
/// names unique, so both agree on which instances are the same.
/// </summary>
public class LadderInstance : IEquatable<LadderInstance>, IComparable<LadderInstance>
{
    public event Action InstanceUpdated;

    /* the active project's InstLibrary */
    public InstanceLibrary library;

    // Maps local addresses to a profile on a slave device
    public Dictionary<FileAddress, FileAddress> AddressMap = new Dictionary<FileAddress, FileAddress>();

    public bool Main { get; set; }
    /// <summary>
    /// Each entry holds an address string and a value string; they are parsed only when
    /// CreateInstanceConfig builds the download.
    /// </summary>
    public List<XMLLadderValue> InitParams { get; set; } = new List<XMLLadderValue>();

    /// <summary>
    /// Without a library the scope is implicit; otherwise it is the position in AllInstances cast
    /// to byte, so main is 0 and an instance missing from the library gets -1 cast to 255.
    /// </summary>
    public FileScope Scope => library == null ? FileScope.Implicit : new FileScope(ScopeType.INST, (byte)Array.IndexOf(library.AllInstances, this));

    private string ladder = "";
    /// <summary>
    /// Null, empty or unchanged values are ignored, so the event fires only on a real change; the
    /// setter does not re-sort the library, which OnLadderNameUpdated does.
    /// </summary>
    public string LadderName
    {
        get { return ladder; }
        [param: System.Diagnostics.CodeAnalysis.AllowNull]
        set { if (!string.IsNullOrEmpty(value) && !value.Equals(ladder)) { ladder = value; InstanceUpdated?.Invoke(); } }
    }
    /// <summary>
    /// Looked up by name in the active project on each read; null with no project open or no
    /// matching ladder.
    /// </summary>
    public LadderProgram Ladder => FileManager.ActiveProject?.LadderLibrary[LadderName];

    private string name = "";
    /// <summary>
    /// Same guard as LadderName; setting it directly skips the uniqueness check and re-sort that
    /// RenameInstance performs.
    /// </summary>
    public string Name
    {
        get { return name; }
        [param: System.Diagnostics.CodeAnalysis.AllowNull]
        set { if (!string.IsNullOrEmpty(value) && !value.Equals(name)) { name = value; InstanceUpdated?.Invoke(); } }
    }
    /// <summary>
    /// Fixed at 16 slots; slots never set stay null.
    /// </summary>
    private XMLSlaveID[] slaveMappings = new XMLSlaveID[16];
    public XMLSlaveID[] SlaveMappings
    {
        get { return slaveMappings; }
        // Copies into the existing 16 slots instead of taking the array, so a longer input is cut
        // to 16 and a shorter one leaves later slots as they were.
        [param: System.Diagnostics.CodeAnalysis.AllowNull]
        set { if (value != null) Array.Copy(value, slaveMappings, Math.Min(value.Length, slaveMappings.Length)); }
    }
    private int position;
    /// <summary>
    /// Unlike Name, the event fires on every set, even when the value is unchanged.
    /// </summary>
    public int Position
    {
        get { return position; }
        set { position = value; InstanceUpdated?.Invoke(); }
    }

    public LadderInstance() { }
    /// <summary>
    /// Fields are set directly so no InstanceUpdated fires; AddInstance may still rename the
    /// instance if its name is already taken in that library.
    /// </summary>
    public LadderInstance(string name, LadderProgram ladder, InstanceLibrary library)
    {
        this.name = name;
        this.ladder = ladder.Name;
        library?.AddInstance(this);
    }

    /// <summary>
    /// Clears the cache first, dropping results that depended on an old scope or old slave
    /// mappings, then resolves each contact's source so AddressMap is filled again; with no ladder
    /// the map stays empty.
    /// </summary>
    public void UpdateAddresses(Project project)
    {
        AddressMap.Clear();
        if (Ladder == null) return;

        foreach (var rung in Ladder.Rungs)
            foreach (var contact in rung.Contacts)
            {
                if (contact.Source1 is FileAddress faddr)
                    Resolve(project, faddr);
                if (contact.Source1 is FileAddress faddr1)
                    Resolve(project, faddr1);
                if (contact.Source1 is FileAddress faddr2)
                    Resolve(project, faddr2);
            }
    }
    /// <summary>
    /// Addresses not needing mapping pass through; others are answered from AddressMap when
    /// present, so a result stays fixed until UpdateAddresses clears the cache.
    /// </summary>
    public FileAddress Resolve(Project project, FileAddress address)
    {
        if (!address.RequiresScopeMapping)
            return address;

        if (AddressMap.TryGetValue(address, out var map))
            return map;

        if (address.Scope.IsImplicit)
        {
            // Keeps type, index and attribute and swaps only the scope for this instance's INST
            // scope, whose ID is its index in AllInstances.
            map = new FileAddress(Scope, address.Type, address.Index, address.Attribute);
        }
        else if (address.Scope.IsSlaveMapping)
        {
            // An ID at or beyond the 16 slots, or a profile that is not found, leaves map null.
            if (address.Scope.ID < SlaveMappings.Length)
            {
                var profileScope = SlaveMappings[address.Scope.ID].Scope;
                var profile = project.SlaveLibrary.GetProfile(profileScope);
                if (profile != null)
                    map = profile.ResolveAddress(profileScope, address.Type, address.Index, address.Attribute);
            }
        }

        // Failures are cached as FileAddress.Exception as well, so a bad address is not looked up
        // again.
        if(map == null) 
            map = FileAddress.Exception;

        AddressMap[address] = map;
        return map;
    }
    /// <summary>
    /// Returns false when the ladder has no binary ID, when an init parameter fails to parse or has
    /// a type outside Address.InstanceFiles, or when its value is not a number; Compile then writes
    /// a zeroed slot for this instance.
    /// </summary>
    public bool CreateInstanceConfig(Project project, out InstanceConfig instanceConfig)
    {
        instanceConfig = new InstanceConfig
        {
            binaryID = project.LadderLibrary.GetID(LadderName)
        };
        // byte.MaxValue is the value treated here as no matching ladder.
        if (instanceConfig.binaryID == byte.MaxValue)
            return false;

        var initParams = instanceConfig.initParams;
        int count = 0;
        // Parameters past maxInstParams are ignored rather than rejected; with a limit of 4 and
        // six entries, only the first four are checked and stored and the count is 4.
        for (int i = 0; i < InitParams.Count && count < Platform.Current.SyncedProperties.maxInstParams; i++)
        {
            var xmlVal = InitParams[i];
            // Parsing uses the ladder's tag database so tag names can be resolved; with no ladder
            // the TagDB argument is null.
            if (!FileAddress.TryParse(xmlVal.Address, Ladder?.TagDB, out var address))
                return false;

            if (!Address.InstanceFiles.ContainsKey(address.Type))
            {
                IDE.NotifyUser(NotifyType.ERROR_MISC, "Invalid Parameter Initialization\n\n" +
                    "Only valid Instance file types can be used for instance Init Params.\n\n" +
                    "Instance: " + Name + "\n" +
                    "Address: " + xmlVal.Address);
                return false;
            }

            // double.TryParse reads the value with the current culture's number format.
            if (double.TryParse(xmlVal.Value, out var val))
                initParams[count++] = new LadderValue(address, val);
            else
                return false;
        }
        instanceConfig.initParamCount = (byte)count;

        if (SlaveMappings != null)
        {
            var slaveMappings = instanceConfig.slaveMappings;
            for (int i = 0; i < SlaveMappings.Length; i++)
            {
                var mapping = SlaveMappings[i];
                // Subtracting 64 moves the resolved slave scope into the byte range the controller
                // expects; for example, a resolved scope of 66 is stored as 2. A null entry
                // is left at its default value.
                if (mapping != null)
                    slaveMappings[i] = (byte)(Platform.Current.ResolveScope(mapping.Scope) - 64);
            }
        }

        return true;
    }

    /// <summary>
    /// The hash uses Name to match Equals, so changing Name while an instance sits in a hashed
    /// collection would leave it under the old hash.
    /// </summary>
    public override int GetHashCode() { return Name.GetHashCode(); }
    public override string ToString() { return Name; }
    public bool Equals(LadderInstance other) => Name.Equals(other?.Name);
    /// <summary>
    /// Orders by ladder name, then instance name; string.CompareTo with a null argument returns a
    /// positive value, so a null other sorts first.
    /// </summary>
    public int CompareTo(LadderInstance other)
    {
        var result = LadderName.CompareTo(other?.LadderName);
        if (result == 0)
            return Name.CompareTo(other?.Name);
        return result;
    }

    public override bool Equals(object obj) { return Equals(obj as LadderInstance); }
}
public class XMLLadderInstance : IXMLFormat<LadderInstance>
{
    [XmlAttribute("Ladder")] public string LadderName { get; set; }
    [XmlAttribute("Name")] public string Name { get; set; }
    [XmlArray("SlvMap"), XmlArrayItem("SLV")] public XMLSlaveID[] SlaveMappings { get; set; }
    [XmlElement("Init")] public List<XMLLadderValue> InitParams { get; set; } = new List<XMLLadderValue>();
    /// <summary>
    /// DefaultValue(0) lets XmlSerializer omit the POS attribute when Position is 0.
    /// </summary>
    [XmlAttribute("POS"), System.ComponentModel.DefaultValue(0)] public int Position { get; set; }

    public XMLLadderInstance() { }
    public XMLLadderInstance(LadderInstance instance) { ConvertToXML(instance); }

    /// <summary>
    /// Assigns references, so the InitParams list and SlaveMappings array are shared with the
    /// instance rather than copied.
    /// </summary>
    public bool ConvertToXML(LadderInstance obj)
    {
        InitParams = obj.InitParams;
        LadderName = obj.LadderName;
        Name = obj.Name;
        Position = obj.Position;
        SlaveMappings = obj.SlaveMappings;
        return true;
    }
    /// <summary>
    /// The new instance has no library yet; LadderName and Name keep "" when the XML values are
    /// null or empty, and SlaveMappings are copied into the fixed 16 slots.
    /// </summary>
    public bool ConvertFromXML([System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out LadderInstance obj)
    {
        obj = new LadderInstance
        {
            InitParams = InitParams,
            LadderName = LadderName,
            Name = Name,
            Position = Position,
            SlaveMappings = SlaveMappings
        };
        return true;
    }
}

/// <summary>
/// Links two instances with a channel on each side; it is tied to instances by object reference and
/// falls back to stored names until those references are set.
/// </summary>
public class Interlock : ICompilable
{
    /// <summary>
    /// Length of each zeroed placeholder record in the library's download block.
    /// </summary>
    public static int size => 4;

    private string name1 = "";
    private string name2 = "";
    public string Name1
    {
        // The live instance name wins over the stored one, so a saved interlock follows renames;
        // the stored name is used only while Instance1 is unset.
        get => Instance1?.Name ?? name1;
        set => name1 = value;
    }
    public string Name2
    {
        get => Instance2?.Name ?? name2;
        set => name2 = value;
    }
    [DefaultValue(0)]
    public byte Channel1 { get; set; }
    [DefaultValue(0)]
    public byte Channel2 { get; set; }

    public LadderInstance Instance1 { get; set; }
    public LadderInstance Instance2 { get; set; }

    public Interlock() { }
    public Interlock(LadderInstance instance1, LadderInstance instance2, byte channel1, byte channel2)
    {
        Instance1 = instance1;
        Instance2 = instance2;
        Channel1 = channel1;
        Channel2 = channel2;
    }
    /// <summary>
    /// The hash adds the identity hashes of the two instances together, so it does not depend on
    /// their order or their names. This matches
    /// Equals, which treats A-B and B-A as the same interlock, so the set holds at most one link
    /// for each pair.
    /// </summary>
    public override int GetHashCode() { return 17 + (23 * System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(Instance1)) + (23 * System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(Instance2)); }
    /// <summary>
    /// Compares instance references in either order and ignores channels, so an updated interlock
    /// on the same pair counts as equal to the old one.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is Interlock intlk)
            return (Instance1 == intlk.Instance1 && Instance2 == intlk.Instance2)
                || (Instance1 == intlk.Instance2 && Instance2 == intlk.Instance1);
        return false;
    }
    /// <summary>
    /// Writes nothing and returns false if either instance is unset; the record is the two resolved
    /// scopes followed by the two channels.
    /// </summary>
    public bool Compile(BinaryWriter writer)
    {
        if (Instance1 == null || Instance2 == null)
            return false;

        writer.Write(Platform.Current.ResolveScope(Instance1.Scope));
        writer.Write(Platform.Current.ResolveScope(Instance2.Scope));
        writer.Write(Channel1);
        writer.Write(Channel2);
        return true;
    }
}
public class XMLInterlock : IXMLFormat<Interlock>
{
    [XmlAttribute("INST1")] public string Name1 { get; set; }
    [XmlAttribute("INST2")] public string Name2 { get; set; }
    [XmlAttribute("CH1"), DefaultValue(0)] public byte Channel1{ get; set; }
    [XmlAttribute("CH2"), DefaultValue(0)] public byte Channel2{ get; set; }

    public XMLInterlock() { }
    public XMLInterlock(Interlock interlock) { ConvertToXML(interlock); }

    public bool ConvertToXML(Interlock obj)
    {
        Channel1 = obj.Channel1;
        Channel2 = obj.Channel2;
        Name1 = obj.Name1;
        Name2 = obj.Name2;
        return true;
    }
    /// <summary>
    /// Only missing names fail; names that match no instance still convert and are then dropped by
    /// AddInterlock.
    /// </summary>
    public bool ConvertFromXML([System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out Interlock obj)
    {
        if (Name1 == null || Name2 == null)
        {
            obj = null;
            return false;
        }

        obj = new Interlock
        {
            Channel1 = Channel1,
            Channel2 = Channel2,
            Name1 = Name1,
            Name2 = Name2,
        };
        return true;
    }
}

/// <summary>
/// Reads flags from a packed integer: bit 0 is Done, bit 1 Timing and bit 2 Enabled; for 5 (binary
/// 101) Done and Enabled are true and Timing is false.
/// </summary>
public struct TCStatus
{
    private readonly int statusBits;
    public TCStatus(int statusBits) { this.statusBits = statusBits; }
    public bool Done => (statusBits & 0x01) != 0;
    public bool Timing => (statusBits & 0x02) != 0;
    public bool Enabled => (statusBits & 0x04) != 0;
    public override string ToString() { return "EN=" + Enabled + ", TM=" + Timing + ", DN=" + Done + "]"; }
}

/* LdrCmd XMl Data Format */

[Serializable]
[XmlType(AnonymousType = true)]
[XmlRoot(Namespace = "", IsNullable = false)]
public class LdrCmdFormat
{
    [XmlElement("LdrCMDs", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public LdrCMD[] LdrCMDs
    {
        get { return this.ldrCMDsField; }
        set { this.ldrCMDsField = value; }
    }

    [XmlIgnore]
    public LdrCMD this[int contactType] {
        get
        {
            foreach(LdrCMD cmd in LdrCMDs)
            {
                if (cmd.ID == contactType)
                    return cmd;
            }
            return LdrCMDs[4];
        }
    }

    private LdrCMD[] ldrCMDsField = Array.Empty<LdrCMD>();
}

/* contact data format */
[Serializable]
public class LdrCMD
{
    /// <summary>
    /// These defaults equal the DefaultValue attributes below, so XmlSerializer omits ID,
    /// BaseHeight and Width while they are unchanged.
    /// </summary>
    public LdrCMD() { idField = 0; baseHeightField = 5; widthField = 90; }

    [XmlElement("Vectors", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public LdrVector[] Vectors
    {
        get { return this.vectorsField; }
        set { this.vectorsField = value; }
    }

    [XmlElement("StaticTexts", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public LdrStaticTxt[] StaticTexts
    {
        get { return this.staticTextsField; }
        set { this.staticTextsField = value; }
    }

    [XmlElement("DynamicTexts", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
    public LdrDynamicTxt[] DynamicTexts
    {
        get { return this.dynamicTextsField; }
        set { this.dynamicTextsField = value; }
    }

    [XmlAttribute]
    [System.ComponentModel.DefaultValue(0)]
    public int ID
    {
        get { return this.idField; }
        set { this.idField = value; }
    }

    [XmlAttribute]
    public string Name
    {
        get { return this.nameField; }
        set { this.nameField = value; }
    }

    [XmlAttribute]
    [System.ComponentModel.DefaultValue(5)]
    public int BaseHeight
    {
        get { return this.baseHeightField; }
        set { this.baseHeightField = value; }
    }

    [XmlAttribute]
    [System.ComponentModel.DefaultValue(90)]
    public int Width
    {
        get { return this.widthField; }
        set { this.widthField = value; }
    }

    private LdrVector[] vectorsField = Array.Empty<LdrVector>();
    private LdrStaticTxt[] staticTextsField = Array.Empty<LdrStaticTxt>();
    private LdrDynamicTxt[] dynamicTextsField = Array.Empty<LdrDynamicTxt>();
    private string nameField = "";
    private int idField;

    private int baseHeightField;
    private int widthField;
}

[Serializable]
public class LdrVector
{
    public LdrVector() { idField = 0;  leftField = 0; topField = 0; heightField = 0; widthField = 0; }

    [XmlAttribute]
    public string Type
    {
        get { return this.typeField; }
        set { this.typeField = value; }
    }

    [XmlAttribute]
    [System.ComponentModel.DefaultValue(0)]
    public int Left
    {
        get { return this.leftField; }
        set { this.leftField = value; }
    }

    [XmlAttribute]
    [System.ComponentModel.DefaultValue(0)]
    public int Top
    {
        get { return this.topField; }
        set { this.topField = value; }
    }

    [XmlAttribute]
    [System.ComponentModel.DefaultValue(0)]
    public int Height
    {
        get { return this.heightField; }
        set { this.heightField = value; }
    }

    [XmlAttribute]
    [System.ComponentModel.DefaultValue(0)]
    public int Width
    {
        get { return this.widthField; }
        set { this.widthField = value; }
    }
    /// <summary>
    /// Width and Height hold the rectangle's size.
    /// </summary>
    public static LdrVector Create(System.Drawing.Rectangle rectangle)
    {
        return new LdrVector
        {
            Type = "SQUARE",
            Left = rectangle.Left,
            Top = rectangle.Top,
            Width = rectangle.Width,
            Height = rectangle.Height
        };
    }
    /// <summary>
    /// For lines, Width and Height carry the end point's coordinates rather than a size; a line
    /// from (10,20) to (50,20) stores Left 10, Top 20, Width 50, Height 20.
    /// </summary>
    public static LdrVector Create(System.Drawing.Point point1, System.Drawing.Point point2)
    {
        return new LdrVector
        {
            Type = "LINE",
            Left = point1.X,
            Top = point1.Y,
            Width = point2.X,
            Height = point2.Y
        };
    }

    private string typeField = "";
    private int leftField;
    private int topField;
    private int heightField;
    private int widthField;
    private int idField;

}

[Serializable]
public class LdrDynamicTxt
{
    public LdrDynamicTxt() { idField = 0; boldField = 0; sizeField = 8; xposField = 0; yposField = 0; }

    [XmlAttribute]
    public string Text
    {
        get { return this.textField; }
        set { this.textField = value; }
    }

    [XmlAttribute]
    [System.ComponentModel.DefaultValue(0)]
    public int Bold
    {
        get { return this.boldField; }
        set { this.boldField = value; }
    }

    [XmlAttribute]
    [System.ComponentModel.DefaultValue(8)]
    public int Size
    {
        get { return this.sizeField; }
        set { this.sizeField = value; }
    }

    [XmlAttribute]
    [System.ComponentModel.DefaultValue(0)]
    public int Xpos
    {
        get { return this.xposField; }
        set { this.xposField = value; }
    }

    [XmlAttribute]
    [System.ComponentModel.DefaultValue(0)]
    public int Ypos
    {
        get { return this.yposField; }
        set { this.yposField = value; }
    }
    /// <summary>
    /// Text starts empty, bold is stored as 1 or 0, and the font size and location are copied as
    /// given.
    /// </summary>
    public static LdrDynamicTxt Create(int fontSize, bool bold, System.Drawing.Point location)
    {
        return new LdrDynamicTxt
        {
            Text = "",
            Bold = bold ? 1 : 0,
            Size = fontSize,
            Xpos = location.X,
            Ypos = location.Y
        };
    }
    
    private string textField = "";
    private int boldField;
    private int sizeField;
    private int xposField;
    private int yposField;
    private int idField;

}

[Serializable]
public class LdrStaticTxt
{
    /// <summary>
    /// Same fields and defaults as LdrDynamicTxt, font size 8 included, but with no Create helper.
    /// </summary>
    public LdrStaticTxt() { idField = 0; boldField = 0; sizeField = 8; xposField = 0; yposField = 0; }

    [XmlAttribute]
    public string Text
    {
        get { return this.textField; }
        set { this.textField = value; }
    }

    [XmlAttribute]
    [System.ComponentModel.DefaultValue(0)]
    public int Bold
    {
        get { return this.boldField; }
        set { this.boldField = value; }
    }

    [XmlAttribute]
    [System.ComponentModel.DefaultValue(8)]
    public int Size
    {
        get { return this.sizeField; }
        set { this.sizeField = value; }
    }

    [XmlAttribute]
    [System.ComponentModel.DefaultValue(0)]
    public int Xpos
    {
        get { return this.xposField; }
        set { this.xposField = value; }
    }

    [XmlAttribute]
    [System.ComponentModel.DefaultValue(0)]
    public int Ypos
    {
        get { return this.yposField; }
        set { this.yposField = value; }
    }

    private string textField = "";
    private int boldField;
    private int sizeField;
    private int xposField;
    private int yposField;
    private int idField;

}
