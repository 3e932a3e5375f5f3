using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using Jalmenex.ProgrammableRelay;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    /// <summary>
    /// Спецификация, проверяющая, является ли сетевая переменная входом для программы
    /// Necessary condition: Iff variableInfo is NetworkVariableInfo
    /// Sufficient condition: 
    /// 1. Variable has atleast one reference from visualization with action other than Default
    /// 2. Variable is not a parameter or its parameter is editable
    /// </summary>
    internal sealed class AdditionalInputOfNetworkVariableSpecification : ISpecification<BaseVariableInfo>
    {
        private readonly IMappingParameterRepository _mappingParameterRepository;

        internal AdditionalInputOfNetworkVariableSpecification(IMappingParameterRepository mappingParameterRepository)
        {
            _mappingParameterRepository = mappingParameterRepository;
        }

        /// <summary>
		/// Necessary condition: variableInfo : NetworkVariableInfo
		/// Sufficient condition:
        /// 1. Variable has atleast one reference from visualisation with action other than Default
		/// 2. Variable is not a parameter or its parameter is editable
		/// </summary>
        public bool IsSatisfied(BaseVariableInfo variableInfo)
        {
            // Only network variables are judged here. Any other kind of variable is never an
            // additional input.
            if(!(variableInfo is NetworkVariableInfo))
            {
                return false;
            }

            var referencesFromVisualization = variableInfo.GetReferences().OfType<VariableReferenceFromVisualization>().ToList();
            // Both branches come to the same rule. The variable qualifies if some visualization
            // reference has a non-Default action, or if its parameter is editable. With no
            // visualization references the first part cannot hold, so editability alone decides.
            // For network variables this is the exact negation of
            // AdditionalOutputOfNetworkVariableSpecification.
            var isInput = referencesFromVisualization.Count == 0 ?
                IsParameterEditable(variableInfo.UniqueId) :
                referencesFromVisualization.Any(item => item.ReferenceAction != ReferenceAction.Default) ||
                    IsParameterEditable(variableInfo.UniqueId);
            return isInput;
        }

        private bool IsParameterEditable(System.Guid variableUId)
        {
            var parameter = _mappingParameterRepository.LoadByVariableUniqueId(variableUId);
            // A variable with no mapped parameter counts as editable, so it qualifies as an input.
            return parameter == null || parameter.IsEditable;
        }
    }
}
