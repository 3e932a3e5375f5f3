/*
 * Saves an up/down counter as its block data, final value and retain flag, and restores them into
 * an ElementCounterCtSnapshot.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные двунаправленного счётчика (CT и CTN): конечное значение и признак сохранения в
/// энергонезависимой памяти.
/// </summary>
public class ElementCounterCtStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 25;
    public ElementBlockStoreModel ElementBlockModel { get; init; }
    public float FinalValue { get; init; }
    public bool IsUseRetain { get; init; }

    internal static ElementCounterCtStoreModel From(ElementCounterCtSnapshot snapshot) =>
        new()
        {
            ElementBlockModel = ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
            FinalValue = snapshot.FinalValue,
            IsUseRetain = snapshot.IsUseRetain
        };

    /// <summary>
    /// The constructor takes the retain flag before the final value, the reverse of the property
    /// order; their different types keep a swap from compiling.
    /// </summary>
    internal ElementCounterCtSnapshot CreateElementSnapshot() =>
        new(ElementBlockModel.CreateElementSnapshot(), IsUseRetain, FinalValue);
}
