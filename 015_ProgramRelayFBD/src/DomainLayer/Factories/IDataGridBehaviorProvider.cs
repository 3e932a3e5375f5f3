/*
 * Supplies the grid behaviours for the RAM, network and remote variable pages. Every getter is
 * marked CanBeNull, so callers must handle a missing behaviour.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Annotations;

namespace ProgramRelayFBD.DomainLayer.Factories;

public interface IDataGridBehaviorProvider
{
    [CanBeNull]
    DataGridBaseBehavior GetRamVariablesPageBehavior();

    [CanBeNull]
    NetworkDataGridBaseBehavior GetNetworkVariablesPageBehavior(IEnumerable<StorageDescription> storageDescriptions);

    [CanBeNull]
    DataGridBaseBehavior GetRemoteVariablesPageBehavior();
}
