namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Элемент неизвестного вида из файла более новой версии: при чтении он пропускается.
/// </summary>
public class NotDefinedElementStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 0;
}
