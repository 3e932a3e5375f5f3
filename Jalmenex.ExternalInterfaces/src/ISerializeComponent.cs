using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// What the host offers to the visualization module for copying its components with the
    /// variables they use.
    /// </summary>
    public interface ISerializeComponent
    {
        /// <summary>
        /// The variables as text that UnpackVariablesFromString reads back.
        /// </summary>
        string PackVariablesToString(IEnumerable<IVariableDescriptor> variables);

        /// <summary>
        /// The variables of the text in the project: existing ones where they match, added ones
        /// otherwise.
        /// </summary>
        Task<IEnumerable<IVariableDescriptor>> UnpackVariablesFromString(string variables);

        /// <summary>
        /// Serializes the references to variables that a component holds.
        /// </summary>
        ISurrogateSelector CreateVariableSurrogateSelector();
    }
}
