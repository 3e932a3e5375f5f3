/*
 * Storable form of VariableReferenceFromContainerSnapshotVer2. It holds the device instance id,
 * the inherited binding variable id, the parameter type size, the reference action as an int, and
 * the linked parameter as a nested store model. From flattens a snapshot, and
 * CreateVariableReferenceFromContainerSnapshot rebuilds one, delegating the parameter to its own
 * store model.
 */
using System;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences;

public class VariableReferenceFromContainerStoreModel : BaseExternalVariableReferenceStoreModel
{
    public Guid DeviceInstanceId { get; init; }

    public int ReferenceAction { get; init; }

    public int ParameterTypeSize { get; init; }

    public ParameterThatLinkedWithVariableStoreModel ParameterThatLinkedWithVariableModel { get; init; }

    /// <summary>
    /// Kind number 1 among the shown reference store models; the command reference uses 2 and the
    /// slave-device reference uses 3.
    /// </summary>
    public override int Discriminator => 1;

    internal static VariableReferenceFromContainerStoreModel From(VariableReferenceFromContainerSnapshotVer2 snapshot)
    {
        return new VariableReferenceFromContainerStoreModel
        {
            DeviceInstanceId = snapshot.DeviceInstanceId,
            ReferenceAction = (int)snapshot.ReferenceAction,
            BindingVariableUniqueId = snapshot.BindingVariableUniqueId,
            ParameterTypeSize = snapshot.ParameterTypeSize,
            ParameterThatLinkedWithVariableModel =
                ParameterThatLinkedWithVariableStoreModel.From(snapshot.ParameterSnapshot)
        };
    }

    public VariableReferenceFromContainerSnapshotVer2 CreateVariableReferenceFromContainerSnapshot()
    {
        return new VariableReferenceFromContainerSnapshotVer2(DeviceInstanceId, BindingVariableUniqueId,
            ParameterTypeSize, (ReferenceAction)Enum.ToObject(typeof(ReferenceAction), ReferenceAction),
            ParameterThatLinkedWithVariableModel.CreateParameterThatLinkedWithVariableSnapshot());
    }
}
