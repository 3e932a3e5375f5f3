/*
 * Rebuilds links from variables to container parameters out of stored snapshots. Each snapshot
 * names a variable, a container and a parameter. Execute loads the container and builds a
 * VariableReferenceFromContainer with naming, path and size services. It brings that reference up
 * to date from the device model's stored container differences and then attaches it to the
 * variable. A network variable cannot carry such a reference and stops the restore with
 * SerializationException.
 */
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Commands;

public sealed class RestoreReferencesFromContainerCommand : ICommand
{
    private readonly IList<VariableReferenceFromContainerSnapshot> _snapshots;

    private readonly IVariableManager _variableManager;

    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

    private readonly UpdateReferenceFromContainerService _updateReferenceFromContainer;

    private readonly IContainerTemplateRepository _containerTemplateRepository;

    private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

    public RestoreReferencesFromContainerCommand(
        IEnumerable<VariableReferenceFromContainerSnapshot> snapshots,
        IVariableManager variableManager,
        IProjectSettingsModelRepository projectSettingsModelRepo,
        IContainerTemplateRepository containerTemplateRepository,
        IDeviceDescriptionRepository deviceDescriptionRepository)
    {
        // Snapshots are copied at construction, so later changes to the source sequence do not
        // affect Execute.
        _snapshots = snapshots.ToList();
        _variableManager = variableManager;
        _projectSettingsModelRepo = projectSettingsModelRepo;
        _updateReferenceFromContainer = new UpdateReferenceFromContainerService();
        _containerTemplateRepository = containerTemplateRepository;
        _deviceDescriptionRepository = deviceDescriptionRepository;
    }

    public void Execute()
    {
        // Read once before the loop; its ContainerDifferences are applied to every restored
        // reference.
        var deviceModel = _projectSettingsModelRepo.GetOnlyOneModel<ProgramRelayFBD.DomainLayer.ContainersVer2.Model.DeviceModel>();
        // One size service serves every snapshot and resolves the parameter's type size inside the
        // container loaded for it.
        var determineTypeSizeService = new DetermineParameterTypeSizeService(new FindDescriptorSectionService(),
            new FindParameterPropertyService(new FindPropertySectionService()));
        foreach (var reference in _snapshots)
        {
            var linkedVariable = _variableManager.GetVariableDescriptor(reference.BindingVariableUniqueId);
            if (linkedVariable is NetworkVariableInfo)
            {
                // Throwing here aborts the remaining snapshots, while references attached in
                // earlier iterations stay on their variables.
                throw new SerializationException(string.Format(Resources.NetworkVariableCanNotHaveReferenceFromContainer, linkedVariable.NameVariable));
            }
            var container = _containerTemplateRepository.LoadContainerByName(reference.ContainerName, _deviceDescriptionRepository);
            var variableReferenceFromContainer = new VariableReferenceFromContainer(reference,
                container,
                new GenerateContainerInstanceNameService(_projectSettingsModelRepo),
                new GenerateContainerParameterPathService(_projectSettingsModelRepo),
                determineTypeSizeService.DetermineByParameterId(reference.ParameterUniqueId, container));
            // Updated before being attached, so the variable receives a reference that already
            // reflects the stored container models.
            _updateReferenceFromContainer.UpdateFromStoreModels(variableReferenceFromContainer, deviceModel.ContainerDifferences.OfType<IContainerModel>());
            linkedVariable.AddVariableReference(variableReferenceFromContainer);
        }
    }
}
