/*
 * A generic specification: a variable matches when it is non-null and has any reference of
 * TReference or of a type derived from it.
 */
using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications;
internal sealed class VariableWithReferenceOfTypeSpecification<TReference> : ISpecification<BaseVariableInfo> where TReference : BaseReferenceToVariableDescriptor
{
    public bool IsSatisfied(BaseVariableInfo entity)
    {
        return entity != null && entity.GetReferences().OfType<TReference>().Any();
    }
}
