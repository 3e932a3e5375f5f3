/*
 * Declares one boolean availability check for a directory path string.
 */
namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

public interface IDirectoryAvailabilityService
{
	bool IsAvailable(string directory);
}
