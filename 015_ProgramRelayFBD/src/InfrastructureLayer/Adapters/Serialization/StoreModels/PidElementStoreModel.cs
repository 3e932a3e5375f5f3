/*
 * Converts a PID controller element between its domain snapshot and a serializable store model.
 * The gains and power limits are copied as floats, the block part goes through the element block
 * store model, and the PidMode enum is stored as an integer.
 */
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Данные элемента PID-регулятора
    /// </summary>
    public class PidElementStoreModel : BaseElementStoreModel
    {
        /// <summary>
        /// Fixed tag 30 for PID elements.
        /// </summary>
        public override int Discriminator => 30;
        public ElementBlockStoreModel ElementBlockStoreModel { get; init; }
        public float KpValue { get; init; }
        public float KiValue { get; init; }
        public float KdValue { get; init; }
        public float PowerValue { get; init; }
        public float PowerMin { get; init; }
        public float PowerMax { get; init; }
        /// <summary>
        /// Holds the PidMode value as its underlying integer, so the stored form does not depend on
        /// enum member names.
        /// </summary>
        public int Mode { get; init; }

        internal static PidElementStoreModel From(PidElementSnapshot snapshot)
        {
            // The property is named like the type, so the type is reached through its
            // namespace-qualified name rather than this property.
            return new PidElementStoreModel()
            {
                ElementBlockStoreModel = InfrastructureLayer.Adapters.Serialization.ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
                KpValue = snapshot.KpValue,
                KiValue = snapshot.KiValue,
                KdValue = snapshot.KdValue,
                PowerValue = snapshot.PowerValue,
                PowerMin = snapshot.PowerMin,
                PowerMax = snapshot.PowerMax,
                Mode = (int)snapshot.Mode
            };
        }

        public PidElementSnapshot CreateElementSnapshot()
        {
            // Enum.ToObject performs no range check. A stored Mode that matches no PidMode member
            // becomes that raw value instead of being rejected.
            return new PidElementSnapshot(
                ElementBlockStoreModel.CreateElementSnapshot(),
                KpValue,
                KiValue,
                KdValue,
                PowerValue,
                PowerMin,
                PowerMax,
                (PidMode)Enum.ToObject(typeof(PidMode), Mode));
        }
    }
}
