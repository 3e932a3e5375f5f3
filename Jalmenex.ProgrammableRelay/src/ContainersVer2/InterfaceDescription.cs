using System;

namespace Jalmenex.ProgrammableRelay.ContainersVer2
{
    /// <summary>
    /// A network interface of the device and the parameters that set it up.
    /// </summary>
    [Serializable]
    public class InterfaceDescription
    {
        public string Name { get; set; }

        /// <summary>
        /// Name of the interface as the user sees it.
        /// </summary>
        public string DisplayName { get; set; }

        public InterfaceType InterfaceType { get; set; }

        /// <summary>
        /// Parameter that makes the interface a master or a slave.
        /// </summary>
        public ParameterDescription InterfaceModeParameter { get; set; } = new ParameterDescription();

        /// <summary>
        /// Parameter that holds the pause between two requests of the master.
        /// </summary>
        public ParameterDescription IntervalBetweenRequests { get; set; } = new ParameterDescription();

        /// <summary>
        /// Bits of the interface in the masks of the inputs and outputs of the master.
        /// </summary>
        public int InputNumber { get; set; }

        public int OutputNumber { get; set; }
    }
}
