using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Jalmenex.ProgrammableRelay.ContainersVer2.InputOutputDescriptions
{
    /// <summary>
    /// The inputs and outputs of a device whose family keeps them in a file of their own beside
    /// the device description.
    /// </summary>
    [Serializable]
    [XmlRoot("InputOutputDescriptions")]
    public class ContainerInputOutputDescriptions
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(ContainerInputOutputDescriptions));

        public List<InOutDescription> InputDescriptions { get; set; } = new List<InOutDescription>();

        public List<InOutDescription> OutputDescriptions { get; set; } = new List<InOutDescription>();

        public static ContainerInputOutputDescriptions LoadDescriptions(Stream stream)
        {
            return (ContainerInputOutputDescriptions)Serializer.Deserialize(stream);
        }
    }
}
