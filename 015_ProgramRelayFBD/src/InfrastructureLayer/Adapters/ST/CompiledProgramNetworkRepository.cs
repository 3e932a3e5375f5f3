/*
 * Keeps compiled program networks in memory, keyed by each network's code element id. Nothing
 * outlives the instance.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
    public sealed class CompiledProgramNetworkRepository : ICompiledProgramNetworkRepository
    {
        private readonly Dictionary<Guid, CompiledProgramNetwork> _networks = new Dictionary<Guid, CompiledProgramNetwork>();

        public CompiledProgramNetwork LoadByCalledProgramElement(Guid calledProgramElementId)
        {
            // Returns null, not an exception, when no network was stored for the id.
            return _networks.TryGetValue(calledProgramElementId, out var network) ? network : null;
        }

        public void Store(CompiledProgramNetwork network)
        {
            // Overwrites any earlier network with the same id instead of throwing, so later
            // lookups get the newest one.
            _networks[network.CodeElementUniqueId] = network;
        }

        public bool Contains(Guid calledProgramElementId)
        {
            return _networks.ContainsKey(calledProgramElementId);
        }
    }
}
