/*
 * Domain event handler that turns each created visualization resource record into an additional
 * file record with the event's address, name and data, stored in the injected repository. A null
 * repository is rejected at construction.
 */
using System;
using DomainTemplates;
using Jalmenex.ExternalInterfaces.InternalVisualization.Messages.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	internal class FilesAddedOnCompilationHandler : IDomainEventHandler<VisualizationResourceRecordCreatedEvent>
	{
		private readonly IAdditionalFileRecordRepository _additionalProgramFilesRepository;

		public FilesAddedOnCompilationHandler(IAdditionalFileRecordRepository additionalProgramFilesRepository)
		{
			_additionalProgramFilesRepository = additionalProgramFilesRepository ?? throw new ArgumentNullException("additionalProgramFilesRepository");
		}

		public void Handle(VisualizationResourceRecordCreatedEvent @event)
		{
			_additionalProgramFilesRepository.AddRecord(new AdditionalFileRecord(@event.Address, @event.Name, @event.Data));
		}
	}
}
