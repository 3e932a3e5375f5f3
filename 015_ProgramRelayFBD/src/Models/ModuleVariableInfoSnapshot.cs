/*
 * Immutable record of one extension-module variable: the module's identifier, the variable's index
 * and its data type, all fixed at construction.
 */
using System;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Models
{
    public sealed class ModuleVariableInfoSnapshot
    {
        public Guid ExtensionModuleUId { get; }
        public int VariableIndex { get; }
        public VariableType DataType { get; }

        public ModuleVariableInfoSnapshot(int inputVariableIndex, VariableType variableType, Guid extensionModuleUId)
        {
            ExtensionModuleUId = extensionModuleUId;
            VariableIndex = inputVariableIndex;
            DataType = variableType;
        }
    }
}
