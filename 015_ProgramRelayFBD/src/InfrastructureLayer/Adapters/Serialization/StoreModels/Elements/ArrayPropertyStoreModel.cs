/*
 * Converts an array property snapshot to a storable form and back. From copies the name array and
 * maps each item snapshot through PropertyItemStoreModel.From, and CreateArrayPropertySnapshot
 * rebuilds the item snapshots in the same order.
 */
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{
    public class ArrayPropertyStoreModel
    {
        public string[] UniquePropertyNames { get; init; }
        public PropertyItemStoreModel[] PropertyItemModels { get; init; }

        internal static ArrayPropertyStoreModel From(ArrayPropertySnapshot snapshot)
        {
            return new ArrayPropertyStoreModel()
            {
                UniquePropertyNames = snapshot.UniquePropertyNames,
                PropertyItemModels = snapshot.PropertyItemSnapshots.Select(PropertyItemStoreModel.From)
                    .ToArray()
            };
        }

        public ArrayPropertySnapshot CreateArrayPropertySnapshot()
        {
            // The item sequence is handed over lazily, so each CreatePropertyItemSnapshot call
            // runs only when the snapshot enumerates it.
            return new ArrayPropertySnapshot(UniquePropertyNames,
                PropertyItemModels.Select(item => item.CreatePropertyItemSnapshot()));
        }
    }
}
