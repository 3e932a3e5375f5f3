using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные ФБ сдвига. Вид блока хранится в FbType модели элемента.
/// </summary>
public class ElementShiftStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 23;
    public ElementStoreModel ElementModel { get; init; }

    internal static ElementShiftStoreModel From(ElementSnapshot snapshot) =>
        new() { ElementModel = ElementStoreModel.From(snapshot) };

    internal ElementSnapshot CreateElementSnapshot() => ElementModel.CreateElementSnapshot();
}
