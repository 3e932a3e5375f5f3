/*
 * Converts a blink block between its domain snapshot and stored form: the shared block data goes
 * through ElementBlockStoreModel, and the on and off times are copied together with their own time
 * scales.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные блока мигания: время включения и выключения, каждое со своей шкалой времени.
/// </summary>
public class ElementBlinkStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 9;
    public ElementBlockStoreModel ElementBlockModel { get; init; }
    public float TimeOn { get; init; }
    public TimeScale TimeOnScale { get; init; }
    public float TimeOff { get; init; }
    public TimeScale TimeOffScale { get; init; }

    internal static ElementBlinkStoreModel From(ElementBlinkSnapshot snapshot) =>
        new()
        {
            ElementBlockModel = ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
            TimeOn = snapshot.TimeOn,
            TimeOnScale = snapshot.TimeOnScale,
            TimeOff = snapshot.TimeOff,
            TimeOffScale = snapshot.TimeOffScale
        };

    /// <summary>
    /// The constructor takes each time followed by its scale, on before off; both times are floats,
    /// so swapping them would still compile.
    /// </summary>
    internal ElementBlinkSnapshot CreateElementSnapshot() =>
        new(ElementBlockModel.CreateElementSnapshot(), TimeOn, TimeOnScale, TimeOff, TimeOffScale);
}
