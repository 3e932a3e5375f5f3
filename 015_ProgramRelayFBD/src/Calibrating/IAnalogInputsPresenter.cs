using System;
using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.Calibrating
{
    /// <summary>
    /// Presenter for calibrating analog inputs; the signal values are kept as strings as they are
    /// entered.
    /// </summary>
    public interface IAnalogInputsPresenter
    {
        /// <summary>
        /// Максимальное значения сигнала
        /// </summary>
        string MaxSignal { get; set; }

        /// <summary>
        /// Среднее значение сигнала
        /// </summary>
        string MidSignal { get; set; }

        /// <summary>
        /// Минимальное значения сигнала
        /// </summary>
        string MinSignal { get; set; }

        /// <summary>
        /// Временной фильтр
        /// </summary>
        string TimeFilter { get; set; }

        /// <summary>
        /// Тип датчика
        /// </summary>
        EnumTypeSensor TypeSensor { get; set; }

        /// <summary>
        /// Каналы калбровки
        /// </summary>
        int[] Channels { get; set; }

        /// <summary>
        /// Количество аналоговых входов устройства
        /// </summary>
        int AnalogueInputCount { get; }

        /// <summary>
        /// Есть ли необходимость в измерения средней точки
        /// </summary>
        bool MeasuringMidPointEnabled { get; }

        /// <summary>
        /// Есть ли необходимость в измерения минимальной точки
        /// </summary>
        bool MeasuringMinPointEnabled { get; }

        /// <summary>
        /// Ошибка в введенных данных
        /// </summary>
        string Error { get; }

        /// <summary>
        /// Минимальная и максимальная граница измерений
        /// </summary>
        Tuple<double, double> MinMaxFilterValues { get; }

        /// <summary>
        /// Требуется ли доп. резистор
        /// </summary>
        bool IsAdditionalResistorRequired { get; }

        /// <summary>
        /// Значение доп. резистора
        /// </summary>
        string AdditionalResistorValue { get; set; }

        /// <summary>
        /// Raised when the sensor type changes, since the point values and units depend on it.
        /// </summary>
        event EventHandler TypeSensorChanged;

        /// <summary>
        /// Puts the device into calibration state before measuring.
        /// </summary>
        void PrepareToCalibrating(Device device);

        /// <summary>
        /// isCanceled tells whether the calibration was cancelled when parameters are restored.
        /// </summary>
        void RestoreDeviceParameters(Device device, bool isCanceled);

        /// <summary>
        /// Returns the device parameters belonging to the named group.
        /// </summary>
        IEnumerable<Parameter> GetParameterGroup(string name);

        /// <summary>
        /// Returns the calibration point values for the given sensor type.
        /// </summary>
        IList<double> GetPointValues(EnumTypeSensor typeSensor);

        /// <summary>
        /// Unit of measurement for the current sensor type.
        /// </summary>
        string GetCurrentUnit();

        /// <summary>
        /// List items for choosing the sensor type.
        /// </summary>
        IEnumerable<NListBoxItem> GetTypeSensorItems();

        /// <summary>
        /// Применить изменения в настройках устройства
        /// </summary>
        void Apply();

        /// <summary>
        /// Перезагружает модель
        /// </summary>
        void ResetModel();
    }
}
