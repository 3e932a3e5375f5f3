/*
 * Converts an analog output between its snapshot and stored form. The discrete output part is
 * nested as ElementOutputStoreModel; the parameter index, output type, discrete mode, PWM period
 * and minimal pulse, and execution order are copied field by field.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные аналогового выхода: выход, тип, дискретный режим и параметры ШИМ.
/// </summary>
public class ElementOutputAnalogStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 6;
    public ElementOutputStoreModel ElementOutputModel { get; init; }
    public int ParameterIndex { get; init; }
    public TypeInputEnum OutputType { get; init; }
    public ModeDiscreteOutput DiscreteModeType { get; init; }
    public ushort PwmPeriod { get; init; }
    public ushort PwmMinImpulse { get; init; }
    /// <summary>
    /// Separate from the OrderExecution inside ElementOutputModel; both are saved and restored
    /// independently.
    /// </summary>
    public int OrderExecution { get; init; }

    internal static ElementOutputAnalogStoreModel From(ElementOutputAnalogSnapshot snapshot) =>
        new()
        {
            ElementOutputModel = ElementOutputStoreModel.From(snapshot.ElementOutputSnapshot),
            ParameterIndex = snapshot.ParameterIndex,
            OutputType = snapshot.OutputType,
            DiscreteModeType = snapshot.DiscreteModeType,
            PwmPeriod = snapshot.PwmPeriod,
            PwmMinImpulse = snapshot.PwmMinImpulse,
            OrderExecution = snapshot.OrderExecution
        };

    /// <summary>
    /// Arguments follow the property order; PwmPeriod and PwmMinImpulse are both ushort, so
    /// swapping them would still compile.
    /// </summary>
    internal ElementOutputAnalogSnapshot CreateElementSnapshot() =>
        new(ElementOutputModel.CreateElementSnapshot(), ParameterIndex, OutputType, DiscreteModeType, PwmPeriod,
            PwmMinImpulse, OrderExecution);
}
