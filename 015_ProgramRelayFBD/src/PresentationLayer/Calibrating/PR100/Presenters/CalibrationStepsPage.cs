/*
 * Walks the calibrator's step list with one cursor, _current. Steps with an empty message run at
 * once in a loop, and a step with a message waits until the user presses Next. The page never lets
 * the wizard advance; it enables Finish once the cursor passes the last step. Cancel undoes the
 * calibration through the calibrator, taking the error restore path once any step has thrown.
 */
using System.Windows.Forms;
using ProgramRelayFBD.Calibrating.PR200.Views;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters;

/// <summary>
/// Шаги калибровки: страница показывает указание очередного шага, "Далее" его выполняет, шаги без
/// указания выполняются сразу. После последнего шага мастер можно закрыть.
/// </summary>
internal sealed class CalibrationStepsPage : WizardPageBase
{
    private readonly ICalibrator _calibrator;
    /// <summary>
    /// Copied once in the constructor, so the calibrator's Steps is enumerated only here; the
    /// Channel element is not read on this page.
    /// </summary>
    private readonly List<(Action Step, string Message, int Channel)> _steps;
    private readonly Label _text;
    private int _current;
    /// <summary>
    /// Set by the first failed step and never cleared, so every later cancel goes through
    /// ErrorRestore.
    /// </summary>
    private bool _failed;

    public CalibrationStepsPage(ICalibrator calibrator) : base("Калибровка аналоговых входов")
    {
        _calibrator = calibrator;
        _steps = calibrator.Steps.ToList();
        _text = AddLabel(string.Empty);
    }

    private bool IsDone => _current >= _steps.Count;

    public override void Activate()
    {
        RunAutomaticSteps();
    }

    public override bool StepForward()
    {
        if (!IsDone && Run(_steps[_current].Step))
        {
            _current++;
            RunAutomaticSteps();
        }

        // Always false, so Next keeps the wizard on this page; progress shows only in the label
        // text and the Finish button.
        return false;
    }

    public override bool Finish() => IsDone;

    public override void OnCancel()
    {
        // Once every step has run, cancel undoes nothing.
        if (IsDone)
            return;
        if (_failed)
            _calibrator.ErrorRestore();
        else
            _calibrator.CancelCalibration();
    }

    private void RunAutomaticSteps()
    {
        // Example: with steps A (no message), B (message) and C (no message), activation runs A
        // and shows B's message; Next runs B, then this loop runs C and the page reports
        // completion.
        while (!IsDone && string.IsNullOrEmpty(_steps[_current].Message))
        {
            if (!Run(_steps[_current].Step))
                break;
            _current++;
        }

        _text.Text = IsDone ? "Калибровка завершена" : _steps[_current].Message;
        // Null-conditional, so nothing is enabled while the page has no wizard.
        DynamicWizard?.SetFinish(IsDone);
    }

    /// <summary>
    /// Only InvalidOperationException becomes an error message and a false result; any other
    /// exception propagates, after the finally block restores the cursor.
    /// </summary>
    private bool Run(Action step)
    {
        Cursor.Current = Cursors.WaitCursor;
        try
        {
            step();
            return true;
        }
        catch (InvalidOperationException ex)
        {
            _failed = true;
            ShowError(ex.Message);
            return false;
        }
        finally
        {
            Cursor.Current = Cursors.Default;
        }
    }
}
