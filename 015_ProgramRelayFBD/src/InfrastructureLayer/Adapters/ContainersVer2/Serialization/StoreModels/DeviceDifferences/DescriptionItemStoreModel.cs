/*
 * Converts a description item between its snapshot and a store model used for serialization. From
 * copies the container name and maps each node value through DescriptionNodeValueStoreModel.From.
 * CreateDifferenceSnapshot rebuilds the snapshot by wrapping each stored value's snapshot in a
 * DescriptionNodeValue, keeping the stored order.
 */
using Jalmenex.DeviceContainersVer2.ValueObjects;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences;

public class DescriptionItemStoreModel : BaseDeviceDifferencesStoreModel
{
    public override int Discriminator => 1;

    public string ContainerName { get; init; }
    public DescriptionNodeValueStoreModel[] ValueModels { get; init; }

    internal static DescriptionItemStoreModel From(DescriptionItemSnapshot snapshot)
    {
        return new DescriptionItemStoreModel
        {
            ContainerName = snapshot.ContainerName,
            ValueModels = snapshot.NodeValues.Select(DescriptionNodeValueStoreModel.From).ToArray()
        };
    }

    public DescriptionItemSnapshot CreateDifferenceSnapshot()
    {
        return new DescriptionItemSnapshot(ContainerName, ValueModels.Select(item => new DescriptionNodeValue(item.CreateDescriptionNodeValueSnapshot())));
    }
}
