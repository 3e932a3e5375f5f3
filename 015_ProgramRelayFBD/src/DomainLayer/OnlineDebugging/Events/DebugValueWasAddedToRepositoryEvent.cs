/*
 * Domain event holding one ShapeValue pin shape, stored as passed with no null check.
 */
using ProgramRelayFBD.DomainLayer.Simulation;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging.Events
{
    public sealed class DebugValueWasAddedToRepositoryEvent : DomainTemplates.DomainEvent
    {
        public ShapeValue PinShape { get; }

        public DebugValueWasAddedToRepositoryEvent(ShapeValue pinShape)
        {
            PinShape = pinShape;
        }
    }
}
