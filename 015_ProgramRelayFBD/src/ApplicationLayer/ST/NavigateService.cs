/*
 * Brings a called function or function block into view in the editor and moves its text selection
 * to a given range. Each method first tries to activate an existing tab for the element id, and
 * asks the edit service to open one only when activation returns null. It then always sends a
 * NavigateCommand with the selection's start and end line and column to the ST context processor.
 */
namespace ProgramRelayFBD.ApplicationLayer.ST;

using System;
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using STContext.Messages;
using STContext.Messages.Commands;

public class NavigateService
{
    private readonly IEditCalledProgramElementService _editCalledProgramElementService;
    private readonly ICommandProcessor _stContextCommandProcessor;
    private readonly IMainPresenter _mainPresenter;

    public NavigateService(IEditCalledProgramElementService editCalledProgramElementService, ICommandProcessor stContextCommandProcessor, IMainPresenter mainPresenter)
    {
        _editCalledProgramElementService = editCalledProgramElementService;
        // Only this dependency is null-checked; the other two are stored as given.
        _stContextCommandProcessor = stContextCommandProcessor ?? throw new ArgumentNullException(nameof(stContextCommandProcessor));
        _mainPresenter = mainPresenter;
    }

    internal void NavigateByFunctionBlockUid(Guid functionBlockUid, TextSelectionData textSelectionData)
    {
        if (_mainPresenter.ActivateTabByCalledProgramElementId(functionBlockUid) is null)
        {
            _editCalledProgramElementService.EditByFunctionBlockId(functionBlockUid, textSelectionData);
        }

        // This is sent on both paths, whether the tab was activated or newly opened.
        _stContextCommandProcessor.Handle(new NavigateCommand(
            functionBlockUid,
            new NavigationData(
                textSelectionData.StartLine,
                textSelectionData.StartColumn,
                textSelectionData.EndLine,
                textSelectionData.EndColumn)));
    }

    /// <summary>
    /// Follows the function block path but opens the element through EditByFunctionId.
    /// </summary>
    internal void NavigateByFunctionUid(Guid functionUid, TextSelectionData textSelectionData)
    {
        if (_mainPresenter.ActivateTabByCalledProgramElementId(functionUid) is null)
        {
            _editCalledProgramElementService.EditByFunctionId(functionUid, textSelectionData);
        }

        _stContextCommandProcessor.Handle(new NavigateCommand(
            functionUid,
            new NavigationData(
                textSelectionData.StartLine,
                textSelectionData.StartColumn,
                textSelectionData.EndLine,
                textSelectionData.EndColumn)));
    }
}
