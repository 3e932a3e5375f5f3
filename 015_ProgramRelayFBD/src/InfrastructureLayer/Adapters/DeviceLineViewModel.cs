using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Линейка устройств в окне выбора устройства: устройства, чья линейка (DeviceLine) входит в ее
    /// имя, показываются вместе.
    /// </summary>
    internal sealed class DeviceLineViewModel
    {
        public string Name { get; set; } = string.Empty;

        public string DisplayName { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public string ImagePath { get; set; } = string.Empty;

        public string[] DescriptionItems { get; set; } = Array.Empty<string>();

        public override string ToString() => DisplayName;
    }
}
