/*
 * Converts an off-delay-style timer element (Tof) between its domain snapshot and a serializable
 * store model. From copies the timer settings and delegates the block part to
 * ElementBlockStoreModel, while CreateElementSnapshot reverses that path.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;
using ProgramRelayFBD.DomainLayer.SchemeModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    public class ElementTofStoreModel : BaseElementStoreModel
    {
        /// <summary>
        /// Fixed tag 10. The sibling timer models use 11 (Tp) and 12 (Ton), so each of them stays
        /// distinct.
        /// </summary>
        public override int Discriminator => 10;
        public ElementBlockStoreModel ElementBlockModel { get; init; }
        public float ImpulseTime { get; init; }
        public TimeScale TimeScale { get; init; }

        public static ElementTofStoreModel From (ElementTofSnapshot snapshot)
        {
            ElementTofStoreModel model = new()
            {
                ElementBlockModel = ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
                ImpulseTime = snapshot.ImpulseTime,
                TimeScale = snapshot.TimeScale
            };

            return model;
        }

        internal ElementTofSnapshot CreateElementSnapshot()
        {
            // The block snapshot is rebuilt first. If ElementBlockModel is null, this throws
            // before any snapshot is created.
            return new ElementTofSnapshot(
                ElementBlockModel.CreateElementSnapshot(),
                ImpulseTime,
                TimeScale);
        }
    }
}
