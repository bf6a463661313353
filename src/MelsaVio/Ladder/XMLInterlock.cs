/*
 * Serializes an interlock between two ladder instances as XML attributes, storing each instance by
 * name with a channel byte. It rebuilds the Interlock by resolving those names through an
 * InstanceLibrary.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace MelsaVio.Ladder
{
    public class XMLInterlock : IXMLFormat<InstanceLibrary, Interlock>, IXMLObject
    {
        [XmlAttribute("INST1")]
        public string? Name1 { get; set; }

        [XmlAttribute("INST2")]
        public string? Name2 { get; set; }

        [XmlAttribute("CH1")]
        [DefaultValue(0)]
        public byte Channel1 { get; set; }

        [XmlAttribute("CH2")]
        [DefaultValue(0)]
        public byte Channel2 { get; set; }

        public XMLInterlock()
        {
        }

        public XMLInterlock(InstanceLibrary context, Interlock interlock)
        {
            ConvertToXML(context, interlock);
        }

        #region IXMLFormat
        /// <summary>
        /// Copies the two names and channels across unchanged, without consulting the context, and
        /// always returns true.
        /// </summary>
        public bool ConvertToXML(InstanceLibrary context, Interlock obj)
        {
            Channel1 = obj.Channel1;
            Channel2 = obj.Channel2;

            Name1 = obj.Name1;
            Name2 = obj.Name2;

            return true;
        }

        /// <summary>
        /// Returns false with obj left default if either name is absent or does not resolve to a
        /// LadderInstance in the context. Both names must resolve before an Interlock is built.
        /// </summary>
        public bool ConvertFromXML(InstanceLibrary context, [NotNullWhen(returnValue: true)] out Interlock obj)
        {
            obj = default;

            if (Name1 == null || Name2 == null)
                return false;

            if (context[Name1] is not LadderInstance instance1 || context[Name2] is not LadderInstance instance2)
                return false;

            obj = new Interlock()
            {
                Channel1 = Channel1,
                Channel2 = Channel2,

                Instance1 = instance1,
                Instance2 = instance2
            };

            return true;
        }
        #endregion

        /// <summary>
        /// Equality covers only the four serialized values, so separately built copies of one link
        /// compare equal.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return obj is XMLInterlock o &&
                Name1 == o.Name1 &&
                Name2 == o.Name2 &&
                Channel1 == o.Channel1 &&
                Channel2 == o.Channel2;
        }
    }
}
