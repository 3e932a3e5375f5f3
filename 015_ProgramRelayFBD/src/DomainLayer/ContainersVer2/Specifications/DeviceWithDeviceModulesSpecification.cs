/*
 * Passes a device description only when its family is a ContainersVer2System with at least one
 * compatible module class.
 */
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
	/// <summary>
	/// Спецификация для DeviceDescription
	/// </summary>
	public class DeviceWithDeviceModulesSpecification : ISpecification<DeviceDescription>
	{
		public bool IsSatisfied(DeviceDescription entity)
		{
			if (entity.DeviceFamily is ContainersVer2System cvSystem)
			{
				// An empty collection fails, so such a family is treated like a family of another
				// type.
				return cvSystem.CompatibleModuleClasses.Any();
			}

			return false;
		}
	}
}
