/*
 * Converts a PID regulator element snapshot into a flat storable form and back. From copies the
 * nested PID settings through PidElementStoreModel.From, copies the float tuning values unchanged
 * and stores the output type as its integer value. CreateElementSnapshot rebuilds the nested
 * snapshot first, then turns the integer back into the enum.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Pid;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    public class PidRegElementStoreModel : BaseElementStoreModel
    {
        public required PidElementStoreModel PidElementStoreModel { get; init; }
        public required float PorogSpValue { get; init; }
        public required float TsmValue { get; init; }
        public required float TimpValue { get; init; }
        public required float YluftValue { get; init; }
        public required float Pv0 { get; init; }
        public required float Xn { get; init; }
        public required int OutputType { get; init; }

        public override int Discriminator => 31;

        internal static PidRegElementStoreModel From(PidRegElementSnapshot snapshot)
        {
            return new PidRegElementStoreModel()
            {
                PidElementStoreModel = PidElementStoreModel.From(snapshot.PidElementSnapshot),
                OutputType = (int)snapshot.OutputType,
                PorogSpValue = snapshot.PorogSpValue,
                TimpValue = snapshot.TimpValue,
                TsmValue = snapshot.TsmValue,
                YluftValue = snapshot.YluftValue,
                Pv0 = snapshot.Pv0,
                Xn = snapshot.Xn,
            };
        }

        public PidRegElementSnapshot CreateElementSnapshot()
        {
            // Arguments are positional and six of them are floats, so a swapped pair would still
            // compile; the order here must match the PidRegElementSnapshot constructor.
            // Enum.ToObject does not reject undefined numbers, so a stored 99 comes back as an
            // OutputType with that value instead of throwing.
            return new PidRegElementSnapshot(
                PidElementStoreModel.CreateElementSnapshot(),
                PorogSpValue,
                TsmValue,
                TimpValue,
                YluftValue,
                Pv0,
                Xn,
                (OutputType)Enum.ToObject(typeof(OutputType), OutputType));
        }
    }
}
