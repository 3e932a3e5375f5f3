/*
 * Applies one step of a chained rule when the target platform changes: any earlier processor
 * handles the command first, then both the source and the target device descriptions must satisfy
 * the container-system specification. The rule compares whether each device supports the extended
 * device parameter. When the target loses that support, it records an event carrying an action
 * that removes the algorithm properties model from the project settings. When the target gains
 * that support, the action builds a new model and adds it. Handle itself only records these events
 * with the actions and does not call them.
 */
using DomainTemplates;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using System;

using System.Linq;
using System.Threading.Tasks;


namespace ProgramRelayFBD.ApplicationLayer.TargetPlatformTransition;

public class AlgorithmPropertiesRule : IExecuteChangeTargetPlatformRuleProcessor
{
    private readonly DeviceDescription _sourceDeviceDescription;
    private readonly ISpecification<DeviceDescription> _containerSystemVer1Specification;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
    private readonly IModelInfoCollectionBuilder _modelInfoCollectionBuilder;
    /// <summary>
    /// Optional previous rule in the chain; when null, Handle runs only this rule's own checks.
    /// </summary>
    private readonly IExecuteChangeTargetPlatformRuleProcessor? _processor;

    public AlgorithmPropertiesRule(
        DeviceDescription sourceDeviceDescription,
        ISpecification<DeviceDescription> containerSystemVer1Specification,
        IProjectSettingsModelRepository projectSettingsModelRepository,
        IModelInfoCollectionBuilder modelInfoCollectionBuilder,
        IExecuteChangeTargetPlatformRuleProcessor? processor = null)
    {
        _sourceDeviceDescription = sourceDeviceDescription
            ?? throw new ArgumentNullException(nameof(sourceDeviceDescription));
        _containerSystemVer1Specification = containerSystemVer1Specification
            ?? throw new ArgumentNullException(nameof(containerSystemVer1Specification));
        _projectSettingsModelRepository = projectSettingsModelRepository
            ?? throw new ArgumentNullException(nameof(projectSettingsModelRepository));
        _modelInfoCollectionBuilder = modelInfoCollectionBuilder
            ?? throw new ArgumentNullException(nameof(modelInfoCollectionBuilder));
        _processor = processor;
    }

    public async Task Handle(ChangeTargetPlatformRuleCommand command)
    {
        // The chained processor runs first, so its events are recorded before this rule's, and an
        // exception from it stops this rule as well.
        if (_processor != null)
            await _processor.Handle(command);
        // If either device fails the specification, the transition is rejected with
        // NotSupportedException, after the chained processor has already run.
        if (!(_containerSystemVer1Specification.IsSatisfied(_sourceDeviceDescription)
              && _containerSystemVer1Specification.IsSatisfied(command.DeviceDescription)))
            throw new NotSupportedException();
        // Only a change in support records anything: source true and target false leads to
        // removal, source false and target true leads to addition, and equal values record no
        // event.
        if (_sourceDeviceDescription.HasExtendedDevParameter 
            && command.DeviceDescription.HasExtendedDevParameter == false)
        {
            command.EventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(HandleWhenTargetDeviceNotSupportExtendedDevParameter));
        }
        else if (_sourceDeviceDescription.HasExtendedDevParameter == false
            && command.DeviceDescription.HasExtendedDevParameter)
        {
            command.EventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(HandleWhenSourceDeviceNotSupportExtendedDevParameter));
        }
    }

    /// <summary>
    /// Called through the recorded event; it removes whatever model the repository returns as the
    /// algorithm properties.
    /// </summary>
    private void HandleWhenTargetDeviceNotSupportExtendedDevParameter()
    {
        var model = _projectSettingsModelRepository.GetAlgorithmModelProperties();
        _projectSettingsModelRepository.Remove(model);
    }

    private void HandleWhenSourceDeviceNotSupportExtendedDevParameter()
    {
        // The builder is asked for just the algorithm properties model, and the first built item
        // is added; First throws if the build yields nothing.
        var models = _modelInfoCollectionBuilder.AddAlgorithmPropertiesModel().Build();
        _projectSettingsModelRepository.Add(models.First(), null!);
    }
}
