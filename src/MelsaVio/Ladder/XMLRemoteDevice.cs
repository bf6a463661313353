using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace MelsaVio.Ladder
{
    /// <summary>
    /// Remote device, saved by its MAC ID, protocol and layout position.
    /// </summary>
    public class XMLRemoteDevice : IXMLFormat<InstanceLibrary, RemoteDevice>, IXMLObject
    {
        [XmlAttribute("MAC")]
        public byte MacID { get; set; }

        [XmlAttribute("PROTO")]
        public InterlockProtocol Protocol { get; set; }

        [XmlAttribute("POS")]
        [DefaultValue(0)]
        public int Position { get; set; }

        public XMLRemoteDevice()
        {
        }

        public XMLRemoteDevice(InstanceLibrary context, RemoteDevice remoteDevice)
        {
            ConvertToXML(context, remoteDevice);
        }

        #region IXMLFormat
        public bool ConvertToXML(InstanceLibrary context, RemoteDevice obj)
        {
            MacID = obj.MacID;
            Protocol = obj.Protocol;
            Position = obj.Position;

            return true;
        }

        public bool ConvertFromXML(InstanceLibrary context, [NotNullWhen(returnValue: true)] out RemoteDevice obj)
        {
            obj = new RemoteDevice()
            {
                MacID = MacID,
                Protocol = Protocol,
                Position = Position
            };

            return true;
        }
        #endregion

        public override bool Equals(object? obj)
        {
            return obj is XMLRemoteDevice o &&
                MacID == o.MacID &&
                Protocol == o.Protocol &&
                Position == o.Position;
        }
    }

    /// <summary>
    /// Interlock between a ladder instance and a remote device. The instance is saved by name and
    /// the device by its index in the library's remote device list.
    /// </summary>
    public class XMLRemoteInterlock : IXMLFormat<InstanceLibrary, RemoteInterlock>, IXMLObject
    {
        [XmlAttribute("INST")]
        public string? InstanceName { get; set; }

        [XmlAttribute("DEV")]
        public int DeviceIndex { get; set; }

        [XmlAttribute("CH1")]
        [DefaultValue(0)]
        public byte ChannelLocal { get; set; }

        [XmlAttribute("CH2")]
        [DefaultValue(0)]
        public byte ChannelRemote { get; set; }

        public XMLRemoteInterlock()
        {
        }

        public XMLRemoteInterlock(InstanceLibrary context, RemoteInterlock remoteInterlock)
        {
            ConvertToXML(context, remoteInterlock);
        }

        #region IXMLFormat
        public bool ConvertToXML(InstanceLibrary context, RemoteInterlock obj)
        {
            InstanceName = obj.LadderInstance.Name;
            DeviceIndex = context.RemoteDevices.IndexOf(obj.RemoteDevice);
            ChannelLocal = obj.ChannelLocal;
            ChannelRemote = obj.ChannelRemote;

            return DeviceIndex >= 0;
        }

        /// <summary>
        /// Instances and remote devices must be loaded into the context before the remote
        /// interlocks.
        /// </summary>
        public bool ConvertFromXML(InstanceLibrary context, [NotNullWhen(returnValue: true)] out RemoteInterlock obj)
        {
            obj = default;

            if (InstanceName == null)
                return false;

            // Fails if the name does not resolve to an instance or the index to a remote device.
            if (context[InstanceName] is not LadderInstance instance || DeviceIndex < 0 || DeviceIndex >= context.RemoteDevices.Count)
                return false;

            obj = new RemoteInterlock(instance, context.RemoteDevices[DeviceIndex], ChannelLocal, ChannelRemote);

            return true;
        }
        #endregion

        public override bool Equals(object? obj)
        {
            return obj is XMLRemoteInterlock o &&
                InstanceName == o.InstanceName &&
                DeviceIndex == o.DeviceIndex &&
                ChannelLocal == o.ChannelLocal &&
                ChannelRemote == o.ChannelRemote;
        }
    }
}
