/*
 * Flat storable form of a variable catalog section: the parent is kept only as its id, and the
 * contained variables as an array of ids.
 */
using System;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables;

public sealed class VariableCatalogSectionStoreModel
{
    #region Properties

    public Guid UniqueId { get; init; }

    /// <summary>
    /// Null for a section that has no parent.
    /// </summary>
    public Guid? ParentUniqueId { get; init; }

    public VariableMetaType VariableMetaType { get; init; }

    public Guid? DeviceId { get; init; }

    public string? Name { get; init; }

    public Guid[]? VariableIds { get; init; }

    #endregion
}
