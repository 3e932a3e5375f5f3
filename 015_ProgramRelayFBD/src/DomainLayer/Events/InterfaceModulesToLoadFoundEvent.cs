using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Event that represents that interfaceing modules were found
    /// </summary>
    /// <remarks>
    /// This event was introduced in order to provide subscribers with
    /// opportunity to interface with module model info just created
    /// </remarks>
    public class InterfaceModulesToLoadFoundEvent : DomainEvent
    {
    }
}
