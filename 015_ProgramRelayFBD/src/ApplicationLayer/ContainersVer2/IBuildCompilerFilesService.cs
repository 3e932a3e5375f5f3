/*
 * Asynchronously builds compiler files for a program. Every collaborator is passed in on each
 * call: compiler, container and descriptor repositories, program builder and consistency setup.
 */
using System.Threading.Tasks;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface IBuildCompilerFilesService
    {
        Task BuildProgram(IContainersVer2BuilderFacade builderFacade, ProgramCode program,
            ICompiler compiler, IContainerRepository containerRepository, IProgramBuilder programBuilder, ISetupConsistenceData consistencyService, IParameterDescriptorRepository parameterDescriptorRepo);
    }
}
