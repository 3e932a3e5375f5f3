/*
 * Builds, on a worker thread, a list of text lines with bold markup describing the connected
 * device and each module detected in its slots, starting from the main device. Slot 0 stands for
 * the device itself: its version is read explicitly and its Dev value is compared with the
 * project's device. Every other slot is compared with the project module recorded for the same
 * slot number. The service only reports, so export is switched off and the export call throws
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.DeviceDiscovery;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer
{
    /// <summary>
    /// Сведения об устройстве, отвечающем по протоколу Jalmenex: имя и версия прибора и модулей в
    /// его слотах, сверенные с устройством и модулями проекта. Перенос в проект не предлагается.
    /// </summary>
    internal sealed class ReadDeviceInformationByJalmenexProtocolService : IReadDeviceInformationService
    {
        /// <summary>
        /// Description of the device the project is written for; only its Dev and Name are used, in
        /// the mismatch line for slot 0.
        /// </summary>
        private readonly DeviceDescription _projectDescription;
        /// <summary>
        /// Description of the device actually attached; its Name heads the report and its Dev
        /// selects the image and is compared with the project's.
        /// </summary>
        private readonly DeviceDescription _connectedDescription;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
        private readonly IDeviceTargetRepository _loadedTargetRepo;
        private readonly Device _device;

        public ReadDeviceInformationByJalmenexProtocolService(DeviceDescription projectDescription, DeviceDescription connectedDescription, DrawingDocument project,
            IProjectSettingsModelRepository projectSettingsModelRepo, IDeviceTargetRepository loadedTargetRepo, Device device)
        {
            _projectDescription = projectDescription ?? throw new ArgumentNullException(nameof(projectDescription));
            _connectedDescription = connectedDescription ?? throw new ArgumentNullException(nameof(connectedDescription));
            _projectSettingsModelRepo = projectSettingsModelRepo ?? throw new ArgumentNullException(nameof(projectSettingsModelRepo));
            _loadedTargetRepo = loadedTargetRepo ?? throw new ArgumentNullException(nameof(loadedTargetRepo));
            _device = device ?? throw new ArgumentNullException(nameof(device));
        }

        public bool IsExportEnabled => false;

        /// <summary>
        /// Looked up afresh on each read; null when no loaded target matches the connected device's
        /// Dev value.
        /// </summary>
        public Image Image => _loadedTargetRepo.GetByDevValue(_connectedDescription.Dev)?.Image;

        public void ExportToProject()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The port is read off the UI thread. A slot whose module does not answer or is unknown is
        /// left out; a module or device that differs from the project's gets a line saying so.
        /// </summary>
        public Task<IEnumerable<string>> GetDeviceInformation()
        {
            return Task.Run<IEnumerable<string>>(() =>
            {
                var result = new List<string>();
                // Read once per call and filtered to module entries, so each slot lookup below
                // searches this in-memory list rather than the repository.
                var projectModules = _projectSettingsModelRepo.GetAll().OfType<IDeviceModuleModelInfo>().ToList();
                // ToList runs the whole detection before any line is produced; the progress
                // callback passed to detection does nothing.
                foreach (var (slot, device, description) in new DetectDevicesService(_loadedTargetRepo).DetectStartingFromMainDevice(_device, _ => { }).ToList())
                {
                    if (slot == 0)
                    {
                        // The main device's version is read here, right before it is printed.
                        device.OpenAndRead(device.Ver);
                        result.Add($"<b>{Resources.DeviceInformationConnectedDeviceName}</b> {_connectedDescription.Name}");
                        result.Add($"<b>{Resources.DeviceInformationConnectedDeviceVersion}</b> {device.Ver.Value}");
                        // Dev codes are compared ignoring case, so "abc" and "ABC" count as the
                        // same device and no mismatch line is added.
                        if (!string.Equals(_projectDescription.Dev, _connectedDescription.Dev, StringComparison.OrdinalIgnoreCase))
                            result.Add(string.Format(Resources.ConnectedDeviceNotEqualsProjectDevice, _projectDescription.Name, _connectedDescription.Name));
                        continue;
                    }

                    // A module line reads like "<b>2:</b> name version", with the slot number
                    // first.
                    result.Add($"<b>{slot}:</b> {description.Name} {device.Ver.Value}");
                    // If the project lists two modules for one slot, only the first is compared; a
                    // slot with no project module gets no mismatch check.
                    var projectModule = projectModules.FirstOrDefault(item => item.SlotNumber == slot);
                    if (projectModule != null && !string.Equals(projectModule.HardwareDev, description.Dev, StringComparison.OrdinalIgnoreCase))
                        result.Add(string.Format(Resources.ConnectedDeviceNotEqualsProjectDevice, projectModule.Name, description.Name));
                }
                return result;
            });
        }
    }
}
