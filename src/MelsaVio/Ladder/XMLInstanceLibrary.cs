/*
 * Mirrors an InstanceLibrary as an XML-serializable object. ConvertToXML copies the main instance,
 * section instances, interlocks, remote devices and remote interlocks into element arrays, and
 * ConvertFromXML rebuilds a new library from them. The rebuild order is main instance, section
 * instances, remote devices, interlocks, then remote interlocks, so instances are already in the
 * library when interlocks are converted. Items that fail conversion are skipped rather than
 * failing the load, and Equals compares the arrays element by element.
 */
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Xml.Serialization;

namespace MelsaVio.Ladder
{
    public class XMLInstanceLibrary : IXMLFormat<LadderLibrary, InstanceLibrary>
    {
        /// <summary>
        /// Parameterless constructor used by XmlSerializer; all properties start null.
        /// </summary>
        public XMLInstanceLibrary() { }
        /// <summary>
        /// Fills the properties from a live library, passing that library's own LadderLibrary.
        /// </summary>
        public XMLInstanceLibrary(InstanceLibrary instanceLibrary)
        {
            ConvertToXML(instanceLibrary.LadderLibrary, instanceLibrary);
        }

        [XmlElement(nameof(MainInst))]
        public XMLLadderInstance? MainInst { get; set; }

        /// <summary>
        /// Section instances only; Main is stored separately in MainInst.
        /// </summary>
        [XmlArray(nameof(Instances))]
        [XmlArrayItem(ElementName = "Inst")]
        public XMLLadderInstance[]? Instances { get; set; }

        [XmlArray(nameof(RemoteDevices))]
        [XmlArrayItem(ElementName = "Device")]
        public XMLRemoteDevice[]? RemoteDevices { get; set; }

        [XmlArray(nameof(Interlocks))]
        [XmlArrayItem(ElementName = "XLK")]
        public XMLInterlock[]? Interlocks { get; set; }

        /// <summary>
        /// Uses the same XLK item name as Interlocks; the enclosing array element tells the two
        /// apart.
        /// </summary>
        [XmlArray(nameof(RemoteInterlocks))]
        [XmlArrayItem(ElementName = "XLK")]
        public XMLRemoteInterlock[]? RemoteInterlocks { get; set; }

        public bool ConvertFromXML(LadderLibrary ladderLibrary, [NotNullWhen(true)] out InstanceLibrary? instanceLibrary)
        {
            // The constructor already creates a default Main, which is replaced only when MainInst
            // converts successfully.
            instanceLibrary = new InstanceLibrary(ladderLibrary);

            if (MainInst != null)
            {
                if(MainInst.ConvertFromXML(instanceLibrary, out var mainInst))
                {
                    instanceLibrary.MainInst = mainInst;
                }
            }

            if (Instances != null)
            {
                foreach (var instance in Instances)
                {
                    if (instance.ConvertFromXML(instanceLibrary, out var inst))
                    {
                        // AddInstance may rename an instance whose name is empty or duplicated,
                        // and it keeps the list sorted.
                        instanceLibrary.AddInstance(inst);
                    }
                }
            }

            if (RemoteDevices != null)
            {
                foreach (var device in RemoteDevices)
                {
                    if (device.ConvertFromXML(instanceLibrary, out var dev))
                    {
                        instanceLibrary.RemoteDevices.Add(dev);
                    }
                }
            }

            if (Interlocks != null)
            {
                foreach (var xlk in Interlocks)
                {
                    if (xlk.ConvertFromXML(instanceLibrary, out var iLock))
                    {
                        instanceLibrary.Interlocks.Add(iLock);
                    }
                }
            }

            if (RemoteInterlocks != null)
            {
                foreach (var xlk in RemoteInterlocks)
                {
                    if (xlk.ConvertFromXML(instanceLibrary, out var rLock))
                    {
                        instanceLibrary.RemoteInterlocks.Add(rLock);
                    }
                }
            }

            // Returns true even when some items were skipped.
            return true;
        }

        public bool ConvertToXML(LadderLibrary ladderLibrary, InstanceLibrary obj)
        {
            MainInst = new XMLLadderInstance(obj, obj.MainInst);
            Interlocks = [.. obj.Interlocks.Select(x => new XMLInterlock(obj, x))];
            // SectionInstances is already sorted, so the array keeps that order.
            Instances = obj.SectionInstances.Select(x => new XMLLadderInstance(obj, x)).ToArray();
            RemoteDevices = [.. obj.RemoteDevices.Select(x => new XMLRemoteDevice(obj, x))];
            RemoteInterlocks = [.. obj.RemoteInterlocks.Select(x => new XMLRemoteInterlock(obj, x))];
            return true;
        }

        public override bool Equals(object? obj)
        {
            if (obj is not XMLInstanceLibrary other)
            {
                return false;
            }

            // A null array and an empty one count as unequal. Order matters, since SequenceEqual
            // compares position by position using each element's Equals.
            if (Instances != null || other.Instances != null)
            {
                if (Instances == null || other.Instances == null)
                {
                    return false;
                }

                if (Instances.SequenceEqual(other.Instances) == false)
                {
                    return false;
                }
            }

            if (RemoteDevices != null || other.RemoteDevices != null)
            {
                if (RemoteDevices == null || other.RemoteDevices == null)
                {
                    return false;
                }

                if (RemoteDevices.SequenceEqual(other.RemoteDevices) == false)
                {
                    return false;
                }
            }

            if (Interlocks != null || other.Interlocks != null)
            {
                if (Interlocks == null || other.Interlocks == null)
                {
                    return false;
                }

                if (Interlocks.SequenceEqual(other.Interlocks) == false)
                {
                    return false;
                }
            }

            if (RemoteInterlocks != null || other.RemoteInterlocks != null)
            {
                if (RemoteInterlocks == null || other.RemoteInterlocks == null)
                {
                    return false;
                }

                if (RemoteInterlocks.SequenceEqual(other.RemoteInterlocks) == false)
                {
                    return false;
                }
            }

            // The static object.Equals handles a null MainInst on either side before calling the
            // element's Equals.
            return Equals(MainInst, other.MainInst);
        }
    }
}
