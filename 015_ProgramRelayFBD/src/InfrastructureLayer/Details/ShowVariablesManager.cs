/*
 * Opens the variables manager form at the saved size, either just to browse or to pick one
 * variable. After the form closes, its size and each page's configuration are written back to the
 * view model. Page states are saved after every browse, but after a pick only when it is
 * confirmed.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel;
using ProgramRelayFBD.PresentationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public sealed class ShowVariablesManager : IShowVariablesManager
{
    public void Show(ManagerVariablesPresenter presenter,
        IVariableReferenceService variableReferenceService,
        ConfigVariablesViewModel configVariablesViewModel,
        IWin32Window owner)
    {
        var dialog = new VariablesManagerForm(presenter, variableReferenceService, configVariablesViewModel.ViewWidth, configVariablesViewModel.ViewHeight);
        try
        {
            dialog.ShowDialog(owner);
        }
        finally
        {
            // Runs in finally, so size, page configs and states are saved even if ShowDialog
            // throws. Pages that return null are skipped, and every value is read before Dispose.
            configVariablesViewModel.UpdateConfigs(
                dialog.Width,
                dialog.Height,
                presenter.Pages.Select(p => p.GetCurrentPageConfig()).Where(c => c is not null));
            configVariablesViewModel.UpdateStates(
                presenter.Pages.Select(p => p.GetCurrentPageState()).Where(s => s is not null));
            dialog.Dispose();
        }
    }

    public VariableInfoBaseDecorator SelectVariable(ManagerVariablesPresenter presenter,
        IVariableReferenceService variableReferenceService,
        ConfigVariablesViewModel configVariablesViewModel,
        IWin32Window owner)
    {
        var dialog = new VariablesManagerForm(presenter, variableReferenceService, configVariablesViewModel.ViewWidth, configVariablesViewModel.ViewHeight);
        try
        {
            // Any result but OK throws OperationCanceledException and skips saving page states.
            if (dialog.ShowDialog(owner) != DialogResult.OK)
            {
                throw new OperationCanceledException();
            }

            configVariablesViewModel.UpdateStates(
                presenter.Pages.Select(p => p.GetCurrentPageState()).Where(s => s is not null));

            // The selected page must be an IVariablesTablePage, and its selected variable
            // decorator is the result.
            return ((IVariablesTablePage)dialog.SelectedPage!).SelectedVariableDecorator;
        }
        finally
        {
            // Size and page configs are saved here even on cancel, before the form is disposed.
            configVariablesViewModel.UpdateConfigs(
                dialog.Width,
                dialog.Height,
                presenter.Pages.Select(p => p.GetCurrentPageConfig()).Where(c => c is not null));
            dialog.Dispose();
        }
    }
}
