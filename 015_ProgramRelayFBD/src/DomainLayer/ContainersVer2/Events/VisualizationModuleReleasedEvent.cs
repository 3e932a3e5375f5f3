using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events
{
    /// <summary>
    /// Визуализация была освобождена
    /// </summary>
    public class VisualizationModuleReleasedEvent : DomainEvent
    {
    }
}
