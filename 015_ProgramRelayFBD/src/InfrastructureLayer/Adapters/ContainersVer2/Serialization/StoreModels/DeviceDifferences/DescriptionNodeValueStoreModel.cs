/*
 * Flat storable copy of one description node value. From copies the four snapshot fields into init
 * properties, and CreateDescriptionNodeValueSnapshot rebuilds a snapshot from them unchanged.
 */
using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences;

public class DescriptionNodeValueStoreModel
{
    public string Value { get; init; }

    public string PropertyName { get; init; }

    public int ParameterId { get; init; }

    public string Name { get; init; }

    internal static DescriptionNodeValueStoreModel From(DescriptionNodeValueSnapshot snapshot)
    {
        return new DescriptionNodeValueStoreModel
        {
            Value = snapshot.Value,
            PropertyName = snapshot.PropertyName,
            ParameterId = snapshot.ParameterId,
            Name = snapshot.Name
        };
    }

    public DescriptionNodeValueSnapshot CreateDescriptionNodeValueSnapshot()
    {
        // Value, PropertyName and Name are all strings, so a change of argument order here still
        // compiles but moves data between fields.
        return new DescriptionNodeValueSnapshot(Value, PropertyName, ParameterId, Name);
    }
}
