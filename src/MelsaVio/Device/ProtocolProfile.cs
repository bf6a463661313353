using System.IO;
using System.Xml.Serialization;
using MelsaVio.Ladder;

namespace MelsaVio.Device
{
    //Protocol Specific Profile Base
    [XmlInclude(typeof(ECATProfile))]
    [XmlInclude(typeof(JALDANIXProfile))]
    public abstract class ProtocolProfile : ICompilable
    {

        public abstract bool Compile(BinaryWriter writer);

        /// <summary>
        /// Resolves the communication address from the scope and memory address values
        /// </summary>
        /// <param name="project"></param>
        /// <param name="scope"></param>
        /// <param name="type"></param>
        /// <param name="index"></param>
        /// <param name="attribute"></param>
        /// <param name="bitmask"></param>
        /// <returns>Returns the file address mapped to the local controller. Returns null if mapping is not possible or invalid</returns>
        public abstract PhysicalAddress? LogicalToPhysical(Project project, FileScope scope, FileType type, byte index, FileAttribute attribute, uint bitmask = 0);

        public PhysicalAddress? LogicalToPhysical(Project project, LogicalAddress address)
        {
            return LogicalToPhysical(project, address.Scope, address.Type, address.Index, address.Attribute, address.Bitmask);
        }

    }
}
