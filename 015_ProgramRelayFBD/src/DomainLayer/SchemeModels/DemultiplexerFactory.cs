/*
 * Sizes a demultiplexer input variable from the width of its global index range. The range is
 * inclusive, so indices 0..9 give 10 bits, which round up to 2 bytes and ValUInt16.
 */
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.DomainLayer.SchemeModels;
public sealed class DemultiplexerFactory : BaseMultiplexerFactory
{
    internal DemultiplexerElement CreateFromInputVariableIndexRange(ValueRange<Jalmenex.ProgrammableRelay.GlobalVariableIndex> inputIndexRange)
    {
        int variableByteSize = (int)Math.Ceiling((inputIndexRange.MaxValue - inputIndexRange.MinValue + 1) / 8.0);
        return new DemultiplexerElement(inputIndexRange, GetVariableTypeBySize(variableByteSize));
    }
}
