/*
 * Changes the project's target device in two steps. The presenter picks the device and the rules,
 * then calls back into ChangeByRulesExecutor. That method runs the rules through the executor and
 * records a commit event. The event's action applies the new description to the project and to
 * every other document. Nothing is changed here until that recorded action is run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DomainTemplates;
using Nevron.Diagram;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Events;

namespace ProgramRelayFBD.ApplicationLayer
{
    internal sealed class ChangeProjectPlatformService : IChangeTargetPlatformService
    {
        /// <summary>
        /// The presenter picks the device, builds the rules for the transition and hands them back
        /// to <see cref="ChangeByRulesExecutor"/>.
        /// </summary>
        public Task Change(InfrastructureLayer.Adapters.FormPresenter presenter)
        {
            return presenter.ChangeTargetPlatformByRules(this);
        }

        /// <summary>
        /// The rules run before the commit is recorded. If Execute throws, no commit event is
        /// recorded and this method changes no document.
        /// </summary>
        public async Task ChangeByRulesExecutor(
            IChangeTargetPlatformRulesExecutor rulesExecutor,
            DeviceDescription deviceDescription,
            DrawingDocument project,
            IEnumerable<DrawingDocument> allDrawingDocumentsExceptProject,
            IEventDispatcher eventDispatcher)
        {
            if (project == null)
                throw new ArgumentNullException(nameof(project));

            await rulesExecutor.Execute(deviceDescription, eventDispatcher);

            // The lambda captures the project, the description and the document sequence. The
            // sequence is enumerated only when the action runs, not at recording time.
            eventDispatcher.RecordEvent(new TargetPlatformChangeCommitCreatedEvent(() =>
            {
                project.DeviceDescription = deviceDescription;
                project.IsModified = true;

                allDrawingDocumentsExceptProject.ForEach(document => document.DeviceDescription = deviceDescription);

                // History is reset after the swap, so undo cannot step back across the platform
                // change. A missing HistoryManager is simply skipped.
                var historyManager = (HistoryManager)project.GetServiceOfType(typeof(HistoryManager));
                historyManager?.Reset();
            }));
        }
    }
}
