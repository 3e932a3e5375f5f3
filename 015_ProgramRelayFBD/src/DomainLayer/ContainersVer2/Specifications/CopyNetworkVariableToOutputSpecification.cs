/*
 * Decides whether a network variable has exactly one external writer and no internal reference
 * other than reads; non-network variables give false.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    using System.Linq;
    using Jalmenex.ProgrammableRelay;

    public sealed class CopyNetworkVariableToOutputSpecification : DomainTemplates.ISpecification<BaseVariableInfo>
    {
        public bool IsSatisfied(BaseVariableInfo variableInfo)
        {
            if (variableInfo is not NetworkVariableInfo)
            {
                return false;
            }

            var variableReferences = variableInfo.GetReferences().ToList();

            var externalWrite = variableReferences.Where(item => item.IsExternal() && item.ReferenceAction == ReferenceAction.Write)
                .ToList();

            // More than one external write is treated as an error, not as a false result.
            if (externalWrite.Count > 1)
            {
                throw new WritingExternalReferencesMoreOneException();
            }

            var internalReferences = variableReferences.Where(item => item.IsInternal())
                .ToList();

            // With one external writer, no internal references or only internal reads give true,
            // and any other internal action gives false. With no external writer the result is
            // false.
            if (externalWrite.Count == 1)
            {
                if (internalReferences.Count != 0)
                {
                    return internalReferences.All(item => item.ReferenceAction == ReferenceAction.Read);
                }

                return true;
            }

            return false;
        }
    }
}
