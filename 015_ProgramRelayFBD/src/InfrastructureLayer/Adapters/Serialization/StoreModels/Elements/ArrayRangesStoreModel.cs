/*
 * Plain data holder for array bounds as two integer lists, Start and End, with no checks.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{
    public sealed class ArrayRangesStoreModel
    {
        public IReadOnlyList<int> Start { get; init; }
        public IReadOnlyList<int> End { get; init; }
    }
}
