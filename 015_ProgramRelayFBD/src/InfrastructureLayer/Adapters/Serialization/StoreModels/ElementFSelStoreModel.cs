using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные ФБ выбора с фиксированным числом входов. Вид блока хранится в FbType модели элемента.
/// </summary>
public class ElementFSelStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 22;
    public ElementStoreModel ElementModel { get; init; }

    internal static ElementFSelStoreModel From(ElementSnapshot snapshot) =>
        new() { ElementModel = ElementStoreModel.From(snapshot) };

    internal ElementSnapshot CreateElementSnapshot() => ElementModel.CreateElementSnapshot();
}
