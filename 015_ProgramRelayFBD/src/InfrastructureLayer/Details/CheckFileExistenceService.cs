/*
 * Answers file existence with File.Exists, which returns false instead of throwing for null,
 * invalid or inaccessible paths.
 */
using System.IO;
using ProgramRelayFBD.ApplicationLayer.Services;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
  public sealed class CheckFileExistenceService : ICheckFileExistenceService
  {
    /// <inheritdoc />
    public bool IsFileExists(string filePath)
    {
      return File.Exists(filePath);
    }
  }
}
