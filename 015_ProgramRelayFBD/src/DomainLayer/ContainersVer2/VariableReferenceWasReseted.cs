using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    /// <summary>
    /// The holder of the reference has let go of the variable; the variable drops the reference.
    /// </summary>
    public sealed class VariableReferenceWasReseted : DomainEvent
    {
        public BaseReferenceToVariableDescriptor Reference { get; }

        public VariableReferenceWasReseted(BaseReferenceToVariableDescriptor reference)
        {
            Reference = reference;
        }
    }
}
