/*
 * Identity value for a device component: the base class is given the component type, then the
 * Guid, as the values to compare.
 */
using System;
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;

namespace Jalmenex.DeviceTemplates.DomainLayer;

public sealed class DeviceUniquenessAttribute : ComponentUniquenessAttribute {
	public Guid UniqueId { get; }

	public DeviceUniquenessAttribute(Guid uniqueId) => UniqueId = uniqueId;

	protected override IEnumerable<object> GetEqualityAttributes() {
		yield return ComponentType;
		yield return UniqueId;
	}

	/// <summary>
	/// This is always the same value, so two instances are told apart only by UniqueId.
	/// </summary>
	protected override ComponentTypesEnum ComponentType =>
		ComponentTypesEnum.ProgrammableRelay;
}
