/*
 * One link in a chain of variable analyzers. For a variable, it yields every element that the
 * generation services produce, in list order, and then everything the next analyzer yields, if one
 * was given. Analize is an iterator, so none of its code, including the cancellation check, runs
 * until the caller starts enumerating.
 */
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public sealed class AnalizeVariablesWithReferences : IAnalizeVariableService
    {
        private readonly IAnalizeVariableService _next;
        private readonly List<IGenerateAdditionalLogicElementsService> _generateElementsServices;

        public AnalizeVariablesWithReferences(
            IEnumerable<IGenerateAdditionalLogicElementsService> generateElementsServices,
            IAnalizeVariableService next = null)
        {
            // The services are copied into a list at construction.
            _generateElementsServices = generateElementsServices.ToList();
            _next = next;
        }

        public IEnumerable<IBuildingElement> Analize(BaseVariableInfo variableInfo, ProgramCode program, DataCompiler data, CancellationToken cancellationToken)
        {
            // Cancellation is checked once per enumeration, before generation starts. The
            // generation services receive no token; only the next analyzer is given it.
            cancellationToken.ThrowIfCancellationRequested();

            foreach (var element in GenerateAdditionalElements(variableInfo, data))
            {
                yield return element;
            }

            if (_next is null)
            {
                yield break;
            }

            foreach (var element in _next.Analize(variableInfo, program, data, cancellationToken))
            {
                yield return element;
            }
        }

        private IEnumerable<IBuildingElement> GenerateAdditionalElements(BaseVariableInfo variable, DataCompiler data)
        {
            // Each service's output is flattened into one sequence, in the order of the services.
            return _generateElementsServices.SelectMany(item => item.Generate(variable, data));
        }
    }
}
