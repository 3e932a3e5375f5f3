/*
 * Builds an ST function element against program code and a compiled-network repository.
 * AnalyzeWithoutStackChanging takes the same inputs and analyses the element without changing the
 * stack.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.DomainLayer.ST;

public interface IBuildFunctionElementService
{
    void Build(StFunctionElement element, ProgramCode program, ICompiledProgramNetworkRepository compiledFunctionRepository);

    void AnalyzeWithoutStackChanging(StFunctionElement element, ProgramCode program, ICompiledProgramNetworkRepository compiledFunctionRepo);
}
