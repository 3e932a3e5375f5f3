using System.ComponentModel;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Строка таблицы выбора устройства.
    /// </summary>
    internal sealed class DeviceDescriptionViewModel
    {
        public DeviceDescriptionViewModel(IDeviceTarget target, DeviceInterfacesDescriptionBuilder interfacesDescriptionBuilder)
        {
            Descriptor = target.GetDeviceDescription();
            Name = target.DeviceName;
            Interfaces = interfacesDescriptionBuilder.BuildDescription(Descriptor);
        }

        public DeviceDescription Descriptor { get; }

        [DisplayName("Устройство")]
        public string Name { get; }

        [DisplayName("Интерфейсы")]
        public string Interfaces { get; }

        /// <summary>
        /// Пустой фильтр пропускает все устройства; иначе имя должно содержать текст фильтра без
        /// учета регистра.
        /// </summary>
        public bool Filter(string text)
        {
            return string.IsNullOrWhiteSpace(text)
                || (Name ?? string.Empty).IndexOf(text.Trim(), StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
