/*
 * Shows the update-check dialog modally over the given owner, then closes the main form if the
 * dialog's view model says the application must close. The main form lends its presenter to that
 * view model, and all three constructor dependencies are null-checked.
 */
using System;
using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Views;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

internal class ShowApplicationUpdatesView(ProgramRelayFBD.PresentationLayer.Form1 mainForm,
        IRunUpdateService runUpdateService,
        IStartProcessService startProcessService) : IShowApplicationUpdatesView
{
    private readonly ProgramRelayFBD.PresentationLayer.Form1 _mainForm = mainForm ?? throw new ArgumentNullException(nameof(mainForm));
    private readonly IRunUpdateService _runUpdateService = runUpdateService ?? throw new ArgumentNullException(nameof(runUpdateService));
    private readonly IStartProcessService _startProcessService = startProcessService ?? throw new ArgumentNullException(nameof(startProcessService));

    public void Show(IWin32Window owner)
    {
        if (owner is null)
        {
            throw new ArgumentNullException(nameof(owner));
        }

        var viewModel = new CheckUpdatesViewModel(_mainForm.Presenter, _runUpdateService, _startProcessService, _mainForm);

        using var form = new CheckUpdatesView(viewModel);
        _ = form.ShowDialog(owner);

        // The flag is read only after ShowDialog returns, so the main form is closed after the
        // modal dialog has closed.
        if (viewModel.IsNeedCloseApplication)
        {
            _mainForm.Close();
        }
    }
}
