/*
 * Sizes a multiplexer variable from its output count in whole bytes: 12 outputs need 2 bytes,
 * which gives ValUInt16.
 */
using System;
using ProgramRelayFBD.DomainLayer.Entities.Elements;

namespace ProgramRelayFBD.DomainLayer.SchemeModels;
public sealed class MultiplexerFactory : BaseMultiplexerFactory
{
    internal MultiplexerElement CreateFromOutputCount(int outputCount)
    {
        int variableByteSize = (int)Math.Ceiling(outputCount / 8.0);
        return new MultiplexerElement(GetVariableTypeBySize(variableByteSize));
    }
}
