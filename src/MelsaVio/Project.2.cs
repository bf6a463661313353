/*
 * Holds a whole project (ladder, slave and instance libraries plus master settings) and keeps the
 * instance library subscribed to the ladder library's update and rename events. Validate checks
 * ladder count, instance count and RAM use against the current platform's limits. Update rebuilds
 * each ladder's tag database and marks instance slave mappings as invalid when they point at
 * unmapped or out-of-range IDs. XMLProject mirrors the project for XML, and Checksum and Copy both
 * work by converting the project into an XMLProject.
 */
using MelsaVio.Serialization;
using MelsaVio.Ladder;

namespace MelsaVio
{
	/// <summary>
	/// Represents a full MelsaVio project.
	/// This includes the Ladder Library, Slave Library, Instance Library and Master Settings.
	/// </summary>
	public class Project
	{
		public LadderLibrary LadderLibrary { get; init; } = new LadderLibrary();
		public MelsaVio.Device.SlaveLibrary SlaveLibrary { get; set; } = new MelsaVio.Device.SlaveLibrary();
		/// <summary>
		/// The field initializer runs before the constructor body, so the constructor can subscribe
		/// this default library right away.
		/// </summary>
		InstanceLibrary instanceLibrary = new InstanceLibrary();
		public MelsaVio.Device.MasterSettings MasterSettings { get; init; } = new MelsaVio.Device.MasterSettings();
		public string Name { get; set; } = "";
		public string TargetPlatform { get; set; } = "";

		public Project()
		{
			LadderLibrary.LaddersUpdated += instanceLibrary.OnLaddersUpdated;
			LadderLibrary.NameUpdated += instanceLibrary.OnLadderNameUpdated;
		}

		/// <summary>
		/// The Instance Config for every instance.
		/// </summary>
		public InstanceLibrary InstanceLibrary
		{
			get => instanceLibrary;
			set
			{
				// Detaching the old handlers stops a replaced library from still getting ladder
				// events, and the null checks allow null to be assigned.
				if (instanceLibrary != null)
				{
					LadderLibrary.LaddersUpdated -= instanceLibrary.OnLaddersUpdated;
					LadderLibrary.NameUpdated -= instanceLibrary.OnLadderNameUpdated;
				}

				instanceLibrary = value;

				if (instanceLibrary != null)
				{
					LadderLibrary.LaddersUpdated += instanceLibrary.OnLaddersUpdated;
					LadderLibrary.NameUpdated += instanceLibrary.OnLadderNameUpdated;
				}
			}
		}

		/// <summary>
		/// Each read builds a new XML snapshot of the whole project, so the value follows the
		/// current state but costs a full conversion every time.
		/// </summary>
		public uint Checksum { get => FileManager.GetObjXMLChecksum<XMLProject>(new(this), out _); }

		/// <summary>
		/// Checks if this project is valid & can be programmed to instances.
		/// </summary>
		public bool Validate(out string errorString)
		{
			errorString = "";
			// Checks run in order and stop at the first failure; on success errorString stays
			// empty.
			if (LadderLibrary.Count > Device.Platform.Current.SyncedProperties.maxLadderFunctions)
			{
				errorString = "Number of Ladders exceeds MAX allowable number.";
				return false;
			}

			if (InstanceLibrary.AllInstances.Length > Device.Platform.Current.SyncedProperties.maxInstances)
			{
				errorString = "Number of Conveyor Sections exceeds MAX allowable number.";
				return false;
			}

			int totalRam = 0;
			foreach (var ladder in LadderLibrary.Ladders)
			{
				// Addresses are refreshed before the RAM size is read, so Validate also changes
				// the ladders.
				ladder.UpdateAddresses(this);
				var ram = ladder.GetTotalFileRAM();
				if (ram > Device.Platform.Current.SyncedProperties.instanceRamSize)
				{
					errorString = $"Ladder '{ladder.Name}' exceeds MAX allowable RAM size for single Ladder.\nTry reducing file indexes used within the Ladder.";
					return false;
				}
				totalRam += ram;
			}
			// The sum is held to the same limit as one ladder: with a limit of 1000, two ladders
			// of 600 each pass on their own, but the total of 1200 fails.
			if (totalRam > Device.Platform.Current.SyncedProperties.instanceRamSize)
			{
				errorString = $"Total RAM limit between all instances exceeded.\nTry reducing file indexes used within the Ladders.";
				return false;
			}
			return true;
		}

