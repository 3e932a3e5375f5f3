/*
 * Storable form of a parameter linked to a variable: its id, its optional minimum and maximum as
 * strings, and its path as a nested store model. The two methods convert in opposite directions
 * and delegate the path to ParameterPathStoreModel.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences;

public class ParameterThatLinkedWithVariableStoreModel
{
    public int ParameterUniqueId { get; init; }

    /// <summary>
    /// Null when the snapshot has no minimum; both conversions carry it through as null.
    /// </summary>
    public string? ParameterMinValue { get; init; }

    public string? ParameterMaxValue { get; init; }

    public ParameterPathStoreModel ParameterPathModel { get; init; }

    internal static ParameterThatLinkedWithVariableStoreModel From(ParameterThatLinkedWithVariableSnapshot snapshot)
    {
        return new ParameterThatLinkedWithVariableStoreModel
        {
            ParameterUniqueId = snapshot.ParameterUniqueId,
            ParameterMaxValue = snapshot.MaximumValue,
            ParameterMinValue = snapshot.MinimumValue,
            ParameterPathModel = ParameterPathStoreModel.From(snapshot.ParameterPath),
        };
    }

    public ParameterThatLinkedWithVariableSnapshot CreateParameterThatLinkedWithVariableSnapshot()
    {
        // Arguments go id, path, minimum, maximum. Both bounds are strings, so swapping them would
        // still compile.
        return new ParameterThatLinkedWithVariableSnapshot(ParameterUniqueId,
            ParameterPathModel.CreateParameterPathSnapshot(), ParameterMinValue, ParameterMaxValue);
    }
}
