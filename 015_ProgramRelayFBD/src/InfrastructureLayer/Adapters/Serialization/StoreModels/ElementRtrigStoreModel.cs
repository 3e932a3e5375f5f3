using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные блока переднего фронта: у блока нет своих настроек, хранится только сам блок.
/// </summary>
public class ElementRtrigStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 13;
    public ElementBlockStoreModel ElementBlockModel { get; init; }

    internal static ElementRtrigStoreModel From(ElementBlockSnapshot snapshot) =>
        new() { ElementBlockModel = ElementBlockStoreModel.From(snapshot) };

    internal ElementBlockSnapshot CreateElementSnapshot() => ElementBlockModel.CreateElementSnapshot();
}
