/*
 * Saves a logic function block as its element data, function kind and default value of its inputs,
 * and restores them into an ElementLogicSnapshot.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Functions;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные ФБ логических функций: вид функции и значение входов по умолчанию.
/// </summary>
public class ElementLogicStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 18;
    public ElementStoreModel ElementModel { get; init; }
    public FB FbType { get; init; }
    /// <summary>
    /// Typed as object, so its stored shape depends on the runtime type of the snapshot's value.
    /// </summary>
    public object PinDefaultValue { get; init; }

    internal static ElementLogicStoreModel From(ElementLogicSnapshot snapshot) =>
        new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            FbType = snapshot.FbType,
            PinDefaultValue = snapshot.PinDefaultValue
        };

    /// <summary>
    /// The constructor takes the default value before FbType.
    /// </summary>
    internal ElementLogicSnapshot CreateElementSnapshot() =>
        new(ElementModel.CreateElementSnapshot(), PinDefaultValue, FbType);
}
