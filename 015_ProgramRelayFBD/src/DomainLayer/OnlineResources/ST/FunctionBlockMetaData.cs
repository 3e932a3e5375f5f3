using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;

namespace ProgramRelayFBD.DomainLayer.OnlineResources.ST
{
    /// <summary>
    /// Description of a structured-text function block of the component library: its inputs and
    /// outputs and the label of the saved version.
    /// </summary>
    [Serializable]
    public class FunctionBlockMetaData : ComponentMetaDataBase
    {
        public FunctionBlockMetaData(IEnumerable<ComponentPinMetaData> inputs, IEnumerable<ComponentPinMetaData> outputs)
        {
            Inputs = inputs.ToList();
            Outputs = outputs.ToList();
        }

        public override ComponentTypesEnum Type => ComponentTypesEnum.FunctionBlock;

        public IReadOnlyList<ComponentPinMetaData> Inputs { get; }

        public IReadOnlyList<ComponentPinMetaData> Outputs { get; }

        public bool HasPassword { get; set; }

        /// <summary>
        /// Changes with every saved change of the source.
        /// </summary>
        public Guid ModificationLabel { get; set; }
    }
}
