/*
 * Singleton specification that accepts a device description only when its device family reports
 * exactly two version containers.
 */
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer
{
	internal sealed class MappingParameterSupportSpecification : ISpecification<DeviceDescription>
	{
		/// <summary>
		/// The private constructor leaves the static Instance as the only way to obtain one.
		/// </summary>
		private MappingParameterSupportSpecification()
		{
		}

		public bool IsSatisfied(DeviceDescription entity)
		{
			return entity.DeviceFamily.VersionContainers == 2;
		}

		public static ISpecification<DeviceDescription> Instance { get; } = new MappingParameterSupportSpecification();
	}
}
