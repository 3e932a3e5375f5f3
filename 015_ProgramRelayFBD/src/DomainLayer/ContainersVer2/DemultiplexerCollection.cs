/*
 * Maps ranges of global input variable indexes to demultiplexer elements, so that an address can
 * be resolved to the demultiplexer whose range covers it.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

internal sealed class DemultiplexerCollection
{
    private readonly List<(ValueRange<GlobalVariableIndex> inputVariableIndexRange, DemultiplexerElement demultiplexer)>
        _demultiplexerElements;

    public DemultiplexerCollection()
    {
        _demultiplexerElements = new List<(ValueRange<GlobalVariableIndex> inputVariableIndexRange, DemultiplexerElement demultiplexer)>();
    }

    public void Add(ValueRange<GlobalVariableIndex> inputVariableIndexRange, DemultiplexerElement demultiplexer)
    {
        // Only the new range's two endpoints are tested against stored ranges; if either falls
        // inside one, InvalidOperationException is thrown.
        if (_demultiplexerElements.Any(item =>
                item.inputVariableIndexRange.Contains(inputVariableIndexRange.MinValue) ||
                item.inputVariableIndexRange.Contains(inputVariableIndexRange.MaxValue)))
        {
            throw new InvalidOperationException();
        }

        _demultiplexerElements.Add((inputVariableIndexRange, demultiplexer));
    }

    public DemultiplexerElement GetDemultiplexerElement(GlobalVariableIndex address)
    {
        // The first matching entry wins; with no match, FirstOrDefault yields a default tuple and
        // the result is null.
        return _demultiplexerElements.FirstOrDefault(item => item.inputVariableIndexRange.Contains(address)).demultiplexer;
    }
}
