using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные блока D-триггера: у блока нет своих настроек, хранится только сам блок.
/// </summary>
public class ElementDtrigStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 17;
    public ElementBlockStoreModel ElementBlockModel { get; init; }

    internal static ElementDtrigStoreModel From(ElementBlockSnapshot snapshot) =>
        new() { ElementBlockModel = ElementBlockStoreModel.From(snapshot) };

    internal ElementBlockSnapshot CreateElementSnapshot() => ElementBlockModel.CreateElementSnapshot();
}
