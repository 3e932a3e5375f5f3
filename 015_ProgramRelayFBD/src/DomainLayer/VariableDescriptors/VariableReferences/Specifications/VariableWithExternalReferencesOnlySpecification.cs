/*
 * Matches variables that have references and whose references are all external.
 */
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications
{
    internal sealed class VariableWithExternalReferencesOnlySpecification : ISpecification<BaseVariableInfo>
    {
        public bool IsSatisfied(BaseVariableInfo entity)
        {
            var references = entity.GetReferences().ToList();

            // The count check is needed because All returns true on an empty list.
            return references.Count > 0 && references.All(item => item.IsExternal());
        }
    }
}
