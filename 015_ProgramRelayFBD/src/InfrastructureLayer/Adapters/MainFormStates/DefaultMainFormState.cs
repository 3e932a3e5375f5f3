/*
 * Runs the main form's editing state and moves it into simulation or online debugging. To enter
 * simulation, it saves the ST editors, asks the ST command processor to switch modes and locks the
 * editors. It then visits each docked document: drawing views are switched one at a time through
 * SwitchDrawingView, ST editors enter their own simulator mode, and other controls are disabled.
 * Only a full pass installs the simulator panel and toolbars and hands the presenter a
 * SimulateMainFormState. That state shares the same ST command processor.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using CommandProcessor;

using Nevron.UI.WinForm.Controls;

using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;

using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation;
using ProgramRelayFBD.PresentationLayer;

using STContext.Messages.CommandResults;
using STContext.Messages.Commands;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;

/// <summary>
/// Обычное состояние главной формы: редактирование схем, из которого включаются симуляция и
/// онлайн-отладка.
/// </summary>
internal sealed class DefaultMainFormState : BaseMainFormState
{
    private readonly ICommandProcessor _stCommandProcessor;

    public DefaultMainFormState(ICommandProcessor stCommandProcessor)
    {
        _stCommandProcessor = stCommandProcessor;
    }

    /// <summary>
    /// Переводит все схемы в симуляцию; критическая ошибка сборки любой схемы возвращает форму в
    /// редактирование и делает эту схему активной. Функции и функциональные блоки ST
    /// компилируются первыми: ошибка в любом из них оставляет форму в редактировании и открывает
    /// его редактор на этой ошибке.
    /// </summary>
    internal override async Task HandleSwitchModeSimulator(Form1 form)
    {
        var presenter = form.Presenter;
        form.ResetStatusMessage();
        presenter.WatchPanelVisible = ConfigApplication.Instance.WatchPanelVisible;
        form.SetSimulateModeEnabled(false);
        try
        {
            presenter.SaveStEditors();
            var stResult = _stCommandProcessor.Handle(new SwitchToSimulationModeCommand());
            // Either error result stops the switch before the editors are locked or any drawing is
            // touched.
            if (stResult is ErrorResult or SwitchToSimulationModeErrorResult)
            {
                HandleStError(form, stResult);
                return;
            }

            // The lock result is discarded.
            _ = _stCommandProcessor.Handle(new LockEditorsCommand());
            foreach (NUIDocument doc in form.DockManager.DocumentManager.Documents)
            {
                // A document whose client is not an IViewPanel yields a null view, matches no
                // branch below and stays as it is.
                var view = (doc.Client as IViewPanel)?.GetMainView();
                if (view is DrawingView drawingView)
                {
                    var failure = await SwitchDrawingView(drawingView, form);
                    if (failure != null)
                    {
                        form.SetErrorMessage(failure);
                        await HandleCriticalError(form, doc);
                        // Returning here still runs the finally block, but the simulator panel,
                        // toolbars and state change below are skipped.
                        return;
                    }
                }
                else if (view is ST.EditorAdapter && view is IViewSimulation stEditor)
                {
                    await stEditor.EnableModeSimulatorAsync(form);
                }
                else if (view is Control control && view is not ST.EditorAdapter)
                {
                    control.Enabled = false;
                }
            }
        }
        finally
        {
            // The simulate-mode control is re-enabled on success, failure or an exception thrown
            // from SwitchDrawingView.
            form.SetSimulateModeEnabled(true);
        }

        // IndexOf returns -1 when the panel is absent, so the panel is added only once.
        if (form.stripTableLayoutPanel.Controls.IndexOf(form.PanelTimeSimulator) < 0)
            form.stripTableLayoutPanel.Controls.Add(form.PanelTimeSimulator);
        form.GetToolbarByName("toolbarSimulator")?.Show();
        if (form.GetActiveView() is IViewSimulation simulationView)
            form.ShowSimulationToolbar(simulationView);
        SetLibraryBrowserEnabled(false, form);
        form.StatusPanelPort.DisableClickable = true;
        form.StatusPanelNameDevice.DisableClickable = true;
        presenter.ChangeMainFormState(new SimulateMainFormState(_stCommandProcessor));
    }

    /// <summary>
    /// Переводит форму в онлайн-отладку; вкладки схем и второй вид проекта запоминаются, чтобы
    /// выход из отладки их вернул.
    /// </summary>
    internal override void HandleEnableOnlineDebugMode(IFormView form)
    {
        var documentManager = form.DockManager.DocumentManager;
        // The project tab is the first ContainerScheme whose main view's document type passes the
        // project specification.
        var projectTab = documentManager.Documents.Select(item => item.Client).OfType<ContainerScheme>()
            .FirstOrDefault(item => ProjectDocumentTypeSpecification.Instance.IsSatisfied(item.GetMainView()?.Document.GetType()));
        // With no project tab, the snapshot records a width of 0 and allows the duplicate view.
        var snapshot = new DockManagerTabSnapshot(documentManager.Documents, documentManager.ActiveDocument,
            new ContainerSchemeSnapshot(projectTab?.DuplicateViewWidth ?? 0, projectTab?.CanShowDuplicateView ?? true));
        form.Presenter.ChangeMainFormState(new OnlineDebuggingMainFormState(snapshot, _stCommandProcessor));
    }

    /// <summary>
    /// Текст ошибки, которая не дает начать симуляцию схемы, или null.
    /// </summary>
    private static async Task<string> SwitchDrawingView(DrawingView view, Form1 form)
    {
        var simulatorService = view.GetSimulatorService();
        // A drawing whose simulator is already running counts as switched without being restarted.
        if (simulatorService.Enabled)
            return null;

        ((Nevron.Dom.INServiceProvider)view.Document).GetServiceOfType(typeof(WarningElementService))?.Stop();
        await form.Presenter.CancelCompilationTask();
        try
        {
            // Exceptions are wrapped in an AggregateException. Flattening and taking the base
            // exception exposes the innermost cause to the switch.
            await view.EnableModeSimulatorAsync(form).WithAggregatedExceptions();
        }
        catch (AggregateException ex)
        {
            switch (ex.Flatten().GetBaseException())
            {
                case KeyFileNotFoundException keyFileException:
                    return keyFileException.Message;
                // Only a compiler error whose class is None is reported as a failure. Compiler
                // errors of any other class fall through and the view is treated as switched.
                case CompilerException compilerException when compilerException.ErrorClass == Jalmenex.Compiling.ClassError.None:
                    return compilerException.Message;
                case CompilerException:
                    break;
                default:
                    // Any other exception propagates out of HandleSwitchModeSimulator.
                    throw;
            }
        }

        // Uses the duplicate view of the active document, not necessarily of this view.
        form.GetDuplicateView(form.DockManager.DocumentManager.ActiveDocument)?.EnableVisualizationTool(false);
        return null;
    }

    /// <summary>
    /// Ошибка программы ST показывается с её местом, а редактор функции или функционального
    /// блока, в котором она найдена, открывается на ней.
    /// </summary>
    private static void HandleStError(Form1 form, CommandResult result)
    {
        // A plain ErrorResult carries no source file id. Guid.Empty then means no editor is
        // opened.
        var (exception, calledProgramElementId) = result is SwitchToSimulationModeErrorResult stError
            ? (stError.Exception, stError.DocumentWithErrorSourceFileId)
            : (((ErrorResult)result).Exception, Guid.Empty);
        form.SetErrorMessage(exception.Message);
        if (calledProgramElementId != Guid.Empty)
            form.Presenter.ShowStError(calledProgramElementId);
        MessageBoxEx.Show(form, exception.Message, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
    }

    private async Task HandleCriticalError(Form1 form, NUIDocument doc)
    {
        MessageBoxEx.Show(form, Properties.Resources.ShouldFixCriticalErrors, Brand.Current.AppTitle, MessageBoxButtons.OK, JalmenexSystemImages.Exclamation);
        // The simulate state's own switch handler takes the form back to editing. The failing
        // document is activated afterwards so it ends up in front.
        await new SimulateMainFormState(_stCommandProcessor).HandleSwitchModeSimulator(form);
        form.DockManager.DocumentManager.ActiveDocument = doc;
    }
}
