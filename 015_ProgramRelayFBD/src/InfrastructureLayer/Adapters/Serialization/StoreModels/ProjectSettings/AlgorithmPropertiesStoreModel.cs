/*
 * Flat, serializable copy of the algorithm's name, group, number and version. From copies the four
 * strings out of an AlgorithmPropertiesSnapshot, and CreateAlgorithmPropertiesSnapshot builds a
 * new snapshot from them unchanged, nulls included.
 */
using ProgramRelayFBD.DomainLayer.Entities;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

public class AlgorithmPropertiesStoreModel : BaseProjectSettingStoreModel
{
    #region Properties

    public string? Name { get; init; }

    public string? Group { get; init; }

    public string? Number { get; init; }

    public string? Version { get; init; }

    #endregion

    #region BaseProjectSettingStoreModel members

    /// <summary>
    /// Fixed tag for this setting kind; among the setting models shown, 2, 7 and 10 are taken.
    /// </summary>
    public override int Discriminator => 7;

    #endregion
    
    internal static AlgorithmPropertiesStoreModel From(AlgorithmPropertiesSnapshot snapshot)
    {
        return new AlgorithmPropertiesStoreModel
        {
            Name = snapshot.Name,
            Group = snapshot.Group,
            Number = snapshot.Number,
            Version = snapshot.Version
        };
    }

   public AlgorithmPropertiesSnapshot CreateAlgorithmPropertiesSnapshot()
    {
        return new AlgorithmPropertiesSnapshot(Name, Group, Number, Version);
    }
}
