namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
	/// <summary>
	/// Chooses whether loaded content goes to the project or the library.
	/// </summary>
	public enum LoadDestination
	{
		/// <summary>
		/// Numbering starts at 1, so the default value 0 matches neither member.
		/// </summary>
		ToProject = 1,
		ToLibrary = 2
	}
}
