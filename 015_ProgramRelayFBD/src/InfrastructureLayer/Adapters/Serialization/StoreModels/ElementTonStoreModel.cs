/*
 * Converts a Ton timer element between its domain snapshot and a serializable store model. From
 * copies ImpulseTime and TimeScale and converts the block through ElementBlockStoreModel, and
 * CreateElementSnapshot reverses that path with the same three values.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;
using ProgramRelayFBD.DomainLayer.SchemeModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    public class ElementTonStoreModel : BaseElementStoreModel
    {
        /// <summary>
        /// Fixed tag 12. Tof uses 10 and Tp uses 11, so the three timer models keep different
        /// values.
        /// </summary>
        public override int Discriminator => 12;
        public ElementBlockStoreModel ElementBlockModel { get; init; }
        public float ImpulseTime { get; init; }
        public TimeScale TimeScale { get; init; }

        public static ElementTonStoreModel From(ElementTonSnapshot snapshot)
        {
            ElementTonStoreModel model = new()
            {
                ElementBlockModel = ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
                ImpulseTime = snapshot.ImpulseTime,
                TimeScale = snapshot.TimeScale
            };

            return model;
        }

        internal ElementTonSnapshot CreateElementSnapshot()
        {
            // The nested block model must be non-null. Its CreateElementSnapshot call runs before
            // the constructor.
            return new ElementTonSnapshot(
                ElementBlockModel.CreateElementSnapshot(),
                ImpulseTime,
                TimeScale);
        }
    }
}
