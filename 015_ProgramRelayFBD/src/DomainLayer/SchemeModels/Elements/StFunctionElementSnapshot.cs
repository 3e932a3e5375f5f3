/*
 * Immutable capture of an ST function element: its block snapshot, the function identifier, a
 * modification identifier, the functional-blocks director snapshot and the name, all set once
 * through the primary constructor.
 */
using ProgramRelayFBD.DomainLayer.ElementBuilders;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

public sealed class StFunctionElementSnapshot(
    ElementBlockSnapshot elementBlockSnapshot,
    Guid functionUId,
    Guid lastModificationId,
    FunctionalBlocksDirectorSnapshot functionalBlocksDirectorSnapshot,
    string name)
{
    public ElementBlockSnapshot ElementBlockSnapshot { get; } = elementBlockSnapshot;
    public Guid FunctionUId { get; } = functionUId;
    public Guid LastModificationId { get; } = lastModificationId;
    public FunctionalBlocksDirectorSnapshot FunctionalBlocksDirectorSnapshot { get; } = functionalBlocksDirectorSnapshot;
    public string Name { get; } = name;
}
