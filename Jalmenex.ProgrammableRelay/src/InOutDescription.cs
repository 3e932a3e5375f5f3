using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Jalmenex.ProgrammableRelay.ContainersVer2;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// An input or output of the device or of an extension module.
    /// </summary>
    [Serializable]
    public class InOutDescription : IInputOutputDescription
    {
        public string Title { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Type of the pin as the scheme shows it.
        /// </summary>
        public VariableType PinType { get; set; }

        /// <summary>
        /// Type of the value in the device, which may be wider than the pin's; Unknown when it is
        /// the pin's.
        /// </summary>
        public VariableType RealVariableType { get; set; } = VariableType.Unknown;

        public int VariableIndex { get; set; }

        /// <summary>
        /// Container and parameter that set the input or output up.
        /// </summary>
        public string ContainerName { get; set; }

        public int ParameterId { get; set; }

        /// <summary>
        /// Module and maker of the extension module that the input or output belongs to.
        /// </summary>
        public string ModuleName { get; set; }

        public string Company { get; set; }

        /// <summary>
        /// True when the value is a mask of bits; null when the type of the pin decides.
        /// </summary>
        public bool? UsedBitMask { get; set; }

        [XmlIgnore]
        public List<object> Extensions { get; } = new List<object>();

        IEnumerable<object> IInputOutputDescription.Extensions => Extensions;

        public ParameterLocation CreateContainerParameterLocation()
        {
            return new ParameterLocation(ContainerName, ParameterId);
        }
    }
}
