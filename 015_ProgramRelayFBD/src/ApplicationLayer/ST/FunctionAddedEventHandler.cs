/*
 * Handles the FunctionAdded domain event by making the library presenter activate its ST function
 * group, completing synchronously.
 */
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ST.Events;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    internal class FunctionAddedEventHandler : IDomainEventAsyncHandler<FunctionAdded>
    {
        private readonly ILibraryPresenter _libraryPresenter;

        public FunctionAddedEventHandler(ILibraryPresenter libraryPresenter)
        {
            _libraryPresenter = libraryPresenter;
        }

        public Task Handle(FunctionAdded ev)
        {
            _libraryPresenter.ActivateStFunctionGroup();

            return Task.CompletedTask;
        }
    }
}
