/*
 * Saves a discrete output as its element data, output number and execution order, and rebuilds an
 * ElementOutputSnapshot from them; the analog output model nests this one.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные дискретного выхода: элемент, номер выхода и порядок исполнения.
/// </summary>
public class ElementOutputStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 8;
    public ElementStoreModel ElementModel { get; init; }
    public int Index { get; init; }
    public int OrderExecution { get; init; }

    internal static ElementOutputStoreModel From(ElementOutputSnapshot snapshot) =>
        new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            Index = snapshot.Index,
            OrderExecution = snapshot.OrderExecution
        };

    /// <summary>
    /// Index and OrderExecution are both int, so the compiler does not check their order.
    /// </summary>
    internal ElementOutputSnapshot CreateElementSnapshot() =>
        new(ElementModel.CreateElementSnapshot(), Index, OrderExecution);
}
