/*
 * Holds a project's ladder, instance and slave libraries plus its settings, checks them against
 * platform limits, and round-trips them through an XML form. Create builds an empty project;
 * XMLProject snapshots a Project in its constructor and rebuilds a new Project in ConvertFromXML,
 * which is how Copy and Checksum work. The InstanceLibrary setter wires the instance library to
 * the ladder library's changes, so LadderLibrary must already be set when InstanceLibrary is
 * assigned, as both initializers here do. Update refreshes the slave, ladder and instance
 * libraries in that order.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using MelsaVio.Device;
using MelsaVio.Ladder;
using MelsaVio.Ladder.XML;

namespace MelsaVio
{
    public class Project : ViewModel.BaseVM<Project>
    {
        public required LadderLibrary LadderLibrary { get; init; }
        public required SlaveLibrary SlaveLibrary { get; set; }
        public required InstanceLibrary InstanceLibrary
        {
            get => instanceLibrary;
            [MemberNotNull(nameof(instanceLibrary))]
            set
            {
                // The backing field is still null on the first assignment during initialization;
                // on any later replacement the old library is disposed and unsubscribed from
                // NameUpdated so it stops reacting to ladder renames.
                if (instanceLibrary != null)
                {
                    instanceLibrary.Dispose();
                    LadderLibrary.NameUpdated -= instanceLibrary.OnLadderNameUpdated;
                }
                instanceLibrary = value;
                // Both the binding and the subscription below read LadderLibrary, so assigning
                // InstanceLibrary before LadderLibrary in an initializer would throw a
                // NullReferenceException.
                instanceLibrary.Bindings = new()
                {
                    { LadderLibrary, nameof(LadderLibrary.Ladders), instanceLibrary.OnLaddersUpdated },
                };
                LadderLibrary.NameUpdated += instanceLibrary.OnLadderNameUpdated;
            }
        }
        /// <summary>
        /// Declared non-nullable but null until the InstanceLibrary setter first runs.
        /// </summary>
        InstanceLibrary instanceLibrary;
        public required ProjectSettings ProjectSettings { get; init; }
        public Platform Platform => ProjectSettings.Platform;
        public PlatformConfig PlatformConfig => ProjectSettings.PlatformConfig;
        public string ProjectType { get; set; } = "";


        public int ProjectFormat { get; set; }

        /// <summary>
        /// Each read builds a fresh XML snapshot and hashes it, so the value tracks the current
        /// state but costs a full conversion; the second result of the checksum call is discarded.
        /// </summary>
        public uint Checksum => FileManager.GetObjXMLChecksum(new XMLProject(this), out var _);

        protected override Project Derived => this;

        /// <summary>
        /// The same LadderLibrary instance is given to the InstanceLibrary constructor and to the
        /// property, so both work on one shared library.
        /// </summary>
        public static Project Create()
        {
            var ladderLibrary = new LadderLibrary();
            return new()
            {
                ProjectSettings = new() { Platform = Platform.Default },
                LadderLibrary = ladderLibrary,
                InstanceLibrary = new InstanceLibrary(ladderLibrary),
                SlaveLibrary = new SlaveLibrary()
            };
        }

        /// <summary>
        /// Stops at the first failed check, returning false with a message; on success errorString
        /// stays empty. The global and ladder checks run only when the platform has BinarySpecs,
        /// while the slave check always runs.
        /// </summary>
        public bool Validate(out string errorString)
        {
            errorString = "";
            // Validate Global
            if (Platform.BinarySpecs != null)
            {
                if (Platform.BinarySpecs is BinarySpecs binarySpecs)
                {
                    if (LadderLibrary.Count > binarySpecs.maxLadderFunctions)
                    {
                        errorString = $"Number of Ladders exceeds MAX allowable number ({LadderLibrary.Count}/{binarySpecs.maxLadderFunctions})";
                        return false;
                    }
                }


                if (InstanceLibrary.AllInstances.Length > Platform.LadderSpecs.MaxInstances)
                {
                    errorString = $"Number of Conveyor Sections exceeds MAX allowable number ({InstanceLibrary.AllInstances.Length}/{Platform.LadderSpecs.MaxInstances})";
                    return false;
                }
                if (InstanceLibrary.RemoteDevices.Count > Platform.LadderSpecs.MaxRemoteDevices)
                {
                    errorString = $"Number of Remote Devices exceeds MAX allowable number ({InstanceLibrary.RemoteDevices.Count}/{Platform.LadderSpecs.MaxRemoteDevices})";
                    return false;
                }
                if (InstanceLibrary.RemoteInterlocks.Count > Platform.LadderSpecs.MaxRemoteInterlocks)
                {
                    errorString = $"Number of Remote Interlocks exceeds MAX allowable number ({InstanceLibrary.RemoteInterlocks.Count}/{Platform.LadderSpecs.MaxRemoteInterlocks})";
                    return false;
                }

                int totalRAM = 0;
                // Validate Ladders
                foreach (var ladder in LadderLibrary.SectionLadders)
                {
                    // Addresses are recomputed before the RAM size is read, so Validate changes
                    // each section ladder's state as a side effect.
                    ladder.UpdateAddresses(this);
                    // The per-ladder limit and the total limit are the same InstanceRamSize: with
                    // a limit of 1000, two ladders of 600 each pass individually but fail the
                    // total check at 1200.
                    if (ladder.GetTotalFileRAM() > Platform.LadderSpecs.InstanceRamSize)
                    {
                        errorString = $"Ladder '{ladder.Name}' exceeds MAX allowable RAM size for single Ladder.\nTry reducing file indexes used within the Ladder.";
                        return false;
                    }
                    totalRAM += ladder.GetTotalFileRAM();
                }

                if (totalRAM > Platform.LadderSpecs.InstanceRamSize)
                {
                    errorString = $"Total RAM limit between all instances exceeded.\nTry reducing file indexes used within the Ladders.";
                    return false;
                }

                foreach (var ladder in LadderLibrary.Ladders)
                {
                    // The set is rebuilt for each ladder, so one Timer/Counter index may appear in
                    // different ladders but only once across all rungs of a single ladder.
                    HashSet<int> TCIndexes = new();
                    foreach (var rung in ladder.Rungs)
                    {
                        foreach (var contact in rung.Contacts)
                        {
                            if (contact.ContactType == ContactType.TC)
                            {
                                if (TCIndexes.Contains(contact.TCIndex))
                                {
                                    errorString = $"In Ladder {ladder.Name}, there are multiple Timers/Counters with ID {contact.TCIndex}. Multiple Timer/Counter Commands with same ID are not allowed";
                                    return false;
                                }
                                TCIndexes.Add(contact.TCIndex);
                            }
                        }
                    }
                }

            }

            // Validate Slave
            if (PlatformConfig.ProtocolSpecs.SlaveProtocols.Contains(SlaveProtocol.JALDANIX))
            {
                // Applies only when the platform config lists JALDANIX among its slave protocols.
                if (SlaveLibrary.MappedJALDANIX.Length > PlatformConfig.MaxJALDANIX)
                {
                    errorString = $"Number of Mapped JALDANIX Devices Exceeds Max Allowable: ({SlaveLibrary.MappedJALDANIX.Length}/{PlatformConfig.MaxJALDANIX})";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Order matters for any dependency between the libraries' updates; each receives the whole
        /// project.
        /// </summary>
        public void Update()
        {
            SlaveLibrary.Update(this);
            LadderLibrary.Update(this);
            InstanceLibrary.Update(this);
        }

        /// <summary>
        /// Makes an independent copy by converting to XML and back; returns null only if
        /// ConvertFromXML reports failure.
        /// </summary>
        public Project? Copy()
        {
            var xmlProject = new XMLProject(this);
            if (!xmlProject.ConvertFromXML(out var project))
            {
                return null;
            }
            return project;
        }
    }

    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false, ElementName = "Project")]
    public class XMLProject : IXMLFormat<Project>, IXMLObject
    {
        public XMLProject() { }
        public XMLProject(Project project)
        {
            ConvertToXML(project);
        }

        [XmlElement("LadderLibrary")]
        public XMLLadderLibrary? LadderLibrary { get; set; }
        [XmlElement("SlaveLibrary")]
        public MelsaVio.Device.XMLSlaveLibrary? SlaveLibrary { get; set; }
        [XmlElement("InstanceLibrary")]
        public XMLInstanceLibrary? InstanceLibrary { get; set; }
        [XmlElement("MasterSettings")]
        public MelsaVio.Device.XMLProjectSettings? ProjectSettings { get; set; }


        [XmlAttribute("Name")]
        public string? Name { get; set; }
        [XmlAttribute("Format")]
        public int ProjectFormat { get; set; }

        /// <summary>
        /// Each section that is absent or fails to convert falls back to a new empty object, and
        /// missing settings get the default platform. The ladder library is converted first because
        /// the instance library conversion takes it as input. Always returns true as shown.
        /// </summary>
        public bool ConvertFromXML([NotNullWhen(true)] out Project? obj)
        {
            // LadderLibrary
            LadderLibrary ladderLibrary;
            if (LadderLibrary != null && LadderLibrary.ConvertFromXML(out var convertedLibrary))
            {
                ladderLibrary = convertedLibrary;
            }
            else
            {
                ladderLibrary = new LadderLibrary();
            }

            // Project
            obj = new Project()
            {

                LadderLibrary = ladderLibrary,
                InstanceLibrary = InstanceLibrary != null && InstanceLibrary.ConvertFromXML(ladderLibrary, out var instanceLibrary) ? instanceLibrary : new InstanceLibrary(ladderLibrary),
                SlaveLibrary = SlaveLibrary != null && SlaveLibrary.ConvertFromXML(out var slaveLibrary) ? slaveLibrary : new SlaveLibrary(),
                ProjectSettings = ProjectSettings is not null && ProjectSettings.ConvertFromXML(out var projectSettings) ? projectSettings : new ProjectSettings()
                {
                    Platform = Platform.Default
                },
                ProjectFormat = ProjectFormat
            };
            // The project is updated once before comments are applied from each ladder's address
            // database, and again afterwards so the added comments are reflected.
            obj.Update();


            if (LadderLibrary?.Ladders is XMLLadderProgram[] ladders)
            {
                foreach (var ladder in ladders)
                {
                    if (ladder.AddressDB is { } xmlAddressDB && xmlAddressDB.ConvertFromXML(out var db))
                    {
                        // Ladders are matched by name; an XML ladder with no matching program in
                        // the converted library is skipped.
                        if (obj.LadderLibrary[ladder.Name] is LadderProgram program)
                        {
                            program.AddCommentsFromDB(db);
                        }
                    }
                }
            }
            obj.Update();

            return true;
        }

        /// <summary>
        /// Name is not assigned here, so a freshly converted snapshot leaves it null.
        /// </summary>
        public bool ConvertToXML(Project obj)
        {
            InstanceLibrary = new(obj.InstanceLibrary);
            LadderLibrary = new(obj.LadderLibrary);
            SlaveLibrary = new(obj.SlaveLibrary);
            ProjectSettings = new(obj.ProjectSettings);
            ProjectFormat = obj.ProjectFormat;

            return true;
        }

        public override bool Equals(object? obj)
        {
            // Sections are compared with static object.Equals, so two null sections count as equal
            // and a null against a non-null section does not.
            return obj is XMLProject i &&
                Equals(LadderLibrary, i.LadderLibrary) &&
            Equals(SlaveLibrary, i.SlaveLibrary) &&
            Equals(InstanceLibrary, i.InstanceLibrary) &&
            Equals(ProjectSettings, i.ProjectSettings) &&
            Name == i.Name &&
            ProjectFormat == i.ProjectFormat;
        }
    }
}
