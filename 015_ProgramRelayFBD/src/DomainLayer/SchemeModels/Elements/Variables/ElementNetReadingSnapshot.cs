/*
 * Immutable state of a net-reading element: base snapshot, the identifier of its variable
 * description, an optional default value and the identifiers of connected elements.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;

public sealed class ElementNetReadingSnapshot
{
    public ElementSnapshot ElementSnapshot { get; }
    public Guid VariableInfoUId { get; }
    public object? DefaultValue { get; }
    public Guid[] ConnectedElements { get; }

    public ElementNetReadingSnapshot(ElementSnapshot elementSnapshot, Guid variableInfoUId,
        IEnumerable<Guid> connectedElements, object? defaultValue)
    {
        ElementSnapshot = elementSnapshot;
        VariableInfoUId = variableInfoUId;
        DefaultValue = defaultValue;
        // ToArray enumerates the sequence once into a new array, so later changes to the caller's
        // collection do not reach the snapshot.
        ConnectedElements = connectedElements.ToArray();
    }
}
