/*
 * Lets an implementer look up its Variable within a given ProgramCode.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    internal interface IVariableReference
    {
        Variable GetVariable(ProgramCode program);
    }
}
