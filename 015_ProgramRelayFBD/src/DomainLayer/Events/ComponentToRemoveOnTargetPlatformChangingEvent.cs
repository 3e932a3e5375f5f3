using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Событие возникает перед изменением платформы устройства для того чтобы получить список всех
    /// объектов, затронутых этим изменением и по возможности предотвратить их удаление.
    /// </summary>
    internal class ComponentToRemoveOnTargetPlatformChangingEvent : DomainEvent
    {
        /// <summary>
        /// The description identifies one component that the platform change would remove.
        /// Subscribers receive one event per component.
        /// </summary>
        public ComponentToRemoveOnTargetPlatformChangingEvent(string componentDescription)
        {
            ComponentDescription = componentDescription;
        }

        public string ComponentDescription { get; }
    }
}
