/*
 * For each variable the specification accepts, creates an ElementThatContainsUnusedVariables,
 * appends it to the end of the compiler data and yields it. It then hands the same variable to the
 * next service in the chain and yields whatever that service produces, so the callers see one flat
 * sequence.
 */
using System.Collections.Generic;
using System.Threading;
using DomainTemplates;
using Nevron.Diagram;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer;

public sealed class AnalizeVariablesWithExternalReferencesOnly : IAnalizeVariableService
{
    private readonly IAnalizeVariableService _next;
    private readonly ISpecification<BaseVariableInfo> _specification;

    /// <summary>
    /// Leaving next at its default of null makes this the last link, and Analize then stops after
    /// its own check.
    /// </summary>
    public AnalizeVariablesWithExternalReferencesOnly(ISpecification<BaseVariableInfo> nonCompiledSpecification,
        IAnalizeVariableService next = default)
    {
        _specification = nonCompiledSpecification;
        _next = next;
    }

    public IEnumerable<IBuildingElement> Analize(BaseVariableInfo variableInfo, ProgramCode program,
        DataCompiler data, CancellationToken cancellationToken)
    {
        // The method is an iterator, so neither this check nor the append below runs until the
        // caller enumerates the result.
        if (_specification.IsSatisfied(variableInfo))
        {
            cancellationToken.ThrowIfCancellationRequested();
            var newElement = new ElementThatContainsUnusedVariables(variableInfo);
            data.AddElementToProgramEnd(newElement);
            yield return newElement;
        }

        if (_next == null)
            yield break;
        foreach (var analizeVariableService in _next?.Analize(variableInfo, program, data, cancellationToken))
        {
            yield return analizeVariableService;
        }
    }
}
