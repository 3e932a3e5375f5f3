/*
 * Wraps another device-information reader so that each read is framed by a deployment to the
 * connected device's target path and a teardown afterwards. The target path comes from the
 * provider, looked up by the device's Dev value. The deploy command runs first, then the wrapped
 * reader, then the repository is cleared and the cleanup command runs. Image, export flag and
 * export pass straight through to the wrapped reader.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    internal class ConnectedDeviceDeployService : IReadDeviceInformationService
    {
        private readonly IReadDeviceInformationService _readDeviceInformationService;
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly ITargetPathProvider _targetPathProvider;
        private readonly ICommand<string> _deployCommand;
        private readonly ICommand _cleanUpDeploymentCommand;
        private readonly DeviceDescription _connectedDevice;

        /// <summary>
        /// Each of the six arguments is required, and a null throws ArgumentNullException naming
        /// it.
        /// </summary>
        public ConnectedDeviceDeployService(IReadDeviceInformationService readDeviceInformationService,
            DeviceDescription connectedDevice,
            IContainerTemplateRepository containerTemplateRepository,
            ITargetPathProvider targetPathProvider,
            ICommand<string> deployCommand,
            ICommand cleanUpDeploymentCommand)
        {
            _readDeviceInformationService = readDeviceInformationService ?? throw new ArgumentNullException(nameof(readDeviceInformationService));
            _connectedDevice = connectedDevice ?? throw new ArgumentNullException(nameof(connectedDevice));
            _containerTemplateRepository = containerTemplateRepository ?? throw new ArgumentNullException(nameof(containerTemplateRepository));
            _targetPathProvider = targetPathProvider ?? throw new ArgumentNullException(nameof(targetPathProvider));
            _deployCommand = deployCommand ?? throw new ArgumentNullException(nameof(deployCommand));
            _cleanUpDeploymentCommand = cleanUpDeploymentCommand ?? throw new ArgumentNullException(nameof(cleanUpDeploymentCommand));
        }

        public async Task<IEnumerable<string>> GetDeviceInformation()
        {
            try
            {
                // Deploying must come before the read, since the wrapped reader is awaited only
                // after this call returns.
                _deployCommand.Execute(_targetPathProvider.GetTargetPathByDevValue(_connectedDevice.Dev));
                return await _readDeviceInformationService.GetDeviceInformation();
            }
            finally
            {
                // Being in finally, clearing and cleanup run even when deployment or reading
                // throws, and the exception still propagates.
                _containerTemplateRepository.Clear();
                _cleanUpDeploymentCommand.Execute();
            }
        }

        /// <summary>
        /// Unaffected by deployment state; it simply reflects the wrapped reader.
        /// </summary>
        public bool IsExportEnabled => _readDeviceInformationService.IsExportEnabled;

        public Image Image => _readDeviceInformationService.Image;

        public void ExportToProject() => _readDeviceInformationService.ExportToProject();
    }
}
