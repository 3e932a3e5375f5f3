/*
 * Declares one void Compile that takes a Generator and a compiled program network repository.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.ST;

public interface ICompileProgramService
{
    void Compile(Generator generator, ICompiledProgramNetworkRepository compiledFunctionRepo);
}
