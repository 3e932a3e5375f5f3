/*
 * Decides whether a standard variable is only read by the outside, judging its visualization and
 * slave-device references; any other kind of variable is never matched.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    using System.Linq;
    using Jalmenex.ProgrammableRelay;
    using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
    using ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;

    public sealed class AdditionalOutputOfStandardVariableSpecification :
        DomainTemplates.ISpecification<BaseVariableInfo>
    {
        public bool IsSatisfied(BaseVariableInfo variableInfo)
        {
            if (variableInfo is not StandardVariableInfo)
            {
                return false;
            }

            var referencesFromVisualization = variableInfo.GetReferences()
                .OfType<VariableReferenceFromVisualization>()
                .ToList();

            var referencesFromSlaveDevice = variableInfo.GetReferences()
                .OfType<VariableReferenceFromSlaveDevice>()
                .ToList();

            // A non-empty, all-Read visualization set satisfies at once. Otherwise slave-device
            // references must exist and all be Read. Example: visualization {ReadWrite} with slave
            // {Read} gives true, and with no slave references gives false.
            if (referencesFromVisualization.Count <= 0 || !referencesFromVisualization.All(
                    item => item.ReferenceAction == ReferenceAction.Read))
            {
                if (referencesFromSlaveDevice.Count > 0)
                {
                    return referencesFromSlaveDevice.All(item => item.ReferenceAction == ReferenceAction.Read);
                }

                return false;
            }

            return true;
        }
    }
}
