/*
 * Builds an ST function block element against program code, using a repository of compiled program
 * networks.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.DomainLayer.ST;

public interface IBuildFunctionBlockElementService
{
    void Build(StFunctionBlockElement element, ProgramCode program, ICompiledProgramNetworkRepository compiledProgramNetworkRepo);
}
