/*
 * Produces extra building elements for one variable by asking each injected generator service and
 * joining their results. Analize checks for cancellation once, at call time, and then delegates. A
 * remote network variable throws NotSupportedException straight away. For any other variable the
 * generators run only when the returned sequence is enumerated, because SelectMany is deferred.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;

using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public sealed class AnalizeVariablesWithReferences : IAnalizeVariableService
    {
        private readonly List<IGenerateAdditionalLogicElementsService> _generateElementsServices;

        public AnalizeVariablesWithReferences(IEnumerable<IGenerateAdditionalLogicElementsService> generateElementsServices)
        {
            // Copies the injected sequence once, so later calls reuse the same services in the
            // same order.
            _generateElementsServices = generateElementsServices.ToList();
        }

        public IEnumerable<IBuildingElement> Analize(
            BaseVariableInfo variableInfo,
            ProgramCode program,
            DataCompiler data,
            CancellationToken cancellationToken,
            Action<Element> callback = null)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return GenerateAdditionalElements(variableInfo, data);
        }

        private IEnumerable<IBuildingElement> GenerateAdditionalElements(BaseVariableInfo variable, DataCompiler data)
        {
            if (variable is RemoteNetworkVariableInfo)
            {
                throw new NotSupportedException();
            }
            // Results are concatenated in service order, and no duplicates are removed.
            return _generateElementsServices.SelectMany(item => item.Generate(variable, data));
        }
    }
}
