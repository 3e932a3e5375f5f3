/*
 * Main-form state for simulation mode. Leaving it, directly or through ResetState, tears down the
 * simulator UI and returns the form to editing. The exit first removes the time-simulator panel
 * and toolbar. It then walks every docked document to stop simulation, switches the ST editors
 * back to editor mode and unlocks the tabs. Finally it installs DefaultMainFormState with the same
 * command processor. While this state is active, every change of active view disables the library
 * browser.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

using CommandProcessor;
using DomainTemplates;

using Nevron.UI.WinForm.Controls;

using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Jalmenex.ExternalInterfaces.Interfaces;

using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.PresentationLayer;

using STContext.Messages.Commands;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;

internal sealed class SimulateMainFormState : BaseMainFormState
{
    private readonly ICommandProcessor _stCommandProcessor;

    public SimulateMainFormState(ICommandProcessor stCommandProcessor)
    {
        _stCommandProcessor = stCommandProcessor;
    }

    internal override async Task HandleSwitchModeSimulator(Form1 form)
    {
        var panelTimeSimulator = form.PanelTimeSimulator;
        var mainPresenter = form.Presenter;
        // The time panel is removed only while it is still in the strip layout.
        if (form.stripTableLayoutPanel.Controls.IndexOf(panelTimeSimulator) >= 0)
        {
            form.stripTableLayoutPanel.Controls.Remove(panelTimeSimulator);
        }

        form.GetToolbarByName("toolbarSimulator")?.Hide();

        foreach (NUIDocument doc in form.DockManager.DocumentManager.Documents)
        {
            var viewPanel = doc.Client as IViewPanel;
            if (viewPanel is null)
            {
                continue;
            }

            var documentContainer = viewPanel.GetMainView();
            // A scheme view without a DrawingSimulationService throws. One whose service is
            // disabled is skipped here, but it still gets DisableModeSimulator below if it is an
            // IViewSimulation.
            if (documentContainer is ISchemeView view
                && ((DrawingSimulationService)((Nevron.Dom.INServiceProvider)view).GetServiceOfType(typeof(DrawingSimulationService)) ?? throw new InvalidOperationException()).Enabled)
            {
                await HandleDrawingViewSwitchSimulateMode(view, form, doc).WithAggregatedExceptions();
            }

            if (documentContainer is IViewSimulation simulationView)
            {
                simulationView.DisableModeSimulator();
            }
        }

        SwitchStEditorTabsToEditorMode(form);
        // The watch-panel visibility from simulation is saved to the application config before the
        // panel is hidden.
        ConfigApplication.Instance.WatchPanelVisible = mainPresenter.WatchPanelVisible;
        mainPresenter.WatchPanelVisible = false;
        UnlockEditorTabs(form);
        mainPresenter.ChangeMainFormState(new DefaultMainFormState(_stCommandProcessor));
        form.SetNeedUpdateProgramImmediately();
        mainPresenter.VariablesPanelPresenter.ChangeContextMenuToolState(EditVariableListContextMenuToolState.Instance);

        if (form.GetActiveView() is ISelectableElement activeView)
        {
            form.SelectElement(activeView);
        }

        // Re-enables the library browser that OnActiveViewChanged disables during simulation, and
        // makes the port and device-name status panels clickable again.
        SetLibraryBrowserEnabled(true, form);
        form.StatusPanelPort.DisableClickable = false;
        form.StatusPanelNameDevice.DisableClickable = false;
    }

    private void SwitchStEditorTabsToEditorMode(Form1 form)
    {
        // Only an ErrorResult is reported, in a message box owned by the form; any other result is
        // ignored.
        if (_stCommandProcessor.Handle(new SwitchToEditorModeCommand()) is ErrorResult errorResult)
        {
            MessageBoxEx.Show(errorResult.Exception.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Error, form, null, null);
        }
    }

    private void UnlockEditorTabs(IFormView form)
    {
        foreach (NUIDocument doc in form.DockManager.DocumentManager.Documents)
        {
            if (doc.Client is not IViewPanel viewPanel)
            {
                continue;
            }

            var documentContainer = viewPanel.GetMainView();
            // Drawing views and EditorAdapter views are not touched here. Other views that are
            // controls are re-enabled, and the ST editors are unlocked through the command below.
            if (documentContainer is DrawingView or EditorAdapter)
            {
                continue;
            }

            if (documentContainer is not Control control)
            {
                continue;
            }

            control.Enabled = true;
        }

        // The command's result is discarded, so a failure to unlock the ST editors is not
        // reported.
        _ = _stCommandProcessor.Handle(new UnlockEditorsCommand());
        form.ShowAllTabsAsUnlocked();
    }

    internal override void OnActiveViewChanged(IFormView formView)
    {
        // The form view is cast to Form1, so a view of any other type is passed on as null.
        SetLibraryBrowserEnabled(false, formView as Form1);
    }

    private static Task HandleDrawingViewSwitchSimulateMode(IDrawingView drawingView, Form1 form, NUIDocument doc)
    {
        // A drawing document that is not a service provider throws. Otherwise its
        // WarningElementService is started, if it has one.
        var serviceProvider = drawingView.Document as Nevron.Dom.INServiceProvider ?? throw new InvalidOperationException();
        (serviceProvider.GetServiceOfType(typeof(WarningElementService)) as WarningElementService)?.Start();
        // The document must have a duplicate view, because DisableDuplicateViewSimulationMode
        // throws on null.
        DisableDuplicateViewSimulationMode(form.GetDuplicateView(doc));
        return Task.CompletedTask;
    }

    internal override Task ResetState(Form1 form)
    {
        // Resetting this state performs the full exit from simulation.
        return HandleSwitchModeSimulator(form);
    }

    private static void DisableDuplicateViewSimulationMode(DrawingView view)
    {
        if (view is null)
        {
            throw new ArgumentNullException(nameof(view));
        }

        // Restores the canvas tools and returns the duplicate view's context menu to the editing
        // state.
        view.EnableCanvasTools();
        view.SetContextMenuState(EditContextMenuToolState.Instance);
    }
}
