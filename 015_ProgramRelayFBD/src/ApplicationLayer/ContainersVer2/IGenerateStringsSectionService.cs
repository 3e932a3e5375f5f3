/*
 * Fills the strings section of a logic container descriptor, using the mapping-parameter and
 * string-index repositories passed in.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface IGenerateStringsSectionService
    {
        void Generate(ContainerDescriptor logicContainerDescriptor, IMappingParameterRepository parameterRepository, IStringIndexRepository stringIndexRepository);
    }
}
