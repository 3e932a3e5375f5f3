using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные ФБ преобразования (TO_BIT, TO_INT, TO_FLOAT). Вид блока хранится в FbType модели элемента.
/// </summary>
public class ElementConvertationStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 24;
    public ElementStoreModel ElementModel { get; init; }

    internal static ElementConvertationStoreModel From(ElementSnapshot snapshot) =>
        new() { ElementModel = ElementStoreModel.From(snapshot) };

    internal ElementSnapshot CreateElementSnapshot() => ElementModel.CreateElementSnapshot();
}
