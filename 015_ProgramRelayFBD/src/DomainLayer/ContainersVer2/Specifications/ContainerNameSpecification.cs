/*
 * Matches a container model whose ContainerName equals a fixed name, ignoring case under invariant
 * culture rules; a null, empty or whitespace name is rejected when the specification is built.
 */
using System;
using DomainTemplates;
using Jalmenex.DeviceContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    internal class ContainerNameSpecification : ISpecification<IContainerModel>
    {
        private readonly string _containerName;

        public ContainerNameSpecification(string containerName)
        {
            if (string.IsNullOrWhiteSpace(containerName))
            {
                throw new ArgumentNullException(nameof(containerName));
            }

            _containerName = containerName;
        }

        /// <summary>
        /// A null entity throws here, while a null ContainerName simply fails the match.
        /// </summary>
        public bool IsSatisfied(IContainerModel entity) =>
            string.Equals(entity.ContainerName, _containerName, StringComparison.InvariantCultureIgnoreCase);
    }
}
