/*
 * Declares two contracts for version-2 containers: one builds a program's compiler files, and the
 * other describes a reference from outside to a variable that can be resolved to a link point.
 */
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Microsoft.Threading.Tasks;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using ProgramRelayFBD.DomainLayer.PluginFiles;
using ProgramRelayFBD.DomainLayer.Results;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public interface IBuildCompilerFilesService
    {
        /// <summary>
        /// The method is asynchronous, and every collaborator it needs is passed in as a parameter:
        /// the compiler, repositories, variable descriptors and program builder.
        /// </summary>
        Task BuildProgram(
            IContainersVer2BuilderFacade builderFacade,
            ProgramCode program, VariableDescriptionRepository variableDescriptionRepo,
            ContainersVer2Compiler compiler, System.Collections.Generic.IEnumerable<BaseVariableInfo> variableDescriptors,
            IContainerRepository containerRepository, IProgramBuilder programBuilder);
    }

    public interface IExternalReferenceToVariable
    {
        /// <summary>
        /// Действие, совершаемое со ссылкой
        /// </summary>
        Jalmenex.ProgrammableRelay.ReferenceAction ReferenceAction { get; }

        /// <summary>
        /// Resolving the link point takes a node-index lookup service and the container repository,
        /// both supplied by the caller on each call.
        /// </summary>
        LinkPoint GetLinkPoint(IFindNodeIndexService findNodeIndexService, IContainerRepository containerRepository);
    }
}
