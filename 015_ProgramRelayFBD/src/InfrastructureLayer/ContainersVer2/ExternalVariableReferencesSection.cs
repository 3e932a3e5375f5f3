/*
 * Stores an array of variable reference snapshots under the "LinkedContainerParameters" key,
 * wrapped in a version-1 VersionSection. DeserializeSection reverses this by unwrapping the
 * VersionSection and returning its object array.
 */
using System.Runtime.Serialization;
using Nevron.Diagram.Extensions;
using ProgramRelayFBD.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
	internal sealed class ExternalVariableReferencesSection : BaseSection
	{
		private readonly object[] _referenceSnapshots;

		public ExternalVariableReferencesSection(object[] referenceSnapshots, BaseSection next = null) : base(next)
		{
			_referenceSnapshots = referenceSnapshots;
		}

		protected override System.Collections.Generic.IEnumerable<NPersistentSection> GetSections(SectionLoader loader)
		{
			yield return new NPersistentSection("LinkedContainerParameters", new VersionSection(1u, _referenceSnapshots));
		}

		/// <summary>
		/// Any other shape throws SerializationException: a section not wrapped in a
		/// VersionSection, or a payload that is not an object[]. The stored version number is not
		/// checked.
		/// </summary>
		public static object[] DeserializeSection(NPersistentSection section)
		{
			if (!(section.Object is VersionSection versionSection))
			{
				throw new SerializationException();
			}

			return versionSection.Object as object[] ?? throw new SerializationException();
		}
	}
}
