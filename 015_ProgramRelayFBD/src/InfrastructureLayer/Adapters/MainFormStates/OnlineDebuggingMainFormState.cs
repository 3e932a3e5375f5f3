/*
 * Main-form state for online debugging. It holds a dock-manager tab snapshot and the ST command
 * processor. Leaving debugging restores the snapshot, installs the default state with the same
 * processor, switches the variables panel back to list editing and unlocks all tabs.
 */
using CommandProcessor;
using DomainTemplates;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;

internal sealed class OnlineDebuggingMainFormState : BaseMainFormState
{
    private readonly DockManagerTabSnapshot _dockManagerSnapshot;

    private readonly ICommandProcessor _stContextProcessor;

    public OnlineDebuggingMainFormState(DockManagerTabSnapshot dockManagerSnapshot, ICommandProcessor stContextProcessor)
    {
        _dockManagerSnapshot = dockManagerSnapshot;
        _stContextProcessor = stContextProcessor;
    }

    internal override void HandleDisableOnlineDebugMode(IFormView form)
    {
        // The tab layout and duplicate view recorded in the snapshot are restored before control
        // passes to the default state.
        _dockManagerSnapshot.RestoreTabs(form);
        _dockManagerSnapshot.RestoreDuplicateView(form);
        form.Presenter.ChangeMainFormState(new DefaultMainFormState(_stContextProcessor));
        form.Presenter.VariablesPanelPresenter.ChangeContextMenuToolState(EditVariableListContextMenuToolState.Instance);
        // The active view is passed as null when it is not an ISelectableElement.
        form.SelectElement(form.GetActiveView() as ISelectableElement);
        form.ShowAllTabsAsUnlocked();
    }
}
