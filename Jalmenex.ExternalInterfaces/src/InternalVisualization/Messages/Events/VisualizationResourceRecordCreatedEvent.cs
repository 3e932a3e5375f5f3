using DomainTemplates;

namespace Jalmenex.ExternalInterfaces.InternalVisualization.Messages.Events
{
    /// <summary>
    /// Raised by the visualization module when it has made a file of resources that goes into the
    /// program at the given Modbus address.
    /// </summary>
    public sealed class VisualizationResourceRecordCreatedEvent : DomainEvent
    {
        public VisualizationResourceRecordCreatedEvent(int address, string name, byte[] data)
        {
            Address = address;
            Name = name;
            Data = data;
        }

        public int Address { get; }

        public string Name { get; }

        public byte[] Data { get; }
    }
}
