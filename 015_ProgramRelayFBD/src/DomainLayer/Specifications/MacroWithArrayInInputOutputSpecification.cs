/*
 * Specification satisfied when a macro, or any macro returned by its GetInternalMacroes, has an
 * input or output node of ARRAY type on its active layer.
 */
using System.Linq;
using DomainTemplates;
using ProgramRelayFBD.Macroes;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Specifications;

internal sealed class MacroWithArrayInInputOutputSpecification : ISpecification<Macro>
{
    public bool IsSatisfied(Macro macro)
    {
        return HasArrayInputOutputs(macro) || macro.GetInternalMacroes().Any(HasArrayInputOutputs);
    }

    private static bool HasArrayInputOutputs(Macro macro)
    {
        // The 'as' cast turns a property of any other type into null, and the property pattern
        // rejects null, so such nodes never count.
        var hasArrayInput = macro.ActiveLayer.Nodes.OfType<MacroInput>().Select(input => input.Property as MacroInput.PropertyMacroInput)
                     .Any(property => property is { TypeInput: VariableType.ARRAY });
        
        // Outputs are scanned only when no array input was found.
        return !hasArrayInput
               ? macro.ActiveLayer.Nodes.OfType<MacroOutput>().Select(output => output.Property as MacroOutput.PropertyMacroOutput)
                   .Any(property => property is { TypeOutput: VariableType.ARRAY })
               : true;
    }
}
