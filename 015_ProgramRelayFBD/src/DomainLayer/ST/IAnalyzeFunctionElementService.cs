/*
 * Declares analysis of an StFunctionElement into a ProgramCode using a compiled network
 * repository, plus a variant named as leaving the stack unchanged.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public interface IAnalyzeFunctionElementService
    {
        void Analize(StFunctionElement element, ProgramCode program, ICompiledProgramNetworkRepository compiledFunctionRepository);
        void AnalizeWithoutStackChanging(StFunctionElement element, ProgramCode program, ICompiledProgramNetworkRepository compiledFunctionRepo);
    }
}
