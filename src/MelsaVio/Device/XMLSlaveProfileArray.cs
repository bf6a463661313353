/*
 * Wraps an array of SlaveProfile for XML serialisation by converting each entry to an
 * XMLSlaveProfile, and converting back on load. ConvertFromXML skips any entry whose own
 * conversion fails rather than failing the whole array.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace MelsaVio.Device
{
    public class XMLSlaveProfileArray : IXMLFormat<SlaveProfile[]>, IXMLObject
    {
        public XMLSlaveProfile[] SlaveProfiles = Array.Empty<XMLSlaveProfile>();

        // Empty ctor - required for XML serializer
        XMLSlaveProfileArray()
        { }

        public XMLSlaveProfileArray(IEnumerable<SlaveProfile> slaveProfiles)
        {
            SlaveProfiles = slaveProfiles.Select(x => new XMLSlaveProfile(x)).ToArray();
        }

        public bool ConvertToXML(SlaveProfile[] obj)
        {
            // Replaces any previous contents and always reports success.
            SlaveProfiles = obj.Select(x => new XMLSlaveProfile(x)).ToArray();
            return true;
        }

        public bool ConvertFromXML([NotNullWhen(true)] out SlaveProfile[]? obj)
        {
            // A null array is the only case reported as failure; an empty array yields an empty
            // result.
            if (SlaveProfiles == null)
            {
                obj = null;
                return false;
            }

            var a = new List<SlaveProfile>();
            foreach (var profile in SlaveProfiles)
            {
                if (profile.ConvertFromXML(out var slaveProfile))
                {
                    a.Add(slaveProfile);
                }
            }

            obj = a.ToArray();
            return true;
        }
    }
}
