/*
 * A page that runs one measurement on Next and blocks in a modal task dialog until the measurement
 * ends. The dialog closes itself when the task completes. If the user closes the dialog first, a
 * stop signal is sent, and the task's outcome decides whether the wizard moves on.
 */
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.Calibrating.PR200.Views;

/// <summary>
/// Измерение входов в одной точке: пользователь подает эталонный сигнал и нажимает "Далее";
/// пока идет измерение, открыто окно, закрыв которое измерение можно прервать.
/// </summary>
public sealed class InputsCalibrationPage : WizardPageBase
{
    private readonly IInputsCalibrationPresenter _presenter;
    private readonly Device _device;
    private readonly Label _text;

    public InputsCalibrationPage(IInputsCalibrationPresenter presenter, Device device) : base("Калибровка аналоговых входов")
    {
        _presenter = presenter;
        _device = device;
        _text = AddLabel(string.Empty);
    }

    public override void Activate()
    {
        _text.Text = _presenter.GetDisplayedText();
    }

    public override bool StepForward()
    {
        // The stop signal is reset before each run, so a stop left over from an earlier run or
        // from Cancel does not end this run at once.
        _presenter.ResetCancelEvent();
        using var dlg = new NTaskDialog { Title = Title };
        var task = _presenter.PerformMeasurement(Wizard, dlg, _device);
        if (!task.IsCompleted)
        {
            task.ContinueWith(_ => dlg.Close(), TaskScheduler.FromCurrentSynchronizationContext());
            dlg.Show(FindForm(), default);
            // A task still running after the dialog has returned means the user closed the dialog,
            // so the measurement is told to stop.
            if (!task.IsCompleted)
                _presenter.SetStopSignal();
        }

        try
        {
            task.GetAwaiter().GetResult();
            return true;
        }
        catch (OperationCanceledException)
        {
            // A cancelled measurement keeps the wizard on this page and shows no message.
            return false;
        }
        catch (InvalidOperationException ex)
        {
            ShowError(ex.Message);
            return false;
        }
    }

    public override void OnCancel()
    {
        _presenter.SetStopSignal();
        _presenter.RestoreDeviceParameters(_device, true);
    }
}
