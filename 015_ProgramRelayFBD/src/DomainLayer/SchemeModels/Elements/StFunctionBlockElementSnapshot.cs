using ProgramRelayFBD.DomainLayer.ElementBuilders;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

/// <summary>
/// Immutable snapshot of an ST function block instance; FunctionBlockUId and LastModificationId
/// identify the block and its interface state when the snapshot was taken.
/// </summary>
public sealed class StFunctionBlockElementSnapshot(
    ElementBlockSnapshot elementBlockSnapshot,
    Guid functionBlockUId,
    Guid lastModificationId,
    FunctionalBlocksDirectorSnapshot functionalBlocksDirectorSnapshot,
    string name)
{
    public ElementBlockSnapshot ElementBlockSnapshot { get; } = elementBlockSnapshot;
    public Guid FunctionBlockUId { get; } = functionBlockUId;
    public Guid LastModificationId { get; } = lastModificationId;
    public FunctionalBlocksDirectorSnapshot FunctionalBlocksDirectorSnapshot { get; } = functionalBlocksDirectorSnapshot;
    public string Name { get; } = name;
}
