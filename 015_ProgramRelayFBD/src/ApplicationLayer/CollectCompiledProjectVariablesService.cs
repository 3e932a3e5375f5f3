/*
 * Compiles a project into a throwaway in-memory stream and, while each element is compiled, adds
 * to the repository the non-virtual variables of that element which satisfy the given
 * specification. It returns the compiler's resulting program item.
 */
using Jalmenex.Compiling;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Events;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Events;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer
{
    internal sealed class CollectCompiledProjectVariablesService
    {
        public async Task<ProgramItem> Collect(BaseCompiler compiler, IVariableInfoRepository variableInfoRepository, ISpecification<BaseVariableInfo> belongingSpecification, CancellationToken token)
        {
            // The repository is emptied first, so it ends up holding only the variables found in
            // this run.
            variableInfoRepository.Clear();

            // While compilation runs, out-of-memory and device-incompatibility events raise a
            // CompilerException carrying the event message. The handlers are unregistered when
            // Collect finishes.
            using var eventToken = DomainEvents.RegisterHandler<OutOfMemoryEvent>(ev => throw new CompilerException(ev.Message)).Union(
                                   DomainEvents.RegisterHandler<ElementNotCompatibleWithDeviceEvent>(ev => throw new CompilerException(ev.Message, ev.Element)));
            using var memory = new MemoryStream();
            var extractService = new ExtractFromElementService();
            return await compiler.RunAsync(memory, element => 
            {
                foreach (var info in extractService.GetNonVirtualVariables(element as IVariableDescriptorContainer).Where(belongingSpecification.IsSatisfied))
                {
                    // A variable whose UniqueId is already stored is skipped, so the first
                    // occurrence is the one kept.
                    if (variableInfoRepository.GetByUniqueId(info.UniqueId) == null)
                        variableInfoRepository.Add(info);
                }
            }, token)
            .WithAggregatedExceptions();
        }
    }
}
