/*
 * Writes a program asynchronously, given the BaseCompiler to use and an IProgrammingView.
 */
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IWriteCurrentProgramService
{
    Task WriteProgramAsync(BaseCompiler compiler, IProgrammingView view);
}
