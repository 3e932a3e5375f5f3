/*
 * Provides grid behaviours for the RAM, network and remote variable pages through one shared
 * instance. The RAM and remote pages get the same DataGridDefaultBehavior singleton, while the
 * network page gets a new behaviour built over the given storage descriptions on each call.
 */
namespace ProgramRelayFBD.DomainLayer.Factories
{
    using System.Collections.Generic;
    using Jalmenex.ProgrammableRelay;

    /// <summary>
    /// Grid behaviours that show every variable: no type filter on any page.
    /// </summary>
    internal sealed class DefaultDataGridBehaviorFactory : IDataGridBehaviorProvider
    {
        public static DefaultDataGridBehaviorFactory Instance { get; } = new DefaultDataGridBehaviorFactory();

        /// <summary>
        /// The private constructor leaves Instance as the only way to reach this factory.
        /// </summary>
        private DefaultDataGridBehaviorFactory()
        {
        }

        public DataGridBaseBehavior GetRamVariablesPageBehavior() => DataGridDefaultBehavior.Instance;

        public NetworkDataGridBaseBehavior GetNetworkVariablesPageBehavior(IEnumerable<StorageDescription> storageDescriptions) =>
            new NetworkDataGridDefaultBehavior(storageDescriptions);

        public DataGridBaseBehavior GetRemoteVariablesPageBehavior() => DataGridDefaultBehavior.Instance;
    }
}
