/*
 * Saves an arithmetic function block as its general element data plus the block kind, under
 * discriminator 19; restoring rebuilds the element from ElementModel alone.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные ФБ арифметических функций; вид функции хранится в FbType.
/// </summary>
public class ElementAriphmeticStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 19;
    public ElementStoreModel ElementModel { get; init; }
    /// <summary>
    /// Filled from the snapshot's FbType when saving.
    /// </summary>
    public FB FbType { get; init; }

    internal static ElementAriphmeticStoreModel From(ElementSnapshot snapshot) =>
        new() { ElementModel = ElementStoreModel.From(snapshot), FbType = snapshot.FbType };

    internal ElementSnapshot CreateElementSnapshot() => ElementModel.CreateElementSnapshot();
}
