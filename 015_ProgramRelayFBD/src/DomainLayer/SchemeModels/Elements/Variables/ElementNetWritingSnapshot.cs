/*
 * Immutable state of a net-writing element: base snapshot, the identifier of its variable
 * description, its StoreMode and a float tolerance.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;

public sealed class ElementNetWritingSnapshot(
    ElementSnapshot elementSnapshot,
    Guid variableInfoUId,
    StoreMode storeMode,
    float tolerance)
{
    public ElementSnapshot ElementSnapshot { get; } = elementSnapshot;
    public Guid VariableInfoUId { get; } = variableInfoUId;
    public StoreMode StoreMode { get; } = storeMode;
    public float Tolerance { get; } = tolerance;
}
