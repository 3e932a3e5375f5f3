/*
 * Immutable pair of a base output snapshot and the full output name, which
 * `MacroOutput.FromSnapshot` restores.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.Macroes;

public sealed class MacroOutputSnapshot
{
    public ElementOutputSnapshot ElementOutputSnapshot { get; }

    public string OutputName { get; }

    public MacroOutputSnapshot(ElementOutputSnapshot elementOutputSnapshot, string outputName)
    {
        ElementOutputSnapshot = elementOutputSnapshot;
        OutputName = outputName;
    }
}
