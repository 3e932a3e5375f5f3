/*
 * Deletes each file directly inside the logs folder through the injected delete service, or
 * creates the folder if it is missing. Any exception is swallowed.
 */
using System;
using System.IO;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
  public class CleanLogFilesService
  {
    private readonly IDeleteFileService _deleteFileService;

    public CleanLogFilesService(IDeleteFileService deleteFileService)
    {
      _deleteFileService = deleteFileService ?? throw new ArgumentNullException(nameof(deleteFileService));
    }

    public void CleanLogs()
    {
      try
      {
        if (Directory.Exists(JalmenexLogicFolderPath.LogsPath))
          Array.ForEach(Directory.GetFiles(JalmenexLogicFolderPath.LogsPath), file => _deleteFileService.Delete(file));
        else
          Directory.CreateDirectory(JalmenexLogicFolderPath.LogsPath);
      }
      catch (Exception)
      {
        return;
      }
    }
  }
}
