using System;

namespace Jalmenex.ProgrammableRelay.ContainersVer2.InputOutputDescriptions
{
    /// <summary>
    /// How an input or output of a device is set up by a container: the container, the parameter
    /// that chooses the mode of the input or output, and the type of its pin in each mode.
    /// </summary>
    [Serializable]
    public class InputOutputDescription
    {
        public string ContainerName { get; set; }

        /// <summary>
        /// Id of the mode parameter; null for an input or output that has one mode only.
        /// </summary>
        public int? ModeParamId { get; set; }

        public ParameterMap ParameterMap { get; set; } = new ParameterMap();
    }
}
