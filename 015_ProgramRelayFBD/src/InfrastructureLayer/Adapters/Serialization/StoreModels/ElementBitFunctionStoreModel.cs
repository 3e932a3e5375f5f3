using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные ФБ поразрядных функций (EXTRACT, PUTBIT, DECODE32). Вид блока хранится в FbType модели элемента.
/// </summary>
public class ElementBitFunctionStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 20;
    public ElementStoreModel ElementModel { get; init; }

    internal static ElementBitFunctionStoreModel From(ElementSnapshot snapshot) =>
        new() { ElementModel = ElementStoreModel.From(snapshot) };

    internal ElementSnapshot CreateElementSnapshot() => ElementModel.CreateElementSnapshot();
}
