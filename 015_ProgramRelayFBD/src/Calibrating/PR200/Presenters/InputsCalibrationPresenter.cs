/*
 * One presenter serves each measurement point, and all of them share the model. PerformMeasurement
 * shows the prompt, waits for the input filter to settle on a background task, then stores each
 * manager's raw reading under this point. The presenter for the last point also fits and writes
 * the coefficients. The UI sets the volatile _stop flag to abort, and the task polls it;
 * ResetCancelEvent clears the flag before another run.
 */
using Jalmenex.ExternalInterfaces;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.Calibrating.PR200.Models;
using ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3;

namespace ProgramRelayFBD.Calibrating.PR200.Presenters;

/// <summary>
/// Измерение входов в одной точке. В последней точке модели по измеренному пишутся коэффициенты
/// каждого выбранного входа.
/// </summary>
public sealed class InputsCalibrationPresenter : IInputsCalibrationPresenter
{
    private readonly AnalogInputsModel _model;
    private readonly Device _device;
    private readonly MeasurementPointType _point;
    private readonly IPrmInputsAgentFactory _agentFactory;
    /// <summary>
    /// The flag is volatile because the UI thread writes it while the background task reads it.
    /// </summary>
    private volatile bool _stop;

    public InputsCalibrationPresenter(AnalogInputsModel model, Device device, MeasurementPointType point, IPrmInputsAgentFactory agentFactory)
    {
        _model = model;
        _device = device;
        _point = point;
        _agentFactory = agentFactory;
    }

    public MeasurementPointType Point => _point;

    public void SetStopSignal()
    {
        _stop = true;
    }

    public void ResetCancelEvent()
    {
        _stop = false;
    }

    public string GetDisplayedText()
    {
        var unit = _model.TypeSensor switch
        {
            EnumTypeSensor.Current => "мА",
            EnumTypeSensor.Resistance => Properties.Resources.OhmUnit,
            _ => Properties.Resources.VoltUnit
        };
        // Channels are shown numbered from 1, along with this point's reference value and the
        // current unit.
        return string.Format("Подайте на входы {0} сигнал {1} {2} и нажмите «Далее»",
            string.Join(", ", _model.Channels.Select(channel => channel + 1)), _model.Signals[_point], unit);
    }

    public void RestoreDeviceParameters(Device device, bool isCanceled)
    {
        foreach (var manager in _agentFactory.CreateManagers(_model).Values)
            manager.Restore(device);
        if (isCanceled)
            _model.Measured.Clear();
    }

    /// <summary>
    /// Ждет, пока фильтр входов установится, и читает сырое значение каждого входа; стоп-сигнал
    /// прерывает измерение исключением <see cref="OperationCanceledException"/>.
    /// </summary>
    public Task PerformMeasurement(IWizard wizard, NTaskDialog dlg, Device device)
    {
        dlg.Content.Text = GetDisplayedText();
        // Managers and the last-point flag are worked out on the calling thread, before the task
        // starts.
        var managers = _agentFactory.CreateManagers(_model).Values.ToList();
        var isLast = _model.Points.Last() == _point;
        // The wait is the filter time multiplied by FilterTimeout. For example, a 1 s filter with
        // a FilterTimeout of 3 waits 3 s.
        var wait = TimeSpan.FromSeconds(_model.TimeFilter * _model.Settings.FilterTimeout);
        return Task.Run(() =>
        {
            var deadline = DateTime.UtcNow + wait;
            while (DateTime.UtcNow < deadline)
            {
                if (_stop)
                    throw new OperationCanceledException();
                // Polling every 50 ms lets a stop request take effect within about that much time.
                Thread.Sleep(50);
            }

            foreach (var manager in managers)
            {
                // A stop between channels leaves the readings already taken in Measured.
                if (_stop)
                    throw new OperationCanceledException();
                manager.Measure(device, _point);
            }

            // Only the last point in Points writes coefficients, and each manager then fits every
            // point measured so far. Any exception faults the returned task.
            if (isLast)
            {
                foreach (var manager in managers)
                    manager.WriteCoefficients(device);
            }
        });
    }

    public void ResetTimeFilter()
    {
        // Puts the filter back to the settings' default for the current sensor type.
        _model.TimeFilter = _model.Settings.DefaultFilterValue(_model.TypeSensor);
    }
}
