/*
 * Serializes a project's ladder collection as one Main program element plus zero or more Ladder
 * elements, delegating each program to XMLLadderProgram. Reading builds a fresh LadderLibrary,
 * replaces its main program only when one converts, and adds each section in file order.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using System.Linq;

namespace MelsaVio.Ladder.XML;

public class XMLLadderLibrary : IXMLFormat<LadderLibrary>
{
    public XMLLadderLibrary() { }

    public XMLLadderLibrary(LadderLibrary ladderLibrary)
    {
        ConvertToXML(ladderLibrary);
    }

    [XmlElement("Main")]
    public XMLLadderProgram Main { get; set; }

    [XmlElement("Ladder")]
    public XMLLadderProgram[] Ladders { get; set; }

    public bool ConvertToXML(LadderLibrary obj)
    {
        Main = new XMLLadderProgram(obj.Main);
        // With no sections, Ladders stays null, so no Ladder elements are written.
        Ladders = obj.SectionLadders.Count > 0 ? obj.SectionLadders.Select(x => new XMLLadderProgram(x)).ToArray() : default;
        return true;
    }

    public bool ConvertFromXML([NotNullWhen(true)] out LadderLibrary obj)
    {
        obj = new LadderLibrary();
        if ((Main != null) && Main.ConvertFromXML(out LadderProgram mainProg))
        {
            obj.Main = mainProg;
        }
        if (Ladders != null)
        {
            foreach (var item in Ladders)
            {
                if (item.ConvertFromXML(out LadderProgram ladder))
                {
                    obj.Add(ladder);
                }
            }
        }
        return true;
    }

    public override bool Equals(object obj)
    {
        if (obj is not XMLLadderLibrary instance)
        {
            return false;
        }

        // Ladder arrays are compared only when at least one side has them, and two nulls count as
        // equal. Main is compared with the static Equals, so two null mains also match.
        if (Ladders != null || instance.Ladders != null)
        {
            if (Ladders == null || instance.Ladders == null)
            {
                return false;
            }
            if (!Ladders.SequenceEqual(instance.Ladders))
            {
                return false;
            }
        }

        return Equals(Main, instance.Main);
    }
}
