using System;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Entities;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Builder;

/// <summary>
/// Before the program is built, writes the name, version, number and group of the project's
/// algorithm into the parameters of the logic container that the device family names for them,
/// and saves the container.
/// </summary>
internal sealed class UpdateAlgorithmParametersToLogicContainerService
{
    private readonly IContainerRepository _containerRepo;
    private readonly IFindParameterDescriptorService _findParameterDescriptorService;
    private readonly IDeviceDescriptionRepository _deviceDescriptionRepo;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

    public UpdateAlgorithmParametersToLogicContainerService(IContainerRepository containerRepo,
        IFindParameterDescriptorService findParameterDescriptorService, IDeviceDescriptionRepository deviceDescriptionRepo,
        IProjectSettingsModelRepository projectSettingsModelRepo)
    {
        _containerRepo = containerRepo ?? throw new ArgumentNullException(nameof(containerRepo));
        _findParameterDescriptorService = findParameterDescriptorService ?? throw new ArgumentNullException(nameof(findParameterDescriptorService));
        _deviceDescriptionRepo = deviceDescriptionRepo ?? throw new ArgumentNullException(nameof(deviceDescriptionRepo));
        _projectSettingsModelRepo = projectSettingsModelRepo ?? throw new ArgumentNullException(nameof(projectSettingsModelRepo));
    }

    /// <summary>
    /// A property the family names no parameter for, or whose parameter the logic container lacks,
    /// is left out; the container is saved only when a value was written.
    /// </summary>
    public void Update()
    {
        var algorithm = _projectSettingsModelRepo.GetAll().OfType<AlgorithmPropertiesModel>().SingleOrDefault();
        var family = _deviceDescriptionRepo.LoadMainDeviceFamily();
        if (algorithm == null || family == null)
        {
            return;
        }

        var logicContainer = _containerRepo.LoadLogicContainer() ?? throw new InvalidOperationException();
        var values = new[]
        {
            (family.AlgorithmNameParameterId, algorithm.Name),
            (family.AlgorithmVersionParameterId, algorithm.Version),
            (family.AlgorithmNumberParameterId, algorithm.Number),
            (family.AlgorithmGroupParameterId, algorithm.Group)
        };

        var isChanged = false;
        foreach (var (parameterId, value) in values.Where(item => item.Item1 != null && item.Item2 != null))
        {
            var section = _findParameterDescriptorService.FindByParameterId(parameterId, logicContainer.GetDescriptorsSections());
            if (section != null)
            {
                section.SetDefaultValue(value);
                isChanged = true;
            }
        }

        if (isChanged)
        {
            _containerRepo.StoreLogicContainer(logicContainer);
        }
    }
}
