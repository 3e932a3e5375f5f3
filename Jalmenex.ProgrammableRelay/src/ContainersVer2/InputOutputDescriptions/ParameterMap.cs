using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.ProgrammableRelay.ContainersVer2.InputOutputDescriptions
{
    /// <summary>
    /// Type of the pin of an input or output for each value of its mode parameter.
    /// </summary>
    [Serializable]
    public class ParameterMap
    {
        public List<ParameterMapItem> Items { get; set; } = new List<ParameterMapItem>();

        /// <summary>
        /// The type for the value of the mode, as the container writes it; null for a value that
        /// the map does not name.
        /// </summary>
        public VariableType? GetTypeByModeValue(string modeValue)
        {
            return Items.FirstOrDefault(item => string.Equals(item.ModeValue, modeValue, StringComparison.Ordinal))?.PinType;
        }
    }

    [Serializable]
    public class ParameterMapItem
    {
        public string ModeValue { get; set; }

        public VariableType PinType { get; set; }
    }
}
