/*
 * Reacts to an AdditionalFileCreatedEvent by storing the event's file name and data as an
 * AdditionalProgramFileRecord through AddProgramFileRecordService.
 */
using Jalmenex.ExternalInterfaces.InternalVisualization.Messages.Events;

using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    internal class FilesAddedOnCompilationHandler : IDomainEventHandler<AdditionalFileCreatedEvent>
    {
        private readonly AddProgramFileRecordService _service;

        public FilesAddedOnCompilationHandler(AddProgramFileRecordService additionalProgramFilesAggregationService)
        {
            // A null service is rejected here, so Handle can use it without a check.
            _service = additionalProgramFilesAggregationService ?? throw new System.ArgumentNullException("additionalProgramFilesAggregationService");
        }

        public void Handle(AdditionalFileCreatedEvent @event)
        {
            _service.AddFileRecord(new AdditionalProgramFileRecord(@event.Name, @event.Data));
        }
    }
}
