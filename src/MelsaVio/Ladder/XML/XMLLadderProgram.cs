/*
 * Converts one ladder program to and from its XML form: name, description, header style, auto-run
 * flag, slave device profiles and rungs. Each rung is delegated to XMLRung. Writing filters out
 * two specific protocol and profile pairings and clears AddressDB. Equality compares the address
 * table, profiles, rungs and every scalar attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Serialization;

namespace MelsaVio.Ladder.XML
{
    public class XMLLadderProgram : IXMLFormat<LadderProgram>
    {
        [XmlElement("DevProfile")]
        public List<XMLSlaveProfileEntry> SlaveProfiles { get; set; } = new List<XMLSlaveProfileEntry>();
        [XmlAttribute("Name")]
        [DefaultValue("")]
        public string Name { get; set; } = "";
        [XmlAttribute("Cmt")]
        [DefaultValue("")]
        public string Description { get; set; } = "";

        /// <summary>
        /// HdrSz and HdrClr are omitted when they equal 12 and -1. The value -1 as an ARGB integer
        /// has all bits set, which is opaque white.
        /// </summary>
        [XmlAttribute("HdrSz")]
        [DefaultValue(12)]
        public int HeaderSize { get; set; } = 12;

        [XmlAttribute("HdrClr")]
        [DefaultValue(-1)]
        public int HeaderColor { get; set; } = -1;
        public XMLLadderProgram() { }

        public XMLLadderProgram(LadderProgram ladder)
        {
            ConvertToXML(ladder);
        }

        [XmlElement]
        [DefaultValue(null)]
        public XMLAddressDB AddressDB { get; set; }
        [XmlElement("Rungs")]
        public XMLRung[] Rungs { get; set; }

        [XmlAttribute("AuRn")]
        [DefaultValue(false)]
        public bool AutoRun { get; set; }

        public bool ConvertToXML(LadderProgram obj)
        {
            var profiles = new List<XMLSlaveProfileEntry>();
            // Each key's ToString text becomes SCOPE and the profile name becomes PROF. A pair
            // matching either protocol and profile combination checked below is skipped.
            foreach (var (key, value) in obj.SlaveProfiles)
            {
                if (key.SlaveProtocol == Device.SlaveProtocol.ECAT && value == Device.SlaveProfile.ProfGX20.Name)
                {
                    continue;
                }
                if (key.SlaveProtocol == Device.SlaveProtocol.JALDANIX && value == Device.SlaveProfile.Prof3GOCTO.Name)
                {
                    continue;
                }
                var profEntry = new XMLSlaveProfileEntry()
                {
                    scope = key.ToString(),
                    profileName = value,
                };
                profiles.Add(profEntry);
            }


            // AddressDB is cleared on every write, so a reused instance keeps no table from an
            // earlier conversion and the element is omitted.
            AddressDB = null;
            AutoRun = obj.AutoRun;
            Description = obj.Description;
            Name = obj.Name;
            Rungs = obj.Rungs.Select(x => new XMLRung(x)).ToArray();
            SlaveProfiles = profiles;
            HeaderSize = obj.HeaderSize;
            // Colors are stored as signed ARGB integers and restored with Color.FromArgb, so named
            // colors come back as plain ARGB colors with the same channels.
            HeaderColor = obj.HeaderColor.ToArgb();
            return true;
        }

        public bool ConvertFromXML([NotNullWhen(true)] out LadderProgram obj)
        {
            obj = new LadderProgram()
            {
                AutoRun = AutoRun,
                Description = Description,
                HeaderSize = HeaderSize,
                HeaderColor = System.Drawing.Color.FromArgb(HeaderColor),
                Name = Name,
                Rungs = Rungs?.Select(x => x.ConvertFromXML(out Rung oX) ? oX : new()).ToArray() ?? []
            };
            return true;
        }

        public override bool Equals(object obj)
        {
            if (obj is not XMLLadderProgram prog)
                return false;

            if (!Equals(AddressDB, prog.AddressDB))
            {
                return false;
            }
            if (!SlaveProfiles.SequenceEqual(prog.SlaveProfiles))
            {
                return false;
            }

            // Rung arrays are compared only if either side has one; null and an empty array count
            // as different.
            if (Rungs != null || prog.Rungs != null)
            {
                if (Rungs == null || prog.Rungs == null)
                {
                    return false;
                }
                if (!Rungs.SequenceEqual(prog.Rungs))
                {
                    return false;
                }
            }

            if (AutoRun != prog.AutoRun)
            {
                return false;
            }
            if (Name != prog.Name)
            {
                return false;
            }
            if (Description != prog.Description)
            {
                return false;
            }
            if (HeaderSize != prog.HeaderSize)
            {
                return false;
            }
            if (HeaderColor != prog.HeaderColor)
            {
                return false;
            }
            return true;
        }
    }
}
