/*
 * Storable form of VariableAsCommandReferenceFromVariableSnapshot, with conversions in both
 * directions. It holds the remote variable model id, the inherited binding variable id and the
 * reference action as an int.
 */
using System;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences;

public class VariableAsCommandReferenceFromVariableStoreModel : BaseExternalVariableReferenceStoreModel
{
    public Guid RemoteVariableModelUId { get; init; }

    /// <summary>
    /// Holds the enum's numeric value, so renumbering ReferenceAction members changes what stored
    /// values mean.
    /// </summary>
    public int ReferenceAction { get; init; }

    public override int Discriminator => 2;

    internal static VariableAsCommandReferenceFromVariableStoreModel From(VariableAsCommandReferenceFromVariableSnapshot snapshot)
    {
        return new VariableAsCommandReferenceFromVariableStoreModel
        {
            ReferenceAction = (int)snapshot.Action,
            BindingVariableUniqueId = snapshot.BindingVariableUId,
            RemoteVariableModelUId = snapshot.RemoteVariableModelUId
        };
    }

    public VariableAsCommandReferenceFromVariableSnapshot CreateReferenceSnapshot()
    {
        return new VariableAsCommandReferenceFromVariableSnapshot(RemoteVariableModelUId, BindingVariableUniqueId,
            (ReferenceAction)Enum.ToObject(typeof(ReferenceAction), ReferenceAction));
    }
}
