/*
 * Stateless singleton that recognises a container description by its Id, 4356. The master Modbus
 * check uses 4357, so no description satisfies both.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    using DomainTemplates;
    using Jalmenex.ProgrammableRelay.Containers;

    internal sealed class UgmContainerSpecification : ISpecification<ContainerDescription>
    {
        private UgmContainerSpecification()
        {
        }

        public static ISpecification<ContainerDescription> Instance { get; } = new UgmContainerSpecification();

        public bool IsSatisfied(ContainerDescription description)
        {
            return description.Id == 4356;
        }
    }
}
