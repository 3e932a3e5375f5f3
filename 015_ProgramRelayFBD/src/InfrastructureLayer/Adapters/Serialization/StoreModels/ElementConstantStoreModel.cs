/*
 * Converts a constant block between its snapshot and stored form: element data, the value as a
 * ValuePropertyStoreModel and the format version, each restored through its matching Create
 * method.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные ФБ константы: значение и версия формата элемента.
/// </summary>
public class ElementConstantStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 29;
    public ElementStoreModel ElementModel { get; init; }
    public ValuePropertyStoreModel Value { get; init; }
    public uint Version { get; init; }

    /// <summary>
    /// snapshot.Value is cast to ValuePropertyEx, so saving a constant whose non-null value has
    /// another type throws InvalidCastException.
    /// </summary>
    internal static ElementConstantStoreModel From(ElementConstantSnapshot snapshot) =>
        new() { ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot), Value = ValuePropertyStoreModel.From((ValuePropertyEx)snapshot.Value), Version = snapshot.Version };

    internal ElementConstantSnapshot CreateElementSnapshot() =>
        new(ElementModel.CreateElementSnapshot(), Value.CreateValuePropertyEx(), Version);
}
