/*
 * A domain event that carries a parameter id and its new value. IsPinTypeChanged is the only
 * settable member, so it can be flagged after construction.
 */
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events
{
    /// <summary>
    /// Значение параметра изменилось.
    /// </summary>
    public sealed class ParameterValueChangedEvent : DomainEvent
    {
        public ParameterValueChangedEvent(object newValue, int parameterId)
        {
            NewValue = newValue;
            ParameterId = parameterId;
        }

        public object NewValue { get; }
        public bool IsPinTypeChanged { get; set; }
        public int ParameterId { get; }
    }
}
