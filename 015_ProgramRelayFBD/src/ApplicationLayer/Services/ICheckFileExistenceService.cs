/*
 * Declares one boolean check on a file path string.
 */
namespace ProgramRelayFBD.ApplicationLayer.Services;

public interface ICheckFileExistenceService
{
    bool IsFileExists(string filePath);
}
