/*
 * A specification matching variables with at least one VariableReferenceFromContainer whose
 * ReferenceAction equals the one given at construction. Other reference types are ignored, and a
 * variable without references never matches.
 */
using System.Linq;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications;
public sealed class VariableWithReferenceFromSimpleContainer : ISpecification<BaseVariableInfo>
{
    private readonly ReferenceAction _referenceAction;

    public VariableWithReferenceFromSimpleContainer(ReferenceAction referenceAction)
    {
        _referenceAction = referenceAction;
    }

    public bool IsSatisfied(BaseVariableInfo entity)
    {
        return entity.GetReferences().OfType<VariableReferenceFromContainer>().Any(item => item.ReferenceAction == _referenceAction);
    }
}
