/*
 * Saves an up counter as its block data and final value and restores both into an
 * ElementCounterCtuSnapshot, with the block data converted through ElementBlockStoreModel in each
 * direction, under discriminator 26.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные счётчика на увеличение: конечное значение.
/// </summary>
public class ElementCounterCtuStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 26;
    public ElementBlockStoreModel ElementBlockModel { get; init; }
    public float FinalValue { get; init; }

    internal static ElementCounterCtuStoreModel From(ElementCounterCtuSnapshot snapshot) =>
        new()
        {
            ElementBlockModel = ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
            FinalValue = snapshot.FinalValue
        };

    internal ElementCounterCtuSnapshot CreateElementSnapshot() =>
        new(ElementBlockModel.CreateElementSnapshot(), FinalValue);
}
