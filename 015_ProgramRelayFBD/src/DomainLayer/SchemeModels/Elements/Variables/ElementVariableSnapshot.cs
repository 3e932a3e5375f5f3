/*
 * Immutable state of a variable element: base snapshot, the identifier of its variable
 * description, connected element identifiers and a version number.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;

public sealed class ElementVariableSnapshot
{
    public ElementSnapshot ElementSnapshot { get; }
    public Guid VariableInfoUId { get; }
    public Guid[] ConnectedElements { get; }
    public uint Version { get; }

    public ElementVariableSnapshot(ElementSnapshot elementSnapshot, Guid variableInfoUId,
        IEnumerable<Guid> connectedElements, uint version)
    {
        ElementSnapshot = elementSnapshot;
        VariableInfoUId = variableInfoUId;
        Version = version;
        // The connected identifiers are copied into a new array here, so the snapshot keeps them
        // as they were at construction.
        ConnectedElements = connectedElements.ToArray();
    }
}
