/*
 * Converts a user ST function element between its domain snapshot and this serializable store
 * model. From copies the name and both ids and turns the nested element block and director
 * snapshots into store models through their own From methods. CreateStFunctionElementSnapshot
 * rebuilds the nested snapshots first and passes them, with the ids and name, to the snapshot
 * constructor.
 */
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

/// <summary>
/// Данные блока пользовательской функции: функция в библиотеке, идентификатор изменения её
/// интерфейса и директор, по которому строятся входы и выходы.
/// </summary>
public class StFunctionElementStoreModel : BaseElementStoreModel
{
    /// <summary>
    /// Fixed number that marks this element kind among the element store models; the function block
    /// element uses 41 and the unknown element 0.
    /// </summary>
    public override int Discriminator => 40;
    public ElementBlockStoreModel ElementBlockStoreModel { get; init; }
    public string Name { get; init; }
    public FunctionalBlocksDirectorStoreModel FunctionalBlocksDirectorStoreModel { get; init; }
    public Guid FunctionUId { get; init; }
    public Guid LastModificationId { get; init; }

    internal static StFunctionElementStoreModel From(StFunctionElementSnapshot snapshot) =>
        new()
        {
            ElementBlockStoreModel = Serialization.ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
            Name = snapshot.Name,
            FunctionalBlocksDirectorStoreModel = StoreModels.FunctionalBlocksDirectorStoreModel.From(snapshot.FunctionalBlocksDirectorSnapshot),
            FunctionUId = snapshot.FunctionUId,
            LastModificationId = snapshot.LastModificationId
        };

    /// <summary>
    /// Arguments follow the snapshot constructor's order: element, function id, modification id,
    /// director, name. A null nested model throws NullReferenceException here.
    /// </summary>
    internal StFunctionElementSnapshot CreateStFunctionElementSnapshot() =>
        new(ElementBlockStoreModel.CreateElementSnapshot(), FunctionUId, LastModificationId,
            FunctionalBlocksDirectorStoreModel.CreateFunctionalBlocksDirectorSnapshot(), Name);
}
