/*
 * Immutable capture of a constant element: base element snapshot, its untyped value and a version
 * number.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;

public sealed class ElementConstantSnapshot(ElementSnapshot elementSnapshot, object value, uint version)
{
    public ElementSnapshot ElementSnapshot { get; } = elementSnapshot;
    public object Value { get; } = value;
    public uint Version { get; } = version;
}
