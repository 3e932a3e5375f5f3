using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные блока SR-триггера: у блока нет своих настроек, хранится только сам блок.
/// </summary>
public class ElementSrStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 16;
    public ElementBlockStoreModel ElementBlockModel { get; init; }

    internal static ElementSrStoreModel From(ElementBlockSnapshot snapshot) =>
        new() { ElementBlockModel = ElementBlockStoreModel.From(snapshot) };

    internal ElementBlockSnapshot CreateElementSnapshot() => ElementBlockModel.CreateElementSnapshot();
}
