/*
 * Handles the FunctionBlockAdded domain event by making the library presenter activate its ST
 * function block group, returning an already completed task.
 */
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ST.Events;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    internal class FunctionBlockAddedEventHandler : IDomainEventAsyncHandler<FunctionBlockAdded>
    {
        private readonly ILibraryPresenter _libraryPresenter;

        public FunctionBlockAddedEventHandler(ILibraryPresenter libraryPresenter)
        {
            _libraryPresenter = libraryPresenter;
        }

        public Task Handle(FunctionBlockAdded ev)
        {
            _libraryPresenter.ActivateStFunctionBlockGroup();

            return Task.CompletedTask;
        }
    }
}
