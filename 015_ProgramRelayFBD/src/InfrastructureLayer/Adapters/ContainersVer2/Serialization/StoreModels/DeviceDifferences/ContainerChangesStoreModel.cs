/*
 * Converts a container's recorded changes between the domain snapshot and a storable form. That
 * form holds the container name and one value model per node value, and the class also converts
 * back.
 */
using System.Linq;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences;

public class ContainerChangesStoreModel : BaseDeviceDifferencesStoreModel
{
    public string ContainerName { get; init; }

    public DescriptionNodeValueStoreModel[] ValueModels { get; init; }

    /// <summary>
    /// Fixed kind number for this record among the device-difference store models.
    /// </summary>
    public override int Discriminator => 1;

    internal static ContainerChangesStoreModel From(ContainerChangesSnapshot snapshot)
    {
        return new ContainerChangesStoreModel
        {
            ContainerName = snapshot.ContainerName,
            ValueModels = snapshot.NodeValues.Select(item => DescriptionNodeValueStoreModel.From(item.CreateSnapshot())).ToArray(),
        };
    }

    public ContainerChangesSnapshot CreateDifferenceSnapshot()
    {
        return new ContainerChangesSnapshot(ContainerName,
            ValueModels.Select(item =>
                new DescriptionNodeValue(item.CreateDescriptionNodeValueSnapshot())));
    }
}
