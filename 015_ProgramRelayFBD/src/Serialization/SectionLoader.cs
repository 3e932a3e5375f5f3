namespace ProgramRelayFBD.Serialization
{
	/// <summary>
	/// Reads and writes the sections of a project or macro file.
	/// </summary>
	public partial class SectionLoader
	{
	}
}
