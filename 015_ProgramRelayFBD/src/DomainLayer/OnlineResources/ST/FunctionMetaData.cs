using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;

namespace ProgramRelayFBD.DomainLayer.OnlineResources.ST
{
    /// <summary>
    /// Description of a structured-text function of the component library: its inputs, its output
    /// (null when it has none) and the label of the saved version.
    /// </summary>
    [Serializable]
    public class FunctionMetaData : ComponentMetaDataBase
    {
        public FunctionMetaData(IEnumerable<ComponentPinMetaData> inputs)
        {
            Inputs = inputs.ToList();
        }

        public override ComponentTypesEnum Type => ComponentTypesEnum.Function;

        public IReadOnlyList<ComponentPinMetaData> Inputs { get; }

        public ComponentPinMetaData Output { get; set; }

        public bool HasPassword { get; set; }

        /// <summary>
        /// Changes with every saved change of the source.
        /// </summary>
        public Guid ModificationLabel { get; set; }
    }
}
