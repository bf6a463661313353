/*
 * Defines XML-serializable mirrors of the ladder library, programs and rungs, each converting to
 * and from its runtime type through IXMLFormat. A library holds a Main program and an array of
 * further programs; a program holds its address database, device profile names, rungs and
 * attributes; a rung holds its contacts, text and attributes. Writing goes down through nested
 * constructors that each call ConvertToXML. Reading builds fresh runtime objects, substitutes
 * empty values for missing arrays, and always returns true.
 */
using Ladder;
using Studio;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using static Ladder.Timer;

#pragma warning disable CS8618
namespace Ladder.XML
{
	public class XMLLadderLibrary : IXMLFormat<LadderLibrary>
	{
		public XMLLadderLibrary() { }
		public XMLLadderLibrary(LadderLibrary ladderLibrary)
		{
			this.ConvertToXML(ladderLibrary);
		}

		[XmlElement("Main")]
		public XMLLadderProgram Main
		{
			get;
			set;
		}

		[XmlElement("Ladder")]
		public XMLLadderProgram[] Ladders
		{
			get;
			set;
		}

		public bool ConvertToXML(LadderLibrary obj)
		{
			Main = new XMLLadderProgram(obj.Main);
			// Each runtime program becomes an XMLLadderProgram, whose constructor converts its own
			// rungs in turn.
			Ladders = obj.Ladders.Select(x => { return new XMLLadderProgram(x); }).ToArray();

			return true;
		}

		public bool ConvertFromXML([NotNullWhen(true)]out LadderLibrary obj)
		{
			obj = new LadderLibrary();

			// A missing Main element leaves Main as the LadderLibrary constructor set it.
			if (Main != null && Main.ConvertFromXML(out LadderProgram? main))
				obj.Main = main;
			if (Ladders != null)
				foreach (var ladder in Ladders)
				{
					// Programs whose conversion fails are skipped instead of being added.
					if (ladder.ConvertFromXML(out LadderProgram? program))
						obj.Add(program);
				}
			return true;
		}
	}

	public class XMLLadderProgram : IXMLFormat<LadderProgram>
    {
		public XMLLadderProgram() { }
		public XMLLadderProgram(LadderProgram ladder)
		{
			this.ConvertToXML(ladder);
		}

		[XmlElement]
		public XMLAddressDB AddressDB
		{
			get; set;
		} = new();

		[XmlElement("DevProfile")]
        public List<string> SlaveProfiles
        {
            get; set;
        } = new List<string>();

        [XmlElement("Rungs")]
		public XMLRung[] Rungs
        {
            get; set;
        }

		[XmlAttribute("Name"), DefaultValue("")]
		public string Name
		{
			get; set;
		} = "";

		[XmlAttribute("Cmt"), DefaultValue("")]
		public string Description
		{
			get; set;
		} = "";

		[XmlAttribute("AuRn"), DefaultValue(false)]
		public bool AutoRun
		{
			get; set;
		}

		public bool ConvertToXML(LadderProgram obj)
		{
			AddressDB = new(obj.AddressDB);
			AutoRun = obj.AutoRun;
			Description = obj.Description;
			Name = obj.Name;
			Rungs = obj.Rungs.Select(x => { return new XMLRung(x); }).ToArray();
			// The list reference is shared with the runtime program; on reading, a new list is
			// built from it.
			SlaveProfiles = obj.SlaveProfiles;

			return true;
		}

		public bool ConvertFromXML([NotNullWhen(true)]out LadderProgram obj)
		{
			// A rung that fails conversion becomes a default Rung, and a missing Rungs element
			// becomes an empty array.
			var program = new LadderProgram()
			{
				AddressDB = AddressDB.ConvertFromXML(out var addresses) ? addresses : new(),
				AutoRun = AutoRun,
				Description = Description,
				Name = Name,
				Rungs = Rungs?.Select(x => { return x.ConvertFromXML(out Rung? obj) ? obj: new(); } )?.ToArray() ?? Array.Empty<Rung>(),
				SlaveProfiles = new List<string>(SlaveProfiles)
			};

			obj = program;
			return true;
		}
	}

	[Serializable]
	public class XMLRung : IXMLFormat<Rung> {

		public XMLRung() { }
		public XMLRung(Rung rung)
		{
			this.ConvertToXML(rung);
		}

		[XmlElement("CTC")]
		public XMLContact[] Contacts
		{
			get; set;
		}

		/// <summary>
		/// The strings are written as the element's text content rather than as child elements.
		/// </summary>
		[XmlText]
		public string[] Text
		{
			get; set;
		}

		/// <summary>
		/// Each DefaultValue matches its initializer, so a value equal to the default is not
		/// written and is restored by the initializer when read.
		/// </summary>
		[XmlAttribute("Cnt"), DefaultValue(6)]
		public int ContactCount
		{
			get; set;
		} = 6;

		[XmlAttribute("Lvl"), DefaultValue(1)]
		public int LevelCount
		{
			get; set;
		} = 1;

		[XmlAttribute("1SH"), DefaultValue(false)]
		public bool OneShot
		{
			get; set;
		} = false;

		[XmlAttribute("Num"), DefaultValue(1)]
		public int RungNumber
		{
			get; set;
		} = 1;
		
		[XmlAttribute("Cmt"), DefaultValue("")]
		public string Comment
		{
			get; set;
		} = "";

		[XmlAttribute("EN"), DefaultValue(true)]
		public bool Enabled
		{
			get; set;
		} = true;


		public bool ConvertToXML(Rung obj)
		{
			Comment = obj.Comment;
			ContactCount = obj.ContactCount;
			Contacts = obj.Contacts.Select(x => { return new XMLContact(x); }).ToArray();
			Enabled = obj.Enabled;
			LevelCount = obj.LevelCount;
			OneShot = obj.OneShot;
			RungNumber = obj.RungNumber;
			Text = obj.Text;
			return true;
		}

		public bool ConvertFromXML([NotNullWhen(true)] out Rung obj)
		{
			// Missing contacts become an empty array, a failed contact becomes a default Contact,
			// and missing text becomes an empty string array.
			var rung = new Rung
			{
				Comment = Comment,
				ContactCount = ContactCount,
				Contacts = Contacts?.Select(x => { return x.ConvertFromXML(out Contact? obj)? obj:new(); })?.ToArray() ?? Array.Empty<Contact>(),
				RungNumber = RungNumber,
				Text = Text ?? Array.Empty<string>(),
				Enabled = Enabled,
				LevelCount = LevelCount,
				OneShot = OneShot
			};

			obj = rung;
			return true;
		}
	}
}
