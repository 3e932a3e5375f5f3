/*
 * Declares a factory that creates data-grid behaviors for the RAM, network and remote variable
 * pages.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Factories
{
    public interface IDataGridBehaviorFactory
    {
        DataGridBaseBehavior CreateRamVariablesPageBehavior();

        /// <summary>
        /// Of the three pages, only the network page takes storage descriptions as input.
        /// </summary>
        DataGridBaseBehavior CreateNetworkVariablesPageBehavior(
            IEnumerable<StorageDescription> storageDescriptions);

        DataGridBaseBehavior CreateRemoteVariablesPageBehavior();
    }
}
