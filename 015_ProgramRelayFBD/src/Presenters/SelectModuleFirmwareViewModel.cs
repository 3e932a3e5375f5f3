using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// Страница выбора прошивки модуля расширения: модули, для которых есть прошивка, и слот
    /// подключенного прибора, в котором стоит модуль. До модуля связь идет через прибор.
    /// </summary>
    public sealed class SelectModuleFirmwareViewModel
    {
        private readonly Device _mainDevice;
        private readonly DeviceDescription _connectedDescription;

        internal SelectModuleFirmwareViewModel(SelectFirmwarePresenter presenter, Device mainDevice, DeviceDescription connectedDescription,
            IEnumerable<DeviceDescriptionFirmwareVersion> moduleDescriptions)
        {
            Presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
            _mainDevice = mainDevice;
            _connectedDescription = connectedDescription;
            ModuleDescriptions = (moduleDescriptions ?? throw new ArgumentNullException(nameof(moduleDescriptions))).ToList();
        }

        public SelectFirmwarePresenter Presenter { get; }

        public IReadOnlyList<DeviceDescriptionFirmwareVersion> ModuleDescriptions { get; }

        /// <summary>
        /// Слоты расширения подключенного прибора; без подключенного прибора их нет.
        /// </summary>
        public uint SlotCount => (uint)(_connectedDescription?.ExtensionSlotCount ?? 0);

        /// <summary>
        /// The module is reached through the connected device, so without one it cannot be chosen.
        /// </summary>
        public IDevice GetModuleDevice(uint slotNumber, DeviceDescription moduleDescription)
        {
            if (_connectedDescription == null || _mainDevice == null)
                throw new InvalidOperationException(Resources.String32);

            var switchService = _mainDevice.DetectSwitchingDeviceService(_connectedDescription)
                                ?? throw new InvalidOperationException(Resources.String32);
            return switchService.SwitchToDevice(slotNumber, moduleDescription.Name);
        }
    }
}
