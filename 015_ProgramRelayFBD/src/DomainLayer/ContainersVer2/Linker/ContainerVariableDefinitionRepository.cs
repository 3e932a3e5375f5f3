/*
 * Stores variable-to-container name pairs as properties of a CONTAINERS node: the variable name is
 * the property name and the container name is its value.
 */
using System;
using System.Linq;
using Jalmenex.DeviceContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Linker
{
    public sealed class ContainerVariableDefinitionRepository
    {
        private readonly DescriptionItem _containersNode;

        public ContainerVariableDefinitionRepository(DescriptionItem containersNode)
        {
            _containersNode = containersNode ?? throw new ArgumentNullException(nameof(containersNode));
            // The tag check is ordinal, so "containers" in a different case is rejected.
            if (!string.Equals(containersNode.Tag, "CONTAINERS", StringComparison.Ordinal))
            {
                throw new ArgumentException();
            }
        }

        public string FindVariableNameByContainerName(string containerName)
        {
            // Each '$' in the container name is replaced by "\$" before the lookup; for example,
            // "A$B" is looked up as "A\$B". The result is null when no property has that value,
            // and SingleOrDefault throws when several do.
            return _containersNode.GetPropertyNamesByValue(containerName.Contains('$'.ToString())
                    ? containerName.Replace('$'.ToString(), "\\$")
                    : containerName).SingleOrDefault();
        }

        public void StoreVariableDefinition(string variableName, string containerName)
        {
            _containersNode.SetPropertyValue(variableName, containerName);
        }
    }
}
