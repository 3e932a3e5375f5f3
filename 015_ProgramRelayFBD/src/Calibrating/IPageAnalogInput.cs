namespace ProgramRelayFBD.Calibrating;

/// <summary>
/// Интерфейс для страниц калибровки аналоговых входов
/// </summary>
internal interface IPageAnalogInput
{
    /// <summary>
    /// Тип датчика
    /// </summary>
    public EnumTypeSensor TypeSensor
    {
        // Sensor type that the page calibrates.
        get;
    }

    /// <summary>
    /// Список каналов
    /// </summary>
    public int[] Channels
    {
        // Numbers of the channels calibrated together on this page.
        get;
    }

    /// <summary>
    /// Сопротивление
    /// </summary>
    public float Resistor
    {
        get;
    }

    /// <summary>
    /// Минимальный уровень токового сигнала
    /// </summary>
    public float MinSignal
    {
        get;
    }

    /// <summary>
    /// Максимальный уровень токового сигнала
    /// </summary>
    public float MaxSignal
    {
        // MinSignal and MaxSignal bound the current signal range used for scaling.
        get;
    }

    /// <summary>
    /// Минимальное значение в физичеких единицах
    /// </summary>
    public float[] MinRealValue
    {
        // One minimum physical value per entry, which is presumably matched to Channels by index.
        get;
    }
}
