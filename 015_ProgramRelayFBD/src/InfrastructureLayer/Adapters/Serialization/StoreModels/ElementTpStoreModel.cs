/*
 * Converts a Tp timer element between its domain snapshot and a serializable store model. It
 * copies the timer fields directly and converts the block part through ElementBlockStoreModel in
 * both directions, so the two conversions round-trip the same three values.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;
using ProgramRelayFBD.DomainLayer.SchemeModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    public class ElementTpStoreModel : BaseElementStoreModel
    {
        /// <summary>
        /// Fixed tag 11, which sits between Tof (10) and Ton (12) among the timer store models.
        /// </summary>
        public override int Discriminator => 11;
        public ElementBlockStoreModel ElementBlockModel { get; init; }
        public float ImpulseTime { get; init; }
        public TimeScale TimeScale { get; init; }

        public static ElementTpStoreModel From(ElementTpSnapshot snapshot)
        {
            ElementTpStoreModel model = new()
            {
                ElementBlockModel = ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
                ImpulseTime = snapshot.ImpulseTime,
                TimeScale = snapshot.TimeScale
            };

            return model;
        }

        internal ElementTpSnapshot CreateElementSnapshot()
        {
            // ImpulseTime and TimeScale are passed back unchanged. Only the block needs its own
            // conversion, and it fails if ElementBlockModel is null.
            return new ElementTpSnapshot(
                ElementBlockModel.CreateElementSnapshot(),
                ImpulseTime,
                TimeScale);
        }
    }
}
