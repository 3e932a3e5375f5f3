/*
 * Holds two required integer lists, Start and End, which the store models use wherever they record
 * array ranges.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

public sealed class ArrayRangesStoreModel
{
    public required IReadOnlyList<int> Start { get; init; }
    public required IReadOnlyList<int> End { get; init; }
}
