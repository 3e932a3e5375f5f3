/*
 * Passes a device description only when its family is a ContainersVer2System whose FbNumbers
 * include a PidReg entry.
 */
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using System.Linq;


namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
	public class PidRegSupportSpecification : ISpecification<DeviceDescription>
	{
		public bool IsSatisfied(DeviceDescription entity)
		{
			if (entity.DeviceFamily is ContainersVer2System cdev)
			{
				// Only the FB field is compared; every other field of the entry is ignored.
				return cdev.FbNumbers.Any(item => item.FB == FB.PidReg);
			}

			return false;
		}
	}
}
