using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные блока RS-триггера: у блока нет своих настроек, хранится только сам блок.
/// </summary>
public class ElementRsStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 15;
    public ElementBlockStoreModel ElementBlockModel { get; init; }

    internal static ElementRsStoreModel From(ElementBlockSnapshot snapshot) =>
        new() { ElementBlockModel = ElementBlockStoreModel.From(snapshot) };

    internal ElementBlockSnapshot CreateElementSnapshot() => ElementBlockModel.CreateElementSnapshot();
}
