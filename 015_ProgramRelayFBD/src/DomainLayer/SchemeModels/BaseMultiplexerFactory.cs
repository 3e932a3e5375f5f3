/*
 * Maps a byte count, which the multiplexer factories derive from bit counts, to a variable type.
 * Three and four bytes share one type.
 */
using System;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.SchemeModels;
public abstract class BaseMultiplexerFactory
{
    protected static VariableType GetVariableTypeBySize(int size)
    {
        switch (size)
        {
            case 3:
            case 4:
                return VariableType.ValInt;
            case 2:
                return VariableType.ValUInt16;
            case 1:
                return VariableType.ValUInt8;
            case 0:
                return VariableType.NotAssigned;
            default:
                // Five or more bytes, or a negative count, are unsupported: 33 bits round up to 5
                // bytes and land here.
                throw new NotSupportedException();
        }
    }
}
