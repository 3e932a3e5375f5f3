using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100.Presenters;

/// <summary>
/// Эталонные значения точек калибровки. Значение вне диапазона точки не принимается.
/// </summary>
internal sealed class CalibrationPointsSettingsPresenter : ICalibrationPointsSettingsPresenter
{
    private readonly ICalibrationModel _model;
    private readonly IParametersCommunication _communication;
    private Calibrator _calibrator;

    public CalibrationPointsSettingsPresenter(ICalibrationModel model, IParametersCommunication communication)
    {
        _model = model;
        _communication = communication;
        UserInput = model.CalibrationPoints.Select(point => point.DefaultValue).ToList();
    }

    public string SensorName => _model.ToString();

    public IEnumerable<CalibrationPoint> CalibrationPoints => _model.CalibrationPoints;

    /// <summary>
    /// Введенные эталоны, по одному на точку.
    /// </summary>
    public List<float> UserInput { get; }

    /// <summary>
    /// Проверяет эталоны по диапазонам точек и запоминает настройки выбранных каналов, которые
    /// калибровка меняет.
    /// </summary>
    public void PrepareToCalibrate()
    {
        var points = _model.CalibrationPoints.ToList();
        if (UserInput.Count != points.Count)
            throw new InvalidOperationException(SensorName);
        for (var i = 0; i < points.Count; i++)
        {
            if (!points[i].Validator.IsValid(UserInput[i]))
                throw new ArgumentOutOfRangeException(nameof(UserInput), UserInput[i], points[i].Tooltip);
        }

        _calibrator = new Calibrator(_model, UserInput.ToList(), _communication);
        _calibrator.SaveSettings();
    }

    public IEnumerable<IWizardPage> CreateFollowingPages()
    {
        yield return new CalibrationStepsPage(_calibrator);
    }
}
