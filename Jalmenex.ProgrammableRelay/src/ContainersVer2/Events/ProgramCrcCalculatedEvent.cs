using DomainTemplates;

namespace Jalmenex.ProgrammableRelay.ContainersVer2.Events
{
    /// <summary>
    /// Raised when the checksum of the program that the device gets is known.
    /// </summary>
    public sealed class ProgramCrcCalculatedEvent : DomainEvent
    {
        public ProgramCrcCalculatedEvent(uint crc)
        {
            Crc = crc;
        }

        public uint Crc { get; }
    }
}
