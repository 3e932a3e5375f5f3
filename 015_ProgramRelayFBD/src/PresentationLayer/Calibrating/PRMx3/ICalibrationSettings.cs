/*
 * Calibration settings contracts: input and output signal kinds, shared channel and type limits,
 * ranges and default calibration points for inputs and outputs, and a factory that builds input
 * calibration managers, keyed by int, from an analog inputs model.
 */
using ProgramRelayFBD.Calibrating.PR200.Models;

namespace ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3
{
    public enum CalibrationInputType
    {
        Voltage,Current,Resistance
    }
    public enum CalibrationOutputType
    {
        Voltage,Current
    }
    public interface IPrmCalibrationSettings
    {
        int MaxChannelNumber { get; }
        int MaxType { get; }
    }
    public interface IPrmInputsAgentFactory
    {
        IDictionary<int, PrmInputsCalibrationManager> CreateManagers(AnalogInputsModel model);
    }
    public interface IPrmInputsCalibrationSettings : IPrmCalibrationSettings
    {
        double MinFilter { get; }
        double MaxFilter { get; }
        /// <summary>
        /// Most input lookups come in two overloads, one keyed by CalibrationInputType and one by
        /// EnumTypeSensor, so a value can be fetched either by the general signal kind or by a
        /// specific sensor type.
        /// </summary>
        double DefaultFilterValue(EnumTypeSensor type);
        double MaxValue(CalibrationInputType type);
        double MaxValue(EnumTypeSensor type);
        double AdditionalResistorDefaultValue { get; }
        double AdditionalResistorMaxValue { get; }
        double AdditionalResistorMinValue { get; }
        double FilterTimeout { get; }
        CalibrationValueGroup InputCalibrationPointsDefaultValues(CalibrationInputType type);
        CalibrationValueGroup InputCalibrationPointsDefaultValues(EnumTypeSensor type);
        int SignalTypeValue(EnumTypeSensor typeSensor);
        int SignalTypeValue(CalibrationInputType typeSensor);
    }
    public interface IPrmOutputsCalibrationSettings : IPrmCalibrationSettings
    {
        double MaxValue(CalibrationOutputType type);
        CalibrationValueGroup OutputsCalibrationPointsDefaultValues(CalibrationOutputType type);
        int OutputDelay { get; }
        double CalibrationPointA { get; }
        double CalibrationPointB { get; }
    }
}
