/*
 * Converts a network reading block between its snapshot and stored form: element data, the id of
 * the variable read, the ids of connected elements and a default value.
 */
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

/// <summary>
/// Данные ФБ чтения по сети: переменная, значение по умолчанию и связанные элементы.
/// </summary>
public class NetworkVariableReadingElementStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 33;
    public ElementStoreModel ElementModel { get; init; }
    public Guid VariableInfoUId { get; init; }
    public Guid[] ConnectedElements { get; init; }
    /// <summary>
    /// Typed as object, so its stored shape depends on the runtime type of the value.
    /// </summary>
    public object DefaultValue { get; init; }

    internal static NetworkVariableReadingElementStoreModel From(ElementNetReadingSnapshot snapshot) =>
        new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            VariableInfoUId = snapshot.VariableInfoUId,
            ConnectedElements = snapshot.ConnectedElements,
            DefaultValue = snapshot.DefaultValue
        };

    /// <summary>
    /// ConnectedElements is passed back as the stored array itself.
    /// </summary>
    internal ElementNetReadingSnapshot CreateElementSnapshot() =>
        new(ElementModel.CreateElementSnapshot(), VariableInfoUId, ConnectedElements, DefaultValue);
}
