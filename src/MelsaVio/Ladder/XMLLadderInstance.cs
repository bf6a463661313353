/*
 * Maps a ladder instance to and from XML, keeping the ladder program by name. The EtherCAT and
 * JALDANIX placeholder-to-slave tables are flattened into two fixed 16-slot arrays indexed by
 * placeholder number. Writing fills every slot and marks unused ones Invalid. Reading resolves the
 * ladder through the instance library's ladder library and restores only the slots that are not
 * Empty. Equals gives value comparison over the serialized state.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using MelsaVio.Device;
using MelsaVio.Ladder.XML;

namespace MelsaVio.Ladder
{
    public class XMLLadderInstance : IXMLFormat<InstanceLibrary, LadderInstance>, IXMLObject
    {
        [XmlElement("Init")]
        public List<XMLLadderValue> InitParams { get; set; } = new();

        public XMLLadderInstance()
        {
        }

        public XMLLadderInstance(InstanceLibrary instanceLibrary, LadderInstance instance)
        {
            ConvertToXML(instanceLibrary, instance);
        }

        [XmlAttribute("Ladder")]
        public string? LadderName { get; set; }

        [XmlAttribute("Name")]
        public string? Name { get; set; }

        [XmlArray("JALDANIXMap"), XmlArrayItem("SLV")]
        public XMLSlaveID[]? JALDANIXMappings { get; set; }

        [XmlArray("ECATMap")]
        [XmlArrayItem("SLV")]
        public XMLSlaveID[]? ECATMappings { get; set; }

        [XmlAttribute("POS")]
        [DefaultValue(0)]
        public int Position { get; set; }

        #region IXMLFormat

        public bool ConvertToXML(InstanceLibrary instanceLibrary, LadderInstance obj)
        {
            LadderName = obj.Ladder.Name;
            InitParams = obj.InitParams;
            Name = obj.Name;
            Position = obj.Position;

            // Every slot is first set to Invalid with ID 0, so the written array always has 16
            // entries whether or not a placeholder is mapped to it.
            ECATMappings = new XMLSlaveID[16];

            for (int i = 0; i < ECATMappings.Length; i++)
                {
                ECATMappings[i] = new()
                {
                    Protocol = SlaveProtocol.Invalid,
                    ID = 0


                };
            }

            //write mapped slaves
            foreach ((var ph, var slave) in obj.ECATPlaceholders)
            {
                var index = (int)ph;

                // Placeholders outside 0..15 have no slot and are dropped from the XML. For
                // example, placeholder 3 mapped to slave 7 sets ECATMappings[3] to ECAT with ID 7,
                // while placeholder 20 is skipped.
                if (index < 0 || index >= ECATMappings.Length)
                    continue;

                ECATMappings[index] = new()
                {
                    Protocol = SlaveProtocol.ECAT,
                    ID = (byte)(int)slave
                };
            }

            // Same fixed 16-slot layout as the EtherCAT map, with JALDANIX as the protocol.
            JALDANIXMappings = new XMLSlaveID[16];
            for (int i = 0; i < JALDANIXMappings.Length; i++)
            {
                JALDANIXMappings[i] = new()
                {
                    Protocol = SlaveProtocol.Invalid,
                    ID = 0 


                };
            }
            //write mapped slaves
            foreach ((var ph, var slave) in obj.JALDANIXPlaceholders)
            {
                var index = (int)ph;

                if (index < 0 || index >= JALDANIXMappings.Length)
                    continue;

                JALDANIXMappings[index] = new()
                {
                    Protocol = SlaveProtocol.JALDANIX,
                    ID = (byte)(int)slave
                };
            }

            return true;
        }

        /// <summary>
        /// Fails with obj null only when LadderName is missing or does not name a LadderProgram. A
        /// missing Name does not cause failure; it is replaced by a free name derived from the
        /// ladder's name.
        /// </summary>
        public bool ConvertFromXML(InstanceLibrary instanceLibrary, [NotNullWhen(returnValue: true)] out LadderInstance? obj)
        {
            if (LadderName == null ||
                instanceLibrary.LadderLibrary[LadderName] is not LadderProgram ladder)
            {
                obj = null;
                return false;
            }

            // Both placeholder tables start empty and are filled below only from the slots that
            // are not Empty.
            obj = new LadderInstance()
            {
                InstanceLibrary = instanceLibrary,
                InitParams = InitParams,
                Ladder = ladder,
                Name = Name ?? instanceLibrary.GetFreeName(ladder.Name),
                Position = Position,

                ECATPlaceholders = new SortedList<PlaceholderIndex, SlaveIndex>() ,
                JALDANIXPlaceholders = new SortedList<PlaceholderIndex, SlaveIndex>() ,
            };
            // A null mapping array leaves its placeholder table empty instead of failing the
            // conversion.
            if (ECATMappings != null) {

            for (int i = 0; i < ECATMappings.Length; i++)
                {
                    var slave = ECATMappings[i];

                    if (slave.Empty)
                        continue;

                    // The slot index becomes the placeholder and only the stored ID is kept.
                    // Reading ECATMappings[3] as ECAT with ID 7 therefore restores placeholder 3
                    // mapped to slave 7.
                    obj.ECATPlaceholders[new(i)] = new(slave.ID);
                }
            }
            if (JALDANIXMappings != null)
            {
                for (int i = 0; i < JALDANIXMappings.Length; i++)
                {
                    var slave = JALDANIXMappings[i];

                    if (slave.Empty)
                        continue;

                    obj.JALDANIXPlaceholders[new (i)] = new(slave.ID);
                }

            }

            return true;
        }

        #endregion

        /// <summary>
        /// Two null mapping arrays count as equal, and one null against one present does not.
        /// Present arrays are compared slot by slot, and InitParams and Position are checked as
        /// well.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is not XMLLadderInstance o)
                return false;

            if (LadderName != o.LadderName ||
                Name != o.Name) 
                return false;

            if (JALDANIXMappings != null || o.JALDANIXMappings != null)
            {
                if (JALDANIXMappings == null || o.JALDANIXMappings == null)
                    return false;

                if (!JALDANIXMappings.SequenceEqual(o.JALDANIXMappings))
                    return false;
            }
            if (ECATMappings != null || o.ECATMappings != null)
            {
                if (ECATMappings == null || o.ECATMappings == null)
                    return false;

                if (!ECATMappings.SequenceEqual(o.ECATMappings))
                    return false;
            }

            if (!InitParams.SequenceEqual(o.InitParams))
                return false;

            if (Position != o.Position)
                return false;

            return true;
        }
    }
}
