using System.IO;

namespace MelsaVio.Device
{
    /// <summary>
    /// One EtherCAT PDO assignment (RxPDO 0x16xx or TxPDO 0x1Axx) and the objects mapped into it.
    /// PdoObjectCount must equal the length of PdoOBJ.
    /// </summary>
    public class ECxPDOMap : ICompilable
    {
        public int PdoID { get; set; }
        public bool IsFixed { get; set; }
        public bool IsMandatory { get; set; }
        public int PdoObjectCount { get; set; }
        public PdoObject[] PdoOBJ { get; set; } = [];

        /// <summary>
        /// Writes the PDO index as 16 bits, the two flags as bytes and the object count as 32 bits,
        /// then one 32-bit mapping entry per object in the EtherCAT mapping format:
        /// index &lt;&lt; 16 | subindex &lt;&lt; 8 | bit length.
        /// </summary>
        public bool Compile(BinaryWriter writer)
        {
            writer.Write((ushort)PdoID);
            writer.Write(IsFixed);
            writer.Write(IsMandatory);
            writer.Write((uint)PdoObjectCount);
            foreach (var pdo in PdoOBJ)
            {
                writer.Write((uint)(((pdo.ObjectID & 0xFFFF) << 16) | ((pdo.SubIndex & 0xFF) << 8) | (pdo.LengthBits & 0xFF)));
            }
            return true;
        }
    }

    /// <summary>
    /// One object mapped into a PDO. Offset is the byte offset in the process image; Name, Units,
    /// Format and UtilizedBits only control how the IDE shows the value.
    /// </summary>
    public class PdoObject
    {
        public string Name { get; set; } = "";
        public string Units { get; set; } = "";
        public int ObjectID { get; set; }
        public int SubIndex { get; set; }
        public int LengthBits { get; set; }
        public int Offset { get; set; }
        public PDOFormat Format { get; set; }
        /// <summary>
        /// Number of low bits that carry data; 0 shows the whole value.
        /// </summary>
        public int UtilizedBits { get; set; }
    }
}
