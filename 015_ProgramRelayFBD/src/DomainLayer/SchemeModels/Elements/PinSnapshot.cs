/*
 * Holds a fixed record of a pin: its identifier, its start and end points kept as four separate
 * float coordinates, a name and a VariableType. The constructor copies every argument as given,
 * with no check on the name, the identifier or the coordinates.
 */
using Jalmenex.ProgrammableRelay;
using System;

#nullable enable

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class PinSnapshot
    {
        public Guid UniqueId { get; }

        public float StartPointX { get; }

        public float StartPointY { get; }

        public float EndPointX { get; }

        public float EndPointY { get; }

        public string Name { get; }

        public VariableType Type { get; }

        public PinSnapshot(Guid uniqueId,
                           float startPointX,
                           float startPointY,
                           float endPointX,
                           float endPointY,
                           string name,
                           VariableType type)
        {
            UniqueId = uniqueId;
            StartPointX = startPointX;
            StartPointY = startPointY;
            EndPointX = endPointX;
            EndPointY = endPointY;
            Name = name;
            Type = type;
        }
    }
}
