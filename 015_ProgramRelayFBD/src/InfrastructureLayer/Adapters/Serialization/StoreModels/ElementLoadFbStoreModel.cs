using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

/// <summary>
/// Данные блоков LOAD и STORE: номер переменной ФБ и связанные элементы. Вид блока хранится в
/// FbType модели элемента.
/// </summary>
public class ElementLoadFbStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 32;
    public ElementStoreModel ElementModel { get; init; }
    public Guid[] ConnectedElements { get; init; }
    public int FbVariableIndex { get; init; }

    internal static ElementLoadFbStoreModel From(ElementLoadFbSnapshot snapshot) =>
        new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            ConnectedElements = snapshot.ConnectedElements,
            FbVariableIndex = snapshot.FbVariableIndex
        };

    internal ElementLoadFbSnapshot CreateElementSnapshot() =>
        new(ElementModel.CreateElementSnapshot(), FbVariableIndex, ConnectedElements);
}
