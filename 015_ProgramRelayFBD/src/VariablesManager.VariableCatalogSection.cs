/*
 * One node of a variable catalog tree, holding an id, a display name, a meta type, an optional
 * device, a parent link and the ids of variables filed under it.
 */
namespace ProgramRelayFBD;

using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

using DomainLayer.VariableDescriptors;
using DomainLayer.Helper;

using Properties;

public class VariableCatalogSection
{
	public VariableCatalogSection(Guid uniqueId, string name, VariableMetaType variableMetaType, Guid? deviceId = null, VariableCatalogSection parent = null)
	{
		UniqueId = uniqueId;
		Name = name;
		VariableMetaType = variableMetaType;
		DeviceId = deviceId;
		Parent = parent;
	}

	public Guid UniqueId { get; internal set; }
	public string Name { get; internal set; }
	public VariableMetaType VariableMetaType { get; internal set; }
	public Guid? DeviceId { get; internal set; }
	public VariableCatalogSection Parent { get; internal set; }
	/// <summary>
	/// The list starts empty for each section and can be changed in place even though the property
	/// has no setter.
	/// </summary>
	public List<Guid> VariableIds { get; } = new();

	public override string ToString() => $"{Name} ({UniqueId})";

	/// <summary>
	/// Builds a parentless section, so the upward walk in GetFullPath ends here.
	/// </summary>
	public static VariableCatalogSection GetRoot(string name, VariableMetaType variableMetaType, Guid? deviceId= null) => new(Guid.Empty, name, variableMetaType, deviceId);
}
