/*
 * Domain event that pairs an instruction number with the shape value of a loaded function block
 * output pin; both values are stored unchecked.
 */
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.Simulation;

namespace ProgramRelayFBD.DomainLayer.ST.Events;

public sealed class FunctionBlockOutputLoadedEvent : DomainEvent
{
    public long InstructionNumber { get; }
    public ShapeValue PinShape { get; }

    public FunctionBlockOutputLoadedEvent(long instructionNumber, ShapeValue pinShape)
    {
        InstructionNumber = instructionNumber;
        PinShape = pinShape;
    }
}
