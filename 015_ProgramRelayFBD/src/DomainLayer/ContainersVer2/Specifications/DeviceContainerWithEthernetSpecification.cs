/*
 * Passes a device description only when its family is a ContainersVer2System that lists an
 * Ethernet interface.
 */
using System.Linq;
using Nevron.Diagram;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
	/// <summary>
	/// Спецификация для устройства с интерфейсом Ethernet
	/// </summary>
	class DeviceContainerWithEthernetSpecification : ISpecification<DeviceDescription>
	{
		public bool IsSatisfied(DeviceDescription entity)
		{
			if (entity.DeviceFamily is ContainersVer2System cdev)
			{
				// One matching entry among the family's interfaces suffices, and an empty
				// interface list gives false.
				return cdev.DeviceInterfaces.Any(t => t.InterfaceType == InterfaceType.Ethernet);
			}

			// Families of any other type fail regardless of their interfaces.
			return false;
		}
	}
}
