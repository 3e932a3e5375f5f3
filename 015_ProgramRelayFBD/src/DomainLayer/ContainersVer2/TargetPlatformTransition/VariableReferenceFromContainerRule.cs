/*
 * Deals with container variable references that point to parameters which are missing or hidden
 * after a target platform change. The previous processor runs first. The references to delete are
 * selected, and those the recreate service can rebuild from the new family's container
 * descriptions are moved out of that list. The rest are reported through a deferred event. An
 * asynchronous commit is recorded that recreates the rebuildable ones when executed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using VariableReferencesToRemoveFoundEvent = ProgramRelayFBD.DomainLayer.ContainersVer2.Events.VariableReferencesToRemoveFoundEvent;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.TargetPlatformTransition
{
    internal class VariableReferenceFromContainerRule : IExecuteChangeTargetPlatformRuleProcessor
    {
        private readonly ISelectReferencesToDeleteService _selectReferencesToDeleteService;
        private readonly IRecreateReferencesService _recreateReferencesService;
        private readonly IExecuteChangeTargetPlatformRuleProcessor _processor;

        public VariableReferenceFromContainerRule(ISelectReferencesToDeleteService selectReferencesToDeleteService,
            IRecreateReferencesService recreateReferencesService,
            IExecuteChangeTargetPlatformRuleProcessor processor = null)
        {
            _selectReferencesToDeleteService = selectReferencesToDeleteService ?? throw new ArgumentNullException(nameof(selectReferencesToDeleteService));
            _recreateReferencesService = recreateReferencesService ?? throw new ArgumentNullException(nameof(recreateReferencesService));
            _processor = processor;
        }
        public async Task Handle(ChangeTargetPlatformRuleCommand command)
        {
            if (_processor != null)
            {
                await _processor.Handle(command);
            }

            // Materialised as a List so RemoveAll can shrink it in place.
            List<VariableReferenceFromContainer> referencesToDelete = _selectReferencesToDeleteService.SelectReferenceToMissedOrHiddenParameters().ToList();

            // When nothing is missing or hidden, no event and no commit are produced.
            if (!referencesToDelete.Any())
            {
                return;
            }

            var referencesToRecreate = _recreateReferencesService.SelectRecreatedReferences(referencesToDelete, command.DeviceDescription.DeviceFamily.ContainerDescriptions).ToList();
            // Example: with references R1, R2 and R3 to delete and R2 recreatable, only R1 and R3
            // remain to be reported; matching uses the list's Contains equality.
            referencesToDelete.RemoveAll(referencesToRecreate.Contains);

            if (referencesToDelete.Any())
            {
                DomainEvents.RaiseWithDeferredCreation(() => new VariableReferencesToRemoveFoundEvent(referencesToDelete));
            }

            // This commit is recorded whenever any reference was selected, even if none can be
            // recreated, in which case it is passed an empty list.
            command.EventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedAsyncEvent(async () =>
            {
                await _recreateReferencesService.RecreateReferencesByContainers(referencesToRecreate, command.DeviceDescription.DeviceFamily.ContainerDescriptions);
            }));
        }
    }
}
