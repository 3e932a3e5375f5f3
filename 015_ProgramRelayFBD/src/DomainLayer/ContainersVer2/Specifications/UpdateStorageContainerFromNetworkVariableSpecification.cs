/*
 * Decides whether a network variable has an internal Write and an editable mapped parameter.
 * Editability is checked through the mapping repository supplied at construction.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    using System;
    using System.Linq;
    using Jalmenex.ProgrammableRelay;

    public sealed class UpdateStorageContainerFromNetworkVariableSpecification : DomainTemplates.ISpecification<BaseVariableInfo>
    {
        /// <summary>
        /// Required; the constructor rejects null so IsParameterEditable can call it without a
        /// check.
        /// </summary>
        private readonly IMappingParameterRepository _mappingParameterRepository;

        internal UpdateStorageContainerFromNetworkVariableSpecification(IMappingParameterRepository mappingParameterRepository)
        {
            _mappingParameterRepository = mappingParameterRepository ?? throw new ArgumentNullException(nameof(mappingParameterRepository));
        }

        public bool IsSatisfied(BaseVariableInfo variableInfo)
        {
            if (variableInfo is not NetworkVariableInfo)
            {
                return false;
            }

            // Any short-circuits, so the repository is consulted only once an internal Write is
            // found, and not at all for variables without one.
            return variableInfo.GetReferences().Where(item => item.IsInternal())
                .Any(item => item.ReferenceAction == ReferenceAction.Write && IsParameterEditable(variableInfo.UniqueId));
        }

        private bool IsParameterEditable(Guid variableUId)
        {
            var mappingParameter = _mappingParameterRepository.LoadByVariableUniqueId(variableUId);

            // A variable with no mapping parameter counts as editable, so only an explicit
            // non-editable mapping blocks the match.
            return mappingParameter == null || mappingParameter.IsEditable;
        }
    }
}
