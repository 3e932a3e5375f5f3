/*
 * Sets default values of interface parameters inside device containers, based on the remote slave
 * device setup. For each interface of the main device family, the mode parameter defaults to
 * master when any remote slave device uses that interface name, and to slave otherwise. The
 * interval between requests defaults to "10". Containers are loaded, changed and stored once per
 * parameter.
 */
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ParameterDescription = Jalmenex.ProgrammableRelay.ContainersVer2.ParameterDescription;
using Resources = Jalmenex.ProgrammableRelay.Properties.Resources;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

internal sealed class UpdateUgmContainerService
{
    /// <summary>
    /// Mode values written as parameter defaults: Update writes "0" for master and "1" for slave.
    /// </summary>
    private const string SlaveModeValue = "1";
    private const string MasterModeValue = "0";

    private readonly IRemoteSlaveDeviceRepository _deviceModelRepository;
    private readonly List<InterfaceDescription> _interfaceDescriptions;
    private readonly IContainerRepository _containerRepository;
    private readonly IFindParameterDescriptorService _findParameterDescriptorService;

    public UpdateUgmContainerService(
        IRemoteSlaveDeviceRepository deviceModelRepository,
        IContainerRepository containerRepository,
        IFindParameterDescriptorService findParameterDescriptorService,
        IDeviceDescriptionRepository deviceDescriptionRepository)
    {
        _deviceModelRepository = deviceModelRepository ?? throw new ArgumentNullException(nameof(deviceModelRepository));
        // The interface list is captured once, at construction; a null DeviceInterfaces throws.
        _interfaceDescriptions = deviceDescriptionRepository.LoadMainDeviceFamily().DeviceInterfaces?.ToList()
                                 ?? throw new ArgumentNullException("DeviceInterfaces");
        _containerRepository = containerRepository ?? throw new ArgumentNullException(nameof(containerRepository));
        _findParameterDescriptorService = findParameterDescriptorService ?? throw new ArgumentNullException(
            nameof(findParameterDescriptorService));
    }

    public void Update()
    {
        foreach (var description in _interfaceDescriptions)
        {
            foreach (var section in GetDescriptorSection(description.InterfaceModeParameter))
            {
                // Master when the interface has at least one remote slave device.
                section.SetDefaultValue(_deviceModelRepository.GetByInterfaceName(description.Name).Any() ? MasterModeValue : SlaveModeValue);
            }

            foreach (var section in GetDescriptorSection(description.IntervalBetweenRequests))
            {
                section?.SetDefaultValue("10");
            }
        }
    }

    /// <summary>
    /// Yields at most one section, and an empty description yields none and loads nothing. A
    /// missing container or parameter throws. The container is stored only when the iterator
    /// resumes after the yield, that is after the caller's loop body has set the default, so the
    /// change is saved. Stopping enumeration early would skip the store.
    /// </summary>
    private IEnumerable<DescriptorSection> GetDescriptorSection(ParameterDescription description)
    {
        if (description.IsEmpty())
        {
            yield break;
        }

        var container = _containerRepository.LoadContainerByName(description.ContainerName) ??
                        throw new InvalidOperationException(string.Format(Resources.ContainerByNameNotFound, description.ContainerName));
        yield return _findParameterDescriptorService.FindByParameterId(description.ParameterUId.ToString(), container.GetDescriptorsSections()) ??
                     throw new InvalidOperationException(string.Format(Properties.Resources.ContainerParameterNotFound, description.ParameterUId, description.ContainerName));
        _containerRepository.StoreContainer(container);
    }
}
