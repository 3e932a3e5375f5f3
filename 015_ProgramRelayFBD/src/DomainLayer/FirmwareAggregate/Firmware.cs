namespace ProgramRelayFBD.DomainLayer.FirmwareAggregate
{
    /// <summary>
    /// Файл прошивки устройства вместе с его версией.
    /// </summary>
    public sealed class Firmware
    {
        public Firmware(FirmwareVersion version, byte[] data)
        {
            Version = version;
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }

        public FirmwareVersion Version { get; }

        public byte[] Data { get; }
    }
}
