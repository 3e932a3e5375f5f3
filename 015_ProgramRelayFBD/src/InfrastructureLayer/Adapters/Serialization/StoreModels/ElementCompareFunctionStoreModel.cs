using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные ФБ функций сравнения и выбора (SEL, S5, S7, RP). Вид блока хранится в FbType модели элемента.
/// </summary>
public class ElementCompareFunctionStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 21;
    public ElementStoreModel ElementModel { get; init; }

    internal static ElementCompareFunctionStoreModel From(ElementSnapshot snapshot) =>
        new() { ElementModel = ElementStoreModel.From(snapshot) };

    internal ElementSnapshot CreateElementSnapshot() => ElementModel.CreateElementSnapshot();
}