		/// <summary>
		/// Resyncs all derived project values and configs.
		/// </summary>
		public void Update()
		{
			// The profile list is refreshed first, before the profile lookups below.
			SlaveLibrary.UpdateProfileList();
			foreach (var ladder in LadderLibrary.AllLadders)
			{
				// Tags are rebuilt from scratch from the ladder's slave profiles, and profiles not
				// found in the table are skipped. UpdateAddresses then runs against the new tags.
				ladder.TagDB.Clear();
                foreach (var profile in ladder.SlaveProfiles)
                {
                    if (Device.SlaveLibrary.SlaveProfiles.TryGetValue(profile, out var p))
						foreach (var item in p.AddressTags)
                            ladder.TagDB.Add(item);
                }
                ladder.UpdateAddresses(this);
			}

			foreach (var instance in InstanceLibrary.AllInstances)
			{
				for (int i = 0; i < instance.SlaveMappings.Length; i++)
				{
					var slaveID = instance.SlaveMappings[i];
					switch (slaveID.Protocol)
					{
						case Device.SlaveProtocol.JALDANIX:
							// The ID bound is checked before indexing, so an ID of 70 becomes
							// Invalid without touching the array. Protocols not listed in the
							// switch are left as they are.
							if (slaveID.ID >= 64 || !SlaveLibrary.JALDANIXConfigs[slaveID.ID].Mapped)
                            {
                                instance.SlaveMappings[i].Protocol = Device.SlaveProtocol.Invalid;
							}
							break;
						case Device.SlaveProtocol.ASIStandard:
						case Device.SlaveProtocol.ASIExtended:
							if (slaveID.ID >= 64 || !SlaveLibrary.ASIConfigs[slaveID.ID].Mapped)
							{
								instance.SlaveMappings[i].Protocol = Device.SlaveProtocol.Invalid;
							}
							break;
						case Device.SlaveProtocol.ECAT:
							// EtherCAT IDs range from 0 to 127, while JALDANIX and ASI IDs range from 0
							// to 63.
							if (slaveID.ID >= 128 || !SlaveLibrary.ECATConfigs[slaveID.ID].Mapped)
							{
								instance.SlaveMappings[i].Protocol = Device.SlaveProtocol.Invalid;
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// Returns a deep copy made by a round trip through XMLProject, or null if conversion back
		/// fails.
		/// </summary>
		public Project? Copy()
		{
			XMLProject xml = new(this);
			return xml.ConvertFromXML(out var project) ? project : null;
		}
	}

	#region Serialization

	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
	[System.Xml.Serialization.XmlRootAttribute(Namespace = "", ElementName = "Project", IsNullable = false)]
	public class XMLProject : IXMLFormat<Project>, IXMLObject
	{
		public XMLProject() { }
		public XMLProject(Project project)
		{
			ConvertToXML(project);
		}

		[System.Xml.Serialization.XmlElementAttribute("LadderLibrary")]
		public Ladder.XML.XMLLadderLibrary? LadderLibrary { get; set; }

		[System.Xml.Serialization.XmlElementAttribute("SlaveLibrary")]
		public MelsaVio.Device.XMLSlaveLibrary? SlaveLibrary { get; set; }

		[System.Xml.Serialization.XmlElementAttribute("InstanceLibrary")]
		public XMLInstanceLibrary? InstanceLibrary { get; set; }

		[System.Xml.Serialization.XmlElementAttribute("MasterSettings")]
		public MelsaVio.Device.XMLMasterSettings? MasterSettings { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute("Name")]
		public string? Name { get; set; }

		[System.Xml.Serialization.XmlAttributeAttribute("Platform")]
		public string? TargetPlatform { get; set; }

		public bool ConvertFromXML([System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out Project? obj)
		{
			// Sections that are missing or fail to convert fall back to new defaults, and a null
			// Name or TargetPlatform becomes an empty string. LadderLibrary is assigned before
			// InstanceLibrary, so the InstanceLibrary setter subscribes the converted instance
			// library to the final ladder library and not to the discarded default one.
			obj = new()
			{
				LadderLibrary = LadderLibrary != null && LadderLibrary.ConvertFromXML(out var ladderLibrary) ? ladderLibrary : new(),
				InstanceLibrary = InstanceLibrary != null && this.InstanceLibrary.ConvertFromXML(out var instanceLibrary) ? instanceLibrary : new(),
				SlaveLibrary = SlaveLibrary != null && SlaveLibrary.ConvertFromXML(out var SlaveLibrary_out) ? SlaveLibrary_out : new(),
				MasterSettings = MasterSettings != null && MasterSettings.ConvertFromXML(out var MasterSettings_out) ? MasterSettings_out : new(),
				Name = Name ?? "",
				TargetPlatform = TargetPlatform ?? ""
			};
			// Always reports success, so Copy never returns null through this path.
			return true;
		}

		public bool ConvertToXML(Project obj)
		{
			// Each section is wrapped in its XML form through its constructor, and the method
			// always returns true.
			this.InstanceLibrary = new(obj.InstanceLibrary);
			LadderLibrary = new(obj.LadderLibrary);
			SlaveLibrary = new(obj.SlaveLibrary);
			MasterSettings = new(obj.MasterSettings);
			Name = obj.Name;
			TargetPlatform = obj.TargetPlatform;
			return true;
		}
	}
	#endregion

}
