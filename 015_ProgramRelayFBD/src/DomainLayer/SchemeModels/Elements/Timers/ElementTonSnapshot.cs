/*
 * Immutable state of a Ton timer element: block snapshot, one impulse time and its TimeScale.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers;

public sealed class ElementTonSnapshot(ElementBlockSnapshot elementBlockSnapshot, float impulseTime, TimeScale timeScale)
{
    public ElementBlockSnapshot ElementBlockSnapshot { get; } = elementBlockSnapshot;
    public float ImpulseTime { get; } = impulseTime;
    public TimeScale TimeScale { get; } = timeScale;
}
