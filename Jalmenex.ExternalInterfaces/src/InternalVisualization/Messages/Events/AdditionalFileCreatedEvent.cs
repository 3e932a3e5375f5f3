using DomainTemplates;

namespace Jalmenex.ExternalInterfaces.InternalVisualization.Messages.Events
{
    /// <summary>
    /// Raised by the visualization module when it has made a file that goes into the program.
    /// </summary>
    public sealed class AdditionalFileCreatedEvent : DomainEvent
    {
        public AdditionalFileCreatedEvent(string name, byte[] data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; }

        public byte[] Data { get; }
    }
}
