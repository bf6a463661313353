/*
 * Maps a SlaveLibrary, and a bare array of SlaveProfile, to and from shapes that XmlSerializer can
 * write. XMLSlaveLibrary stores only mapped slots, each carrying the id that says where it goes
 * back. Loading starts from a fresh SlaveLibrary whose slots hold defaults and lets its Mapped
 * setters overwrite the saved ids. In both types, profiles that fail ConvertFromXML, such as
 * unnamed ones, are dropped instead of failing the whole load.
 */
using MelsaVio.Ladder;
using System.Collections;
using System.Drawing.Design;
using System.Linq.Expressions;
using System.Xml.Serialization;
using static Device.SlaveLibrary;
using static Device.XMLSlaveConfig;
using System.Diagnostics.CodeAnalysis;

namespace Device
{
    #region Profiles

    public class XMLSlaveLibrary : IXMLFormat<SlaveLibrary>
    {
        [XmlArray("Profiles"), XmlArrayItem("PRF")]    //Profiles for cross-compatible devices
        public XMLSlaveProfile[] Profiles { get; set; }

        [XmlArray("JALDANIXSlaves"), XmlArrayItem("SLV")]   //Slave List
        public XMLVSIConfig[] MappedJALDANIX { get; set; }

        [XmlArray("ASISlaves"), XmlArrayItem("SLV")]   //Slave List
        public XMLASIConfig[] MappedASI { get; set; }

        [XmlArray("ECATSlaves"), XmlArrayItem("SLV")]   //Slave List
        public XMLECATConfig[] MappedECAT { get; set; }
        public XMLSlaveLibrary() { }

        public XMLSlaveLibrary(SlaveLibrary library)
        {
            ConvertToXML(library);
        }

        public bool ConvertToXML(SlaveLibrary obj)
        {
            Profiles = obj.Profiles.Select(x => new XMLSlaveProfile(x)).ToArray();

            // These getters return only mapped slots, so unmapped ones are not saved; the arrays
            // hold the library's own config objects, not copies.
            MappedJALDANIX = obj.MappedJALDANIX;
            MappedASI = obj.MappedASI;
            MappedECAT = obj.MappedECAT;
            return true;
        }

        public bool ConvertFromXML([NotNullWhen(true)] out SlaveLibrary? obj)
        {
            // A null array from a missing XML element leaves that protocol's default slots in
            // place; ToArray copies the array but not the configs in it.
            obj = new SlaveLibrary()
            {
                MappedJALDANIX = MappedJALDANIX?.ToArray(),
                MappedASI = MappedASI?.ToArray(),
                MappedECAT = MappedECAT?.ToArray(),
            };

            // When the element is absent, Profiles keeps the empty array the new library starts
            // with.
            if (Profiles != null)
            {
                List<SlaveProfile> profiles = new();

                foreach (XMLSlaveProfile profile in Profiles)
                {
                    if (profile.ConvertFromXML(out var finishedProfile))
                        profiles.Add(finishedProfile);
                }

                obj.Profiles = profiles.ToArray();
            }

            return true;
        }

    }

    public class XMLSlaveProfileArray : IXMLFormat<SlaveProfile[]>
    {
        public XMLSlaveProfile[] SlaveProfiles = Array.Empty<XMLSlaveProfile>();

        private XMLSlaveProfileArray() { }

        public XMLSlaveProfileArray(IEnumerable<SlaveProfile> slaveProfiles)
        {
            SlaveProfiles = slaveProfiles.Select(x => new XMLSlaveProfile(x)).ToArray();
        }

        public bool ConvertToXML(SlaveProfile[] obj)
        {
            SlaveProfiles = obj.Select(x => new XMLSlaveProfile(x)).ToArray();
            return true;
        }

        public bool ConvertFromXML([NotNullWhen(true)] out SlaveProfile[]? obj)
        {
            if (SlaveProfiles == null)
            {
                obj = null;
                return false;
            }

            List<SlaveProfile> profiles = new();
            foreach (XMLSlaveProfile library in SlaveProfiles)
            {
                if (library.ConvertFromXML(out var finishedProfile))
                    profiles.Add(finishedProfile);
            }

            obj = profiles.ToArray();

            return true;
        }
    }

    #endregion
}
