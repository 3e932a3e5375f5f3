/*
 * Matches linker store models whose ContainerName equals the stored name, ignoring case under the
 * invariant culture. Any other model info type is not satisfied.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    using System;
    using InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;
    using Jalmenex.ExternalInterfaces;

    internal sealed class LinkerChangesByContainerNameSpecification : DomainTemplates.ISpecification<IModelInfo>
    {
        private readonly string _containerName;

        public LinkerChangesByContainerNameSpecification(string containerName)
        {
            // The name is not validated here, and a null name matches only models whose
            // ContainerName is also null.
            _containerName = containerName;
        }

        public bool IsSatisfied(IModelInfo entity)
        {
            return entity is LinkerStoreModel linkerStoreModel &&
                   string.Equals(
                       linkerStoreModel.ContainerName,
                       _containerName,
                       StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
