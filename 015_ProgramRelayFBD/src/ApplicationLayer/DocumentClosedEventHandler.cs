/*
 * Reacts to closed documents. A closed project clears the library presenter's macro collection. A
 * closed called program element is published as a TabClosedEvent, and its id is removed from the
 * simulation parameters.
 */
using CommandProcessor;
using ProgramRelayFBD.DomainLayer.ST;
using System;
using ProgramRelayFbd.Messages.Events.ST;

namespace ProgramRelayFBD.ApplicationLayer
{
    internal sealed class DocumentClosedEventHandler
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ISimulationParametersRepository _simulationParametersRepository;

        internal DocumentClosedEventHandler(IEventAggregator eventAggregator, ISimulationParametersRepository simulationParametersRepository)
        {
            _eventAggregator = eventAggregator;
            _simulationParametersRepository = simulationParametersRepository;
        }

        internal void HandleProjectClosedEvent(ILibraryPresenter libraryPresenter)
        {
            libraryPresenter.ClearMacroCollection();
        }

        internal void HandleCalledProgramElementClosed(Guid calledProgramElementUId)
        {
            _eventAggregator.Publish(new TabClosedEvent(calledProgramElementUId));
            _simulationParametersRepository.RemoveCodeElementId(calledProgramElementUId);
        }
    }
}
