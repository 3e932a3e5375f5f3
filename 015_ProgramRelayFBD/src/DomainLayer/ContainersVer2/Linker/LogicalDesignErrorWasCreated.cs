using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Linker
{
    /// <summary>
    /// произошла ошибка логического проектирования
    /// </summary>
    public sealed class LogicalDesignErrorWasCreated : DomainEvent
    {
    }
}
