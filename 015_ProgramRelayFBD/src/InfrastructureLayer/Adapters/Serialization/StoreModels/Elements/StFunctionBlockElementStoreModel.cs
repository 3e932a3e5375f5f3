/*
 * Converts a user ST function block element between its domain snapshot and this serializable
 * store model. From copies the name and both ids and turns the nested element block and director
 * snapshots into store models through their own From methods. CreateStFunctionBlockElementSnapshot
 * goes the other way: it rebuilds the nested snapshots first and passes them, with the ids and
 * name, to the snapshot constructor.
 */
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

/// <summary>
/// Данные экземпляра функционального блока ST: блок в библиотеке, идентификатор изменения его
/// интерфейса и директор, по которому строятся входы и выходы.
/// </summary>
public class StFunctionBlockElementStoreModel : BaseElementStoreModel
{
    /// <summary>
    /// Fixed number that marks this element kind among the element store models; the user function
    /// element uses 40 and the unknown element 0.
    /// </summary>
    public override int Discriminator => 41;
    public ElementBlockStoreModel ElementBlockStoreModel { get; init; }
    public string Name { get; init; }
    public FunctionalBlocksDirectorStoreModel FunctionalBlocksDirectorStoreModel { get; init; }
    public Guid FunctionBlockUId { get; init; }
    public Guid LastModificationId { get; init; }

    internal static StFunctionBlockElementStoreModel From(StFunctionBlockElementSnapshot snapshot) =>
        new()
        {
            ElementBlockStoreModel = Serialization.ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
            Name = snapshot.Name,
            FunctionalBlocksDirectorStoreModel = StoreModels.FunctionalBlocksDirectorStoreModel.From(snapshot.FunctionalBlocksDirectorSnapshot),
            FunctionBlockUId = snapshot.FunctionBlockUId,
            LastModificationId = snapshot.LastModificationId
        };

    /// <summary>
    /// Arguments follow the snapshot constructor's order: element, function block id, modification
    /// id, director, name. Both nested models must be set, since calling a method on a null one
    /// throws NullReferenceException here.
    /// </summary>
    internal StFunctionBlockElementSnapshot CreateStFunctionBlockElementSnapshot() =>
        new(ElementBlockStoreModel.CreateElementSnapshot(), FunctionBlockUId, LastModificationId,
            FunctionalBlocksDirectorStoreModel.CreateFunctionalBlocksDirectorSnapshot(), Name);
}
