using System;

namespace ProgramRelayFBD.Serialization
{
	/// <summary>
	/// Object of a saved section with the version of the format it was written in.
	/// </summary>
	[Serializable]
	public class VersionSection
	{
		public uint Version { get; }

		public object Object { get; }

		public VersionSection(uint version, object data)
		{
			Version = version;
			Object = data;
		}
	}
}
