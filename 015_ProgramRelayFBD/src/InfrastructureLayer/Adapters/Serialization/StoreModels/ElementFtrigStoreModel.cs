using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные блока заднего фронта: у блока нет своих настроек, хранится только сам блок.
/// </summary>
public class ElementFtrigStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 14;
    public ElementBlockStoreModel ElementBlockModel { get; init; }

    internal static ElementFtrigStoreModel From(ElementBlockSnapshot snapshot) =>
        new() { ElementBlockModel = ElementBlockStoreModel.From(snapshot) };

    internal ElementBlockSnapshot CreateElementSnapshot() => ElementBlockModel.CreateElementSnapshot();
}
