/*
 * Converts an analog input between its snapshot and stored form. The discrete input part, element
 * and input number, is nested as ElementInputStoreModel. The filter, measuring range, levels,
 * input resistance, sensor type, DotValue, parameter index and input type are copied field by
 * field.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные аналогового входа: вход, фильтр, диапазон измерения, уровни, сопротивление и датчик.
/// </summary>
public class ElementInputAnalogStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 5;
    public ElementInputStoreModel ElementInputModel { get; init; }
    public int ParameterIndex { get; init; }
    public TypeInputEnum InputType { get; init; }
    public float FilterValue { get; init; }
    public float MinMeasuring { get; init; }
    public float MaxMeasuring { get; init; }
    public float Level0 { get; init; }
    public float Level1 { get; init; }
    public float ResistanceInput { get; init; }
    public EnumTypeSensor SensorType { get; init; }
    public int DotValue { get; init; }

    internal static ElementInputAnalogStoreModel From(ElementInputAnalogSnapshot snapshot) =>
        new()
        {
            ElementInputModel = ElementInputStoreModel.From(snapshot.ElementInputSnapshot),
            ParameterIndex = snapshot.ParameterIndex,
            InputType = snapshot.InputType,
            FilterValue = snapshot.FilterValue,
            MinMeasuring = snapshot.MinMeasuring,
            MaxMeasuring = snapshot.MaxMeasuring,
            Level0 = snapshot.Level0,
            Level1 = snapshot.Level1,
            ResistanceInput = snapshot.ResistanceInput,
            SensorType = snapshot.SensorType,
            DotValue = snapshot.DotValue
        };

    /// <summary>
    /// The constructor order differs from the property order: ParameterIndex and InputType come
    /// last, and the six float arguments from FilterValue to ResistanceInput sit side by side, so a
    /// misplaced one would still compile.
    /// </summary>
    internal ElementInputAnalogSnapshot CreateElementSnapshot() =>
        new(ElementInputModel.CreateElementSnapshot(), FilterValue, MinMeasuring, MaxMeasuring, Level0, Level1,
            ResistanceInput, SensorType, DotValue, ParameterIndex, InputType);
}
