/*
 * Immutable state of a variable-store element: base snapshot, the identifier of its variable
 * description, its StoreMode, a float tolerance and a version number.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;

public sealed class ElementVarStoreSnapshot(
    ElementSnapshot elementSnapshot,
    Guid variableInfoUId,
    StoreMode storeMode,
    float tolerance,
    uint version)
{
    public ElementSnapshot ElementSnapshot { get; } = elementSnapshot;
    public Guid VariableInfoUId { get; } = variableInfoUId;
    public StoreMode StoreMode { get; } = storeMode;
    public float Tolerance { get; } = tolerance;
    public uint Version { get; } = version;
}
