using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Calibrating.PR200.Models;

/// <summary>
/// Данные калибровки прибора: его описание и группы параметров, которые мастер читает до
/// калибровки и возвращает после нее. Группа "pou" - тип датчика и фильтр каждого аналогового
/// входа.
/// </summary>
public sealed class CalibratingDataModel : IParameterCollection
{
    private readonly DeviceDescription _deviceDescription;

    public CalibratingDataModel(DeviceDescription deviceDescription)
    {
        _deviceDescription = deviceDescription ?? throw new ArgumentNullException(nameof(deviceDescription));
        Parameters = new Dictionary<string, Parameter[]>
        {
            ["pou"] = Enumerable.Range(0, deviceDescription.GetAnalogInputCount())
                .SelectMany(channel => new[] { CalibrationParameters.SensorType(channel), CalibrationParameters.FilterTime(channel) })
                .ToArray()
        };
    }

    public Dictionary<string, Parameter[]> Parameters { get; }

    public DeviceDescription GetDeviceDescription()
    {
        return _deviceDescription;
    }
}
