/*
 * Immutable state of a blink timer element: its block snapshot plus separate on and off times,
 * each with its own TimeScale.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers;

public sealed class ElementBlinkSnapshot(
    ElementBlockSnapshot elementSnapshot,
    float timeOn,
    TimeScale timeOnScale,
    float timeOff,
    TimeScale timeOffScale)
{
    public ElementBlockSnapshot ElementBlockSnapshot { get; } = elementSnapshot;
    public float TimeOn { get; } = timeOn;
    public TimeScale TimeOnScale { get; } = timeOnScale;
    public float TimeOff { get; } = timeOff;
    public TimeScale TimeOffScale { get; } = timeOffScale;
}
