/*
 * Handles the visualization part of a target-platform change and can wrap another rule processor,
 * which runs first. Both devices must satisfy the container-system specification. After that, the
 * devices' visualization support decides which work is recorded as deferred commit events on the
 * command's dispatcher. If both devices support visualization, the module is updated for the
 * target and then released. If only the source does, visualization references are removed from
 * variables and the module is disposed. Any other combination throws.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.TargetPlatformTransition
{
    public class VisualizationRule : IExecuteChangeTargetPlatformRuleProcessor
    {
        private readonly DeviceDescription _sourceDeviceDescription;
        /// <summary>
        /// This is the wrapped rule, and it is awaited before this rule does its own work.
        /// </summary>
        private readonly IExecuteChangeTargetPlatformRuleProcessor? _processor;

        private readonly ILoadVisualizationModuleService _loadVisualizationModuleService;
        private readonly IVariableManager _variableManager;
        private readonly DomainTemplates.ISpecification<DeviceDescription> _containerSystemVer2Specification;
        /// <summary>
        /// May be null, in which case the update and release calls do nothing but the released
        /// event is still raised.
        /// </summary>
        private readonly IModuleVisualization? _moduleVisualization;

        public VisualizationRule(DeviceDescription sourceDeviceDescription, ILoadVisualizationModuleService loadVisualizationModuleService,
            IVariableManager variableManager, DomainTemplates.ISpecification<DeviceDescription> containerSystemVer2Specification,
            IModuleVisualization? moduleVisualization = null, IExecuteChangeTargetPlatformRuleProcessor? processor = null)
        {
            _sourceDeviceDescription = sourceDeviceDescription ?? throw new ArgumentNullException(nameof(sourceDeviceDescription));
            _loadVisualizationModuleService = loadVisualizationModuleService ?? throw new ArgumentNullException(nameof(loadVisualizationModuleService));
            _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
            _containerSystemVer2Specification = containerSystemVer2Specification ?? throw new ArgumentNullException(nameof(containerSystemVer2Specification));
            _moduleVisualization = moduleVisualization;
            _processor = processor;
        }

        public async Task Handle(ChangeTargetPlatformRuleCommand command)
        {
            if (_processor != null)
            {
                await _processor.Handle(command);
            }

            DeviceDescription targetDeviceDescription = command.DeviceDescription;
            // Throws NotSupportedException if either the source or the target device fails the
            // container-system specification.
            if (!IsSourceAndTargetDeviceTypeSupportContainer())
            {
                throw new NotSupportedException();
            }

            DeviceFamily sourceDeviceDescriptionFamily = _sourceDeviceDescription.DeviceFamily;
            DeviceFamily targetDeviceDescriptionFamily = targetDeviceDescription.DeviceFamily;

            // A source device without a visualization module, whatever the target, falls through
            // to InvalidOperationException.
            if (sourceDeviceDescriptionFamily.HasVisualizationModule() && targetDeviceDescriptionFamily.HasVisualizationModule())
            {
                HandleWhenBothDevicesSupportVisualization(targetDeviceDescription,
                    command.EventDispatcher);
            }
            else if (sourceDeviceDescriptionFamily.HasVisualizationModule() && !targetDeviceDescriptionFamily.HasVisualizationModule())
            {
                HandleWhenTargetDeviceNotSupportVisualization(command.EventDispatcher);
            }
            else
            {
                throw new InvalidOperationException();
            }

            // Reads targetDeviceDescription from the enclosing method, so the check always uses
            // the command's target device.
            bool IsSourceAndTargetDeviceTypeSupportContainer()
            {
                return _containerSystemVer2Specification.IsSatisfied(_sourceDeviceDescription) &&
                       _containerSystemVer2Specification.IsSatisfied(targetDeviceDescription);
            }
        }

        private void HandleWhenBothDevicesSupportVisualization(DeviceDescription deviceDescription, DomainTemplates.IEventDispatcher eventDispatcher)
        {
            // The lambda runs when the commit executes, not during Handle.
            eventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(() =>
            {
                try
                {
                    _moduleVisualization?.UpdateByDisplayDescriptor(deviceDescription, JalmenexLogicFolderPath.JalmenexLogicBinTemporaryPath);
                }
                catch (Exception)
                {
                    // Any failure of the update becomes OperationAbortedException, so resource
                    // release and the released event are skipped.
                    throw new OperationAbortedException();
                }
                _moduleVisualization?.ReleaseVisualizationResources();

                DomainTemplates.DomainEvents.RaiseWithDeferredCreation<VisualizationModuleReleasedEvent>(() => new VisualizationModuleReleasedEvent());
            }));
        }

        private void HandleWhenTargetDeviceNotSupportVisualization(DomainTemplates.IEventDispatcher eventDispatcher)
        {
            // The references are collected into a list at Handle time, so the commit later walks
            // this fixed snapshot.
            List<VariableReferenceFromVisualization> referencesToRemove = _variableManager
                .GetVariables(null).SelectMany(variableInfo => variableInfo.GetReferences()
                    .OfType<VariableReferenceFromVisualization>()).ToList();

            if (referencesToRemove.Any())
            {
                // This notice is raised right away, and only when at least one reference was
                // found.
                DomainTemplates.DomainEvents.RaiseWithDeferredCreation(() =>
                    new ComponentToRemoveOnTargetPlatformChangingEvent(
                            Resources.ReferencesFromVisualizationToDeleteFound));

                eventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(() =>
                {
                    foreach (VariableReferenceFromVisualization referenceFromVisualization in referencesToRemove)
                    {
                        // At commit time the owning variable is searched for again by the
                        // reference's target, and First throws if no variable still holds such a
                        // reference.
                        BaseVariableInfo variableInfo = _variableManager.GetVariables(null)
                            .First(item => item.GetReferences().OfType<VariableReferenceFromVisualization>()
                                .Any(reference => referenceFromVisualization.EqualsTarget(reference.TargetUniqueId)));
                        variableInfo.RemoveVariableReference(referenceFromVisualization);
                    }
                }));
            }

            // The module disposal commit is recorded whether or not any references were found, and
            // it is recorded after the removal commit.
            eventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(() =>
            {
                _loadVisualizationModuleService.DisposeVisualizationModule();
            }));
        }
    }
}
