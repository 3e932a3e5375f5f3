using System;
using System.IO;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    /// <summary>
    /// Drops the user's changes of a container: its deployed description is put back from the
    /// template it was made from.
    /// </summary>
    public class RollBackContainerChangesService
    {
        private readonly IDescriptionItemRepository _descriptionItemRepository;

        public RollBackContainerChangesService(IDescriptionItemRepository descriptionItemRepository)
        {
            _descriptionItemRepository = descriptionItemRepository ?? throw new ArgumentNullException(nameof(descriptionItemRepository));
        }

        /// <summary>
        /// An instance name rolls back the container of its template; a name the family does not
        /// describe throws ContainerDescriptionNotFoundException.
        /// </summary>
        public void RollBackByContainerName(string containerName, ContainersVer2System containerSystem)
        {
            if (containerName == null) throw new ArgumentNullException(nameof(containerName));
            if (containerSystem == null) throw new ArgumentNullException(nameof(containerSystem));

            var templateName = DescriptionItem.GetTemplateContainerName(containerName);
            var containerDescription = containerSystem.GetContainerDescriptionByName(templateName)
                ?? throw new ContainerDescriptionNotFoundException(containerName);

            _descriptionItemRepository.RollBackToTemplate(Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath,
                containerSystem.BaseDirectory, containerDescription.DetailDescriptorFileName));
        }
    }
}
