namespace MelsaVio.Device
{
    /// <summary>
    /// One EtherCAT SDO entry a profile exposes for reading or writing. WarningMessage is shown
    /// before a write and ConfirmationMessage after a successful one; null shows nothing.
    /// </summary>
    public class SdoObject
    {
        public string Name { get; set; } = "";
        public int Index { get; set; }
        public int SubIndex { get; set; }
        public AccessType Access { get; set; }
        public int BitCount { get; set; }
        public ECATDataType DataType { get; set; }
        public SDODisplay Display { get; set; }
        public string? WarningMessage { get; set; }
        public string? ConfirmationMessage { get; set; }
    }
}
