/*
 * Maps variable names to container names through the properties of a description node tagged
 * "CONTAINERS". Store writes a property named after the variable with the container name as its
 * value, and LoadByContainerName finds the one property holding a given name.
 */
using System;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Linker
{
	public sealed class VariableNameRepository 
	{
		private readonly DescriptionItem _containersNode;

		public VariableNameRepository(DescriptionItem containersNode)
		{
			_containersNode = containersNode ?? throw new ArgumentNullException(nameof(containersNode));
			// The tag check is ordinal, so it is case-sensitive.
			if(!string.Equals(containersNode.Tag, "CONTAINERS", StringComparison.Ordinal))
				throw new ArgumentException();
		}

		public string LoadByContainerName(string containerName)
		{
			// Each '$' becomes a backslash and dollar before the lookup, so "A$1" is searched as
			// "A\$1".
			var containerNameWithEscapeSymbols = containerName.Contains('$'.ToString()) ? containerName.Replace('$'.ToString(), "\\$") : containerName;
			var containerVariables = _containersNode.GetPropertyNamesByValue(containerNameWithEscapeSymbols).ToList();
			// Two or more matching variables throw, and no match returns null from FirstOrDefault.
			if (containerVariables.Count > 1)
				throw new InvalidOperationException(string.Format(Resources.DefineMoreOneVariablesForContainer, containerNameWithEscapeSymbols));
			return containerVariables.FirstOrDefault();
		}

		public void Store(string variableName, string containerName)
		{
			_containersNode.SetPropertyValue(variableName, containerName);
		}
	}
}
