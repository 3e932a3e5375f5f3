/*
 * Matches retain standard variables whose external references exist and are all reads; non-retain
 * or non-standard variables give false.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    using System.Linq;
    using Jalmenex.ProgrammableRelay;

    public sealed class CopyRetainVariableToOutputSpecification : DomainTemplates.ISpecification<BaseVariableInfo>
    {
        public bool IsSatisfied(BaseVariableInfo variableInfo)
        {
            if (variableInfo is not StandardVariableInfo || !variableInfo.IsRetain)
            {
                return false;
            }

            var variableReferences = variableInfo.GetReferences()
                .Where(item => item.IsExternal())
                .ToList();

            // A retain variable with no external references is not matched. Example: {external
            // Read, external Write} gives false.
            if (variableReferences.Count > 0)
            {
                return variableReferences.All(item => item.ReferenceAction == ReferenceAction.Read);
            }

            return false;
        }
    }
}
