/*
 * Brings up the editor for a called function or function block and then asks the ST context to
 * move to a text selection inside it. Each method first tries to activate an already open tab for
 * the element id. Only when that returns null does it open the element through the edit service,
 * passing along the selection. In both cases it then sends a NavigateCommand carrying the
 * selection's start and end line and column to the ST processor.
 */
using System;
using STContext.Messages;
using STContext.Messages.Commands;
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public class NavigateService
    {
        private readonly IEditCalledProgramElementService _editCalledProgramElementService;
        private readonly ICommandProcessor _stContextCommandProcessor;
        private readonly IMainPresenter _mainPresenter;

        public NavigateService(IEditCalledProgramElementService editCalledProgramElementService,
            ICommandProcessor stContextCommandProcessor, IMainPresenter mainPresenter)
        {
            _editCalledProgramElementService = editCalledProgramElementService;
            // Only the processor is null-guarded; the other two dependencies are stored as given.
            _stContextCommandProcessor = stContextCommandProcessor ?? throw new ArgumentNullException(nameof(stContextCommandProcessor));
            _mainPresenter = mainPresenter;
        }

        internal void NavigateByFunctionBlockUid(Guid functionBlockUid, TextSelectionData textSelectionData)
        {
            // A null return means no tab is open for this id, so a new editor is opened.
            if (_mainPresenter.ActivateTabByCalledProgramElementId(functionBlockUid) == null)
            {
                _editCalledProgramElementService.EditByFunctionBlockId(functionBlockUid, textSelectionData);
            }
            // Sent on both paths, so the selection is applied whether the tab was reused or newly
            // opened. textSelectionData must be non-null because its fields are read here.
            _stContextCommandProcessor.Handle(new NavigateCommand(functionBlockUid,
                new NavigationData(textSelectionData.StartLine, textSelectionData.StartColumn, textSelectionData.EndLine, textSelectionData.EndColumn)));
        }

        internal void NavigateByFunctionUid(Guid functionUid, TextSelectionData textSelectionData)
        {
            // Mirrors the function block path but opens the element with EditByFunctionId.
            if(_mainPresenter.ActivateTabByCalledProgramElementId(functionUid) == null)
            {
                _editCalledProgramElementService.EditByFunctionId(functionUid, textSelectionData);
            }
            _stContextCommandProcessor.Handle(new NavigateCommand(functionUid,
                new NavigationData(textSelectionData.StartLine, textSelectionData.StartColumn, textSelectionData.EndLine, textSelectionData.EndColumn)));
        }
    }
}
