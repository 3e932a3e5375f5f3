/*
 * Handles a change-target-platform command for ContainersVer2 devices. It runs the deploy command
 * with the target path resolved from the device's Dev value, then passes the command to an
 * optional inner processor, so processors can be chained. Cleanup of the deployment and of the
 * three template and matching repositories does not run here. It is handed out as a callback
 * inside TargetPlatformChangeCommitCreatedEvent. On success that event is only recorded on the
 * command's dispatcher; on failure it is also raised through DomainEvents before the exception is
 * rethrown.
 */
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using IExecuteCommand = ProgramRelayFBD.ICommand;
using System;
using System.Threading.Tasks;
using Jalmenex.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.TargetPlatformTransition
{
    public class TargetTemporaryDeployProcessor : IExecuteChangeTargetPlatformRuleProcessor
    {
        private readonly ITargetPathProvider _targetPathProvider;
        /// <summary>
        /// Optional next processor in the chain. When it is null, handling ends after the deploy.
        /// </summary>
        private readonly IExecuteChangeTargetPlatformRuleProcessor? _processor;
        private readonly ProgramRelayFBD.ICommand<string> _deployCommand;
        private readonly IExecuteCommand _cleanUpDeploymentCommand;
        private readonly IContainerTemplateRepository _sourceTemplateRepository;
        private readonly IContainerTemplateRepository _targetTemplateRepository;
        private readonly IParametersFromContainersMatchingRepository _parametersFromContainersMatchingRepository;

        public TargetTemporaryDeployProcessor(
            ITargetPathProvider targetPathProvider,
            ProgramRelayFBD.ICommand<string> deployCommand,
            IExecuteCommand cleanUpDeploymentCommand,
            IContainerTemplateRepository sourceTemplateRepository,
            IContainerTemplateRepository targetTemplateRepository,
            IParametersFromContainersMatchingRepository parametersFromContainersMatchingRepository,
            IExecuteChangeTargetPlatformRuleProcessor? processor = null)
        {
            _targetPathProvider = targetPathProvider ?? throw new ArgumentNullException(nameof(targetPathProvider));
            _deployCommand = deployCommand ?? throw new ArgumentNullException(nameof(deployCommand));
            _cleanUpDeploymentCommand = cleanUpDeploymentCommand ?? throw new ArgumentNullException(nameof(cleanUpDeploymentCommand));
            _sourceTemplateRepository = sourceTemplateRepository ?? throw new ArgumentNullException(nameof(sourceTemplateRepository));
            _targetTemplateRepository = targetTemplateRepository ?? throw new ArgumentNullException(nameof(targetTemplateRepository));
            _parametersFromContainersMatchingRepository = parametersFromContainersMatchingRepository ?? throw new ArgumentNullException(nameof(parametersFromContainersMatchingRepository));
            _processor = processor;
        }

        public async Task Handle(ChangeTargetPlatformRuleCommand command)
        {
            // The family check sits before the try, so a wrong family throws without recording or
            // raising any cleanup event.
            if (command.DeviceDescription.DeviceFamily is not ContainersVer2System)
            {
                throw new InvalidOperationException();
            }

            try
            {
                _deployCommand.Execute(_targetPathProvider.GetTargetPathByDevValue(command.DeviceDescription.Dev));
                if (_processor is not null)
                {
                    // ConfigureAwait(true) resumes on the captured context, so the catch and
                    // finally blocks run there.
                    await _processor.Handle(command).ConfigureAwait(true);
                }
            }
            catch
            {
                // The event is passed as a factory to DomainEvents.RaiseWithDeferredCreation.
                // Together with the finally block, a failure produces two events that carry
                // CleanUp.
                DomainEvents.RaiseWithDeferredCreation(() => new TargetPlatformChangeCommitCreatedEvent(CleanUp));
                throw;
            }
            finally
            {
                command.EventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(CleanUp));
            }
        }

        /// <summary>
        /// Undoes the temporary deployment and empties the source, target and matching
        /// repositories. It runs only when a consumer of the event invokes the callback.
        /// </summary>
        private void CleanUp()
        {
            _cleanUpDeploymentCommand.Execute();
            _sourceTemplateRepository.Clear();
            _targetTemplateRepository.Clear();
            _parametersFromContainersMatchingRepository.Clear();
        }
    }
}
