/*
 * Maps a network variable's declared type to the type used at compile time. Any is rejected with a
 * CompilerException, Uint becomes Dword, and every other type passes through unchanged.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors
{
    internal sealed class DetermineVariableTypeService
    {
        internal VariableType DetermineByNetworkVariable(NetworkVariableInfo variableInfo) =>
            DetermineByNetworkVariableType(variableInfo.TypeVariable);

        private static VariableType DetermineByNetworkVariableType(VariableType variableType) => variableType switch
        {
            VariableType.Any => throw new CompilerException(Resources.String645),
            VariableType.Uint => VariableType.Dword,
            _ => variableType,
        };
    }
}
