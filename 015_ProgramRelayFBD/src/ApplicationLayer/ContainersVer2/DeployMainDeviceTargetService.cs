/*
 * Looks up the target among the supported targets by its dev value. When no supported target
 * matches, the obsolete repository is consulted only to choose the error thrown. On success the
 * target is deployed and DeviceTargetWasDeployedEvent is raised.
 */
using System;
using DomainTemplates;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.DeviceTargets;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// Deploys the target of the project's main device and tells the program which device the
    /// project is now for.
    /// </summary>
    public sealed class DeployMainDeviceTargetService : IDeployMainDeviceTargetService
    {
        private readonly IDeviceTargetRepository _deviceTargetRepo;
        private readonly IObsoleteDeviceTargetRepository _obsoleteDeviceTargetRepo;

        public DeployMainDeviceTargetService(IDeviceTargetRepository deviceTargetRepo, IObsoleteDeviceTargetRepository obsoleteDeviceTargetRepo)
        {
            _deviceTargetRepo = deviceTargetRepo ?? throw new ArgumentNullException(nameof(deviceTargetRepo));
            // The obsolete repository is optional; when it is null the obsolete check is skipped
            // and an unknown device throws InvalidOperationException.
            _obsoleteDeviceTargetRepo = obsoleteDeviceTargetRepo;
        }

        /// <summary>
        /// A device that is no longer supported throws OpenObsoleteDeviceProjectException, an
        /// unknown one InvalidOperationException.
        /// </summary>
        public IDeviceTarget DeployByDevValue(string devValue)
        {
            var target = _deviceTargetRepo.GetByDevValue(devValue);
            if (target == null)
            {
                var obsolete = _obsoleteDeviceTargetRepo?.GetByDevValue(devValue);
                if (obsolete != null)
                {
                    // The message names the obsolete target by its Name, while the unknown-device
                    // message below shows the raw dev value.
                    throw new OpenObsoleteDeviceProjectException(string.Format(Resources.DeviceNotSupported, obsolete.Name));
                }

                throw new InvalidOperationException(string.Format(Resources.DeviceNotSupported, devValue));
            }

            // Deploy runs before the event is raised, so handlers receive a target that is already
            // deployed.
            target.Deploy();
            DomainEvents.Raise(new DeviceTargetWasDeployedEvent(target));
            return target;
        }
    }
}
