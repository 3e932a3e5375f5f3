/*
 * Converts a network writing block between its snapshot and stored form: element data, the id of
 * the variable written, the store mode and a tolerance as a float.
 */
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

/// <summary>
/// Данные ФБ записи по сети: переменная, режим записи и допуск.
/// </summary>
public class NetworkVariableWritingElementStoreModel : BaseElementStoreModel
{
    public override int Discriminator => 34;
    public ElementStoreModel ElementModel { get; init; }
    public Guid VariableInfoUId { get; init; }
    public StoreMode StoreMode { get; init; }
    public float Tolerance { get; init; }

    internal static NetworkVariableWritingElementStoreModel From(ElementNetWritingSnapshot snapshot) =>
        new()
        {
            ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
            VariableInfoUId = snapshot.VariableInfoUId,
            StoreMode = snapshot.StoreMode,
            Tolerance = snapshot.Tolerance
        };

    /// <summary>
    /// Restores the four values in the order they are stored; StoreMode is kept as the enum itself
    /// rather than as a raw integer.
    /// </summary>
    internal ElementNetWritingSnapshot CreateElementSnapshot() =>
        new(ElementModel.CreateElementSnapshot(), VariableInfoUId, StoreMode, Tolerance);
}
