/*
 * Reacts to events from the ST context by updating the editor side. Created functions and function
 * blocks, system ones included, are translated and added. Changed items and changed source code go
 * to ChangeCalledProgramElementService. Undo and redo availability changes are applied to the
 * document that the main presenter finds for the id. Navigation requests become a text selection
 * passed to NavigateService. Handle dispatches by event type to a private When overload, and each
 * overload makes one service call.
 */
using CommandProcessor;
using STContext.Messages.Events;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.ST;
using ProgramRelayFBD.DomainLayer.ST;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
    public sealed class StContextEventHandler : IEventHandler
    {
        private readonly IMainPresenter _mainPresenter;

        private readonly ChangeAvailabilityOfHistoryService _changeAvailabilityOfHistory;
        private readonly ChangeCalledProgramElementService _changeCalledProgramElementService;
        private readonly NavigateService _navigateService;
        private readonly IAddFunctionService _addFunctionService;
        private readonly IAddFunctionBlockService _addFunctionBlockService;

        /// <summary>
        /// The function and function block repositories, the library presenter and the metadata
        /// repositories are not kept as fields. They only feed the
        /// ChangeCalledProgramElementService built below, which shares this handler's main
        /// presenter instance.
        /// </summary>
        public StContextEventHandler(IFunctionRepository functionRepository,
            IFunctionBlockRepository functionBlockRepository,
            ILibraryPresenter libraryController,
            IMainPresenter mainPresenter,
            NavigateService navigateService,
            IAddFunctionService addFunctionService,
            IAddFunctionBlockService addFunctionBlockService,
            IFunctionMetaDataRepository functionMetaDataRepo,
            IFunctionBlockMetaDataRepository functionBlockMetaDataRepo)
        {
            _mainPresenter = mainPresenter;
            _navigateService = navigateService;
            _addFunctionService = addFunctionService;
            _addFunctionBlockService = addFunctionBlockService;
            // Both helper services are created here rather than injected, so each handler instance
            // has its own.
            _changeAvailabilityOfHistory = new ChangeAvailabilityOfHistoryService();
            _changeCalledProgramElementService = new ChangeCalledProgramElementService(
                functionBlockRepository: functionBlockRepository,
                functionRepository: functionRepository,
                libraryPresenter: libraryController,
                mainPresenter: mainPresenter, 
                functionMetaDataRepo: functionMetaDataRepo,
                functionBlockMetaDataRepo: functionBlockMetaDataRepo);
        }
        /// <summary>
        /// Each case matches the event's runtime type and calls the When overload for that type;
        /// unlisted events are ignored. MetaDataEventHandler handles the same two creation events
        /// for their metadata, while here the items themselves are added.
        /// </summary>
        public void Handle(Event @event)
        {
            switch (@event)
            {
                case FunctionChangedEvent ev:
                    When(ev);
                    break;
                case FunctionBlockChangedEvent ev:
                    When(ev);
                    break;
                case AvailabilityOfUndoChangedEvent ev:
                    When(ev);
                    break;
                case AvailabilityOfRedoChangedEvent ev:
                    When(ev);
                    break;
                case NavigationRequestToFunctionCreatedEvent ev:
                    When(ev);
                    break;
                case NavigationRequestToFunctionBlockCreatedEvent ev:
                    When(ev);
                    break;
                case SourceCodeChangedEvent ev:
                    When(ev);
                    break;
                
                case FunctionCreatedEvent ev:
                    When(ev);
                    break;
                case FunctionBlockCreatedEvent ev:
                    When(ev);
                    break;
                case SystemFunctionBlockCreatedEvent ev:
                    When(ev);
                    break;
                case SystemFunctionCreatedEvent ev:
                    When(ev);
                    break;
            }
        }

        /// <summary>
        /// System functions go to AddStandardFunction instead of Add. Only the event's Function is
        /// translated here, while the system block case below translates the whole event.
        /// </summary>
        private void When(SystemFunctionCreatedEvent ev)
        {
            _addFunctionService.AddStandardFunction(StContextTranslator.From(ev.Function));
        }

        private void When(SystemFunctionBlockCreatedEvent ev)
        {
            _addFunctionBlockService.AddStandardFunctionBlock(StContextTranslator.From(ev));
        }

        private void When(FunctionBlockCreatedEvent ev)
        {
            _addFunctionBlockService.Add(StContextTranslator.From(ev));
        }

        private void When(FunctionCreatedEvent ev)
        {
            _addFunctionService.Add(StContextTranslator.From(ev));
        }

        /// <summary>
        /// The raw code and source file id are passed through untranslated.
        /// </summary>
        private void When(SourceCodeChangedEvent ev)
        {
            _changeCalledProgramElementService.ChangeSourceCode(ev.Code, ev.SourceFileId);
        }

        private void When(FunctionChangedEvent ev)
        {
            _changeCalledProgramElementService.ChangeFunction(StContextTranslator.From(ev));
        }

        private void When(FunctionBlockChangedEvent ev)
        {
            _changeCalledProgramElementService.ChangeFunctionBlock(StContextTranslator.From(ev));
        }

        /// <summary>
        /// The selection is copied in the order start line, start column, end line, end column.
        /// TextSelectionData takes these positionally, so swapping two arguments would misplace the
        /// selection without any error.
        /// </summary>
        private void When(NavigationRequestToFunctionCreatedEvent ev)
        {
            _navigateService.NavigateByFunctionUid(ev.FunctionUid, textSelectionData: new TextSelectionData(
                ev.SelectionPosition.StartSelectionLineNumber,
                ev.SelectionPosition.StartSelectionColumnNumber,
                ev.SelectionPosition.EndSelectionLineNumber,
                ev.SelectionPosition.EndSelectionColumnNumber));
        }

        private void When(NavigationRequestToFunctionBlockCreatedEvent ev)
        {
            _navigateService.NavigateByFunctionBlockUid(ev.FunctionBlockUid, textSelectionData: new TextSelectionData(
                ev.SelectionPosition.StartSelectionLineNumber,
                ev.SelectionPosition.StartSelectionColumnNumber,
                ev.SelectionPosition.EndSelectionLineNumber,
                ev.SelectionPosition.EndSelectionColumnNumber));
        }

        /// <summary>
        /// When the presenter returns null for the function id, the event is dropped quietly and no
        /// undo state changes. Otherwise, the document's undo availability is set to
        /// ev.IsAvailable.
        /// </summary>
        private void When(AvailabilityOfUndoChangedEvent ev)
        {
            IDocument documentToBeChanged = _mainPresenter.GetCalledProgramElementDocumentById(ev.FunctionId);
            if (documentToBeChanged == null) return;

            _changeAvailabilityOfHistory.ChangeUndoTo(ev.IsAvailable, documentToBeChanged);
        }

        /// <summary>
        /// This uses the same lookup as the undo case; ev.FunctionId serves as the document id here
        /// too.
        /// </summary>
        private void When(AvailabilityOfRedoChangedEvent ev)
        {
            IDocument documentToBeChanged = _mainPresenter.GetCalledProgramElementDocumentById(ev.FunctionId);
            if (documentToBeChanged == null) return;

            _changeAvailabilityOfHistory.ChangeRedoTo(ev.IsAvailable, documentToBeChanged);
        }
    }
}
