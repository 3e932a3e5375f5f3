/*
 * Matches container models whose ContainerName equals a fixed name, ignoring case under the
 * invariant culture. Plain model info is accepted only when it is an IContainerModel.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    using System;
    using Jalmenex.DeviceContainersVer2;
    using Jalmenex.ExternalInterfaces;

    internal class ChangesByContainerNameSpecification : DomainTemplates.ISpecification<IModelInfo>,
                                                          DomainTemplates.ISpecification<IContainerModel>
    {
        private readonly string _containerName;

        public ChangesByContainerNameSpecification(string containerName)
        {
            // Blank or whitespace-only names are rejected with ArgumentNullException, so there is
            // always a real name to compare.
            if (string.IsNullOrWhiteSpace(containerName))
            {
                throw new ArgumentNullException(nameof(containerName));
            }

            _containerName = containerName;
        }

        public bool IsSatisfied(IModelInfo entity)
        {
            // Model info of any other type is simply not satisfied rather than causing an error.
            return entity is IContainerModel containerModel && IsSatisfied(containerModel);
        }

        public bool IsSatisfied(IContainerModel entity)
        {
            return string.Equals(entity.ContainerName, _containerName, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
