/*
 * Pairs a device scope string with its profile name for serialization.
 */
using System.Xml.Serialization;

namespace MelsaVio.Ladder.XML;

public class XMLSlaveProfileEntry
{
    [XmlAttribute("SCOPE")]
    public string scope;

    [XmlAttribute("PROF")]
    public string profileName;
}
