using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References;

/// <summary>
/// Ссылка параметра контейнера, который и читает, и пишет переменную: логика связывает такой
/// параметр с переменной как теневую копию, а не через сеть.
/// </summary>
public sealed class UseShadowCloneSpecification : ISpecification<BaseReferenceToVariableDescriptor>, ISpecification<IExternalReferenceToVariable>
{
    public bool IsSatisfied(BaseReferenceToVariableDescriptor reference)
    {
        return reference is IExternalReferenceToVariable external && IsSatisfied(external);
    }

    public bool IsSatisfied(IExternalReferenceToVariable reference)
    {
        return reference is VariableReferenceFromContainer && reference.ReferenceAction == ReferenceAction.Default;
    }
}
