/*
 * Wraps a description node tagged "CONTAINERS" and maps container names to the names of the
 * variables that hold them. Each variable is stored as a property whose value is a container name.
 * Lookups escape '$' before searching, and a container claimed by more than one variable is
 * rejected.
 */
using System;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Linker
{
	public sealed class ContainersSection
	{
		private readonly DescriptionItem _containersNode;
		public ContainersSection(DescriptionItem containersNode)
		{
			_containersNode = containersNode ?? throw new ArgumentNullException(nameof(containersNode));
			// The tag check is ordinal, so it is case-sensitive; any other tag throws
			// ArgumentException with no message.
			if (string.Compare(containersNode.Tag, "CONTAINERS", StringComparison.Ordinal) != 0)
			{
				throw new ArgumentException();
			}
		}

		public string GetVariableNameByContainerName(string containerName)
		{
			// Each '$' is escaped as "\$" before the lookup, so "A$1" is searched as "A\$1"; names
			// without '$' pass unchanged.
			var escapedContainerName =
				containerName.Contains('$'.ToString()) ?
					containerName.Replace('$'.ToString(), "\\$")
					: containerName;

			var items = _containersNode.GetPropertyNamesByValue(escapedContainerName).ToList();
			// No match returns null through FirstOrDefault; two or more matches throw, with the
			// escaped name in the message.
			if (items.Count > 1)
			{
				throw new InvalidOperationException(string.Format(Resources.DefineMoreOneVariablesForContainer, escapedContainerName));
			}

			return items.FirstOrDefault();
		}

		public void SetVariableName(string variableName, string containerName)
		{
			// The variable name is the property name and the container name is its value; the
			// value is written as given, without escaping.
			this._containersNode.SetPropertyValue(variableName, containerName);
		}
	}
}
