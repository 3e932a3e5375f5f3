/*
 * Looks through a variable descriptor's references for a container reference that binds this same
 * variable and targets the given parameter unique id. When several qualify, the first wins; when
 * none match, the result is null.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Services
{
    using System.Linq;
    using Jalmenex.ProgrammableRelay;
    using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

    internal sealed class FindVariableReferenceService
    {
        internal VariableReferenceFromContainer FindByParameterId(int parameterUniqueId, IVariableDescriptor variableDescriptor)
        {
            var variableUniqueId = variableDescriptor.UniqueId;
            return variableDescriptor.GetReferences()
                .OfType<VariableReferenceFromContainer>()
                .FirstOrDefault(item =>
                    Equals(item.BindingVariableUniqueId, variableUniqueId) &&
                    Equals(parameterUniqueId, item.Parameter.ParameterUniqueId));
        }
    }
}
