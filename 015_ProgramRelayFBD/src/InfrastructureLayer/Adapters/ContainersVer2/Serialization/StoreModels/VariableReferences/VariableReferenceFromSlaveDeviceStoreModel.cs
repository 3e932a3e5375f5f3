/*
 * Storable form of VariableReferenceFromSlaveDeviceSnapshot, with conversions in both directions.
 * It holds the slave device model id, the inherited binding variable id and the reference action
 * as an int.
 */
using System;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences;

public class VariableReferenceFromSlaveDeviceStoreModel : BaseExternalVariableReferenceStoreModel
{
    public Guid SlaveDeviceModelUId { get; init; }

    /// <summary>
    /// Stores the action's numeric value. From casts it to int, and CreateReferenceSnapshot turns
    /// it back with Enum.ToObject, which also accepts values outside the defined members.
    /// </summary>
    public int ReferenceAction { get; init; }

    public override int Discriminator => 3;

    internal static VariableReferenceFromSlaveDeviceStoreModel From(
        VariableReferenceFromSlaveDeviceSnapshot snapshot)
    {
        return new VariableReferenceFromSlaveDeviceStoreModel
        {
            ReferenceAction = (int)snapshot.Action,
            BindingVariableUniqueId = snapshot.BindingVariableUId,
            SlaveDeviceModelUId = snapshot.SlaveDeviceModelUId
        };
    }

    public VariableReferenceFromSlaveDeviceSnapshot CreateReferenceSnapshot()
    {
        return new VariableReferenceFromSlaveDeviceSnapshot(SlaveDeviceModelUId,
            BindingVariableUniqueId, (ReferenceAction)Enum.ToObject(typeof(ReferenceAction), ReferenceAction));
    }
}
