/*
 * Builds full paths of container descriptor files for a device instance. The instance's device
 * family supplies a base directory under the Jalmenex logic device folder, plus the container
 * descriptions whose detail file names are joined to it. A containerId of zero or more selects
 * that one container, and the default of -1 lists them all.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

internal class GetContainerDescriptorFileNamesService
{
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

    public GetContainerDescriptorFileNamesService(
        IProjectSettingsModelRepository projectSettingsModelRepository)
    {
        _projectSettingsModelRepository = projectSettingsModelRepository;
    }

    /// <summary>
    /// Получить имя файла описания контейнера по id модуля расширения.
    /// </summary>
    public IEnumerable<string> GetByDeviceInstanceUniqueId(
        System.Guid deviceInstanceUId,
        DeviceDescription mainDeviceDescription,
        int containerId = -1)
    {
        // The instance is resolved at call time, so an unsupported model type throws
        // NotSupportedException immediately. The main device uses the passed description and an
        // extension uses its own. The file listing runs only when the result is enumerated.
        return GetVisibleContainerTemplateFileNames(
            (ContainersVer2System)(_projectSettingsModelRepository.GetDeviceInstancelById(deviceInstanceUId) switch
            {
                DeviceModel => mainDeviceDescription,
                DeviceExtensionModel extension => extension.DeviceDescription,
                _ => throw new System.NotSupportedException(),
            }).DeviceFamily,
            containerId);
    }

    private static IEnumerable<string> GetVisibleContainerTemplateFileNames(ContainersVer2System deviceFamily, int containerId = -1)
    {
        var baseDirectory = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, deviceFamily.BaseDirectory);

        if (containerId >= 0)
        {
            // SingleOrDefault gives nothing for an unknown id and throws if two containers share
            // the id.
            var container = deviceFamily.ContainerDescriptions.SingleOrDefault(item => item.Id == containerId);
            if (container != null && !string.IsNullOrEmpty(container.DetailDescriptorFileName))
            {
                // Like the listing branch, this skips a container whose file name is empty.
                yield return Path.Combine(baseDirectory, container.DetailDescriptorFileName);
            }
        }
        else
        {
            var descFileNames = deviceFamily.ContainerDescriptions
                .Where(item => containerId < 0 || item.Id == containerId)
                .Where(item => !string.IsNullOrEmpty(item.DetailDescriptorFileName));

            foreach (var item in descFileNames)
            {
                yield return Path.Combine(baseDirectory, item.DetailDescriptorFileName);
            }
        }
    }
}
