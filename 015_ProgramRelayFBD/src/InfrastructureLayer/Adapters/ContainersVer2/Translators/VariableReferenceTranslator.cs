/*
 * Maps a visualization binding direction onto the relay's reference action, one to one for TwoWay,
 * Input and Output.
 */
using Jalmenex.ProgrammableRelay;
using System;
using VisualizationContext.Messages;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Translators;

public sealed class VariableReferenceTranslator {
    /// <summary>
    /// Any other direction value, such as an undefined integer cast to the enum, throws
    /// NotSupportedException instead of falling back to a default.
    /// </summary>
    internal static ReferenceAction FromVisualizationContext(VariableBindingDirection bindingDirection) {
        return (bindingDirection) switch
        {
            VariableBindingDirection.TwoWay => ReferenceAction.TwoWay,
            VariableBindingDirection.Input => ReferenceAction.Input,
            VariableBindingDirection.Output => ReferenceAction.Output,
            _ => throw new NotSupportedException(), 
        };
    }
}
