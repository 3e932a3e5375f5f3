/*
 * Wraps an editor-mode navigator built on the same presenter collection, so both see the same open
 * editors. Whether the file was open is read before delegating, because the delegate adds the
 * missing presenter. Only an editor that was absent beforehand is then made read-only and handed
 * to the switch service.
 */
using CommunityToolkit.Mvvm.Messaging;
using Jalmenex.STEditor.ApplicationLayer.Simulation;
using Jalmenex.STEditor.Editor;
using Jalmenex.STLanguage.Application.BoundaryObjects;
using Jalmenex.STLanguage.Infrastructure.Adapters.Compilation;

namespace Jalmenex.STEditor.Infrastructure.Adapters;

/// <summary>
/// Navigates as in editor mode. An editor that it opens is read-only, as the others are during a
/// simulation, and shows the simulated variables.
/// </summary>
internal sealed class SimulationModeSourceCodeNavigator : ISourceCodeNavigator
{
    private readonly EditorPresenterCollection _presentersCollection;
    private readonly ISwitchEditorToSimulationModeService _switchEditorToSimulationModeService;
    private readonly EditorModeSourceCodeNavigator _editorModeNavigator;

    public SimulationModeSourceCodeNavigator(
        EditorPresenterCollection presentersCollection,
        ISwitchEditorToSimulationModeService switchEditorToSimulationModeService,
        IUnitCollection unitCollection,
        EditorPresenterFactory editorPresenterFactory,
        CommandProcessor.ICommandProcessor commandProcessor,
        IMessenger messenger)
    {
        _presentersCollection = presentersCollection;
        _switchEditorToSimulationModeService = switchEditorToSimulationModeService;
        _editorModeNavigator = new EditorModeSourceCodeNavigator(presentersCollection, unitCollection, editorPresenterFactory);
    }

    public bool TryNavigateTo(NavigationData navigationData, string sourceFileId, IEditorPresenterManager editorPresenterManager)
    {
        // Must be read before the call below, which adds the presenter when it is missing; read
        // afterwards it would always be true, and a newly opened editor would stay editable.
        var wasOpen = _presentersCollection.ContainsBySourceFileId(sourceFileId);
        if (!_editorModeNavigator.TryNavigateTo(navigationData, sourceFileId, editorPresenterManager))
        {
            return false;
        }

        // An editor that was already open keeps the state it has; only one opened here needs the
        // read-only flag and the simulated variables.
        if (!wasOpen)
        {
            _presentersCollection.GetBySourceFileId(sourceFileId).EditorViewModel.IsReadOnly = true;
            _switchEditorToSimulationModeService.SwitchToSimulationMode(sourceFileId);
        }
        return true;
    }
}
