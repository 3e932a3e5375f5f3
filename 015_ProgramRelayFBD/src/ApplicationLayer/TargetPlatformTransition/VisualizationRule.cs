/*
 * Handles a change of target platform for the visualization part of a project, as one link in an
 * optional chain of rule processors. Handle first runs any wrapped processor, then requires both
 * the source and target device descriptions to satisfy the container-system specification, and
 * compares whether each device family has a visualization module. When the target loses
 * visualization, deferred commits strip visualization references from variables, dispose the
 * module and remove the screen model. When it gains visualization, a commit adds a new screen
 * model. All of this work is recorded on the command's event dispatcher rather than done at once.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DomainTemplates;
using static DomainTemplates.DomainEvents;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;
using IEventDispatcher = DomainTemplates.IEventDispatcher;

namespace ProgramRelayFBD.ApplicationLayer.TargetPlatformTransition;

public class VisualizationRule : IExecuteChangeTargetPlatformRuleProcessor
{
	private readonly DeviceDescription _sourceDeviceDescription;

	private readonly IVariableManager _variableManager;

	private readonly ISpecification<DeviceDescription> _containerSystemVer1Specification;

	private readonly ILoadVisualizationModuleService _loadVisualizationModuleService;

	private readonly IModuleVisualization _moduleVisualization;

	private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

	private readonly IModelInfoCollectionBuilder _modelInfoCollectionBuilder;

	private readonly IExecuteChangeTargetPlatformRuleProcessor _processor;

	public VisualizationRule(DeviceDescription sourceDeviceDescription, IVariableManager variableManager, ISpecification<DeviceDescription> containerSystemVer1Specification, ILoadVisualizationModuleService loadVisualizationModuleService, IModuleVisualization moduleVisualization, IProjectSettingsModelRepository projectSettingsModelRepository, IModelInfoCollectionBuilder modelInfoCollectionBuilder, IExecuteChangeTargetPlatformRuleProcessor processor = null)
	{
		_sourceDeviceDescription = sourceDeviceDescription ?? throw new ArgumentNullException("sourceDeviceDescription");
		_variableManager = variableManager ?? throw new ArgumentNullException("variableManager");
		_containerSystemVer1Specification = containerSystemVer1Specification ?? throw new ArgumentNullException("containerSystemVer1Specification");
		_loadVisualizationModuleService = loadVisualizationModuleService ?? throw new ArgumentNullException("loadVisualizationModuleService");
		// Unlike the other dependencies this one is not null-checked; it is used only when the
		// source family has a visualization module and the target family does not.
		_moduleVisualization = moduleVisualization;
		_projectSettingsModelRepository = projectSettingsModelRepository ?? throw new ArgumentNullException("projectSettingsModelRepository");
		_modelInfoCollectionBuilder = modelInfoCollectionBuilder ?? throw new ArgumentNullException("modelInfoCollectionBuilder");
		_processor = processor;
	}

	public async Task Handle(ChangeTargetPlatformRuleCommand command)
	{
		if (_processor != null)
		{
			// The chained processor runs before Verify, so its effects already happen even if this
			// rule then throws.
			await _processor.Handle(command);
		}
		if (!Verify(command))
		{
			throw new NotSupportedException();
		}
		DeviceFamily sourceDeviceFamily = _sourceDeviceDescription.DeviceFamily;
		DeviceFamily targetDeviceFamily = command.DeviceDescription.DeviceFamily;
		// Case table: a source with a module and a target without one removes visualization; a
		// source without one and a target with one adds it; both with or both without ends in
		// InvalidOperationException.
		if (!sourceDeviceFamily.HasVisualizationModule() || targetDeviceFamily.HasVisualizationModule())
		{
			if (!sourceDeviceFamily.HasVisualizationModule() && targetDeviceFamily.HasVisualizationModule())
			{
				HandleWhenSourceDeviceNotSupportVisualization(command.EventDispatcher);
				return;
			}
			throw new InvalidOperationException();
		}
		HandleWhenTargetDeviceNotSupportVisualization(command.EventDispatcher);
	}

	private void HandleWhenTargetDeviceNotSupportVisualization(IEventDispatcher eventDispatcher)
	{
		// ToList fixes the set of references now, so the Any check and the later commit lambda see
		// the same list rather than re-querying the variables.
		var referencesToRemove = _moduleVisualization.SelectVisualizationReferencesFrom(_variableManager.GetVariables().SelectMany((BaseVariableInfo variableInfo) => variableInfo.GetReferences())).ToList();
		if (referencesToRemove.Any())
		{
			DomainEvents.RaiseWithDeferredCreation(() => new ComponentToRemoveOnTargetPlatformChangingEvent(Resources.ReferencesFromVisualizationToDeleteFound));
			eventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(new Action(() =>
			{
				foreach (var referenceFromVisualization in referencesToRemove)
				{
					// The owning variable is looked up again when the commit runs, matching by
					// Equals; only the first variable holding the reference is changed, and a
					// reference no longer found is skipped.
					var variableInfo = _variableManager.GetVariables().FirstOrDefault(item => item.GetReferences().Any(reference => referenceFromVisualization.Equals(reference)));
					variableInfo?.RemoveVariableReference(referenceFromVisualization);
				}
			})));
		}
		// This commit is recorded whether or not any visualization references were found.
		eventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(new Action(() =>
		{
			_loadVisualizationModuleService.DisposeVisualizationModule();
			var screenModel = _projectSettingsModelRepository.GetScreenModel();
			_projectSettingsModelRepository.Remove(screenModel);
		})));
	}

	private void HandleWhenSourceDeviceNotSupportVisualization(IEventDispatcher eventDispatcher)
	{
		eventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(new Action(() =>
		{
			// Only the first model info built is added to the repository, with null as the second
			// argument.
			var modelInfos = _modelInfoCollectionBuilder.AddScreenModel().Build();
			_projectSettingsModelRepository.Add(modelInfos.First(), null);
		})));
	}

	private bool Verify(ChangeTargetPlatformRuleCommand command)
	{
		// Both the current and the requested device must pass the same specification; if either
		// fails, Handle throws NotSupportedException.
		return _containerSystemVer1Specification.IsSatisfied(_sourceDeviceDescription) && _containerSystemVer1Specification.IsSatisfied(command.DeviceDescription);
	}
}
