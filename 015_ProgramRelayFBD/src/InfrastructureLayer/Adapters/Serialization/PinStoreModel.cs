/*
 * Converts pin snapshots to and from a flat serializable record of coordinates, name and integer
 * type code; From and CreatePinSnapshot carry the same seven values in opposite directions.
 */
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization
{
    public class PinStoreModel
    {
        public Guid UniqueId { get; init; }
        public float StartPointX { get; init; }
        public float StartPointY { get; init; }
        public float EndPointX { get; init; }
        public float EndPointY { get; init; }
        public string? Name { get; init; }
        /// <summary>
        /// Stores the VariableType as its underlying int, so saved data depends on the enum's
        /// numeric values, not its member names.
        /// </summary>
        public int Type { get; init; }

        internal static PinStoreModel From(PinSnapshot snapshot)
        {
            return new PinStoreModel
            {
                UniqueId = snapshot.UniqueId,
                Name = snapshot.Name!,
                StartPointX = snapshot.StartPointX,
                StartPointY = snapshot.StartPointY,
                EndPointX = snapshot.EndPointX,
                EndPointY = snapshot.EndPointY,
                Type = (int)snapshot.Type,
            };
        }

        public PinSnapshot CreatePinSnapshot()
        {
            // Enum.ToObject does not check that Type is a defined member, so an unknown code
            // yields an unnamed VariableType value rather than an exception.
            return new PinSnapshot(
                UniqueId,
                StartPointX,
                StartPointY,
                EndPointX,
                EndPointY,
                Name,
                (VariableType)Enum.ToObject(typeof(VariableType), Type));
        }
    }
}
