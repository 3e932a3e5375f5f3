/*
 * Domain event raised with the variable whose name changed.
 */
using DomainTemplates;
namespace ProgramRelayFBD.DomainLayer.Events
{
    using Jalmenex.General;

    public sealed class VariableNameChangedEvent : DomainEvent
    {
        public BaseVariableInfo VariableInfo { get; }

        public VariableNameChangedEvent(BaseVariableInfo variableInfo)
        {
            this.VariableInfo = variableInfo;
        }
    }
}
