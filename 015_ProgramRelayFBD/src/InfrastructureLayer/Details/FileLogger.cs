using System;
using System.IO;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

/// <summary>
/// Appends each message, with the time and the exception, to the program's log in the logs folder.
/// </summary>
internal sealed class FileLogger : ILogger
{
    private const string LogFileName = "Program.log";

    private readonly IWriteToFileService _writeToFileService;
    private readonly ICreateDirectoryIfNeeded _createDirectoryIfNeeded;

    public FileLogger(IWriteToFileService writeToFileService, ICreateDirectoryIfNeeded createDirectoryIfNeeded)
    {
        _writeToFileService = writeToFileService ?? throw new ArgumentNullException(nameof(writeToFileService));
        _createDirectoryIfNeeded = createDirectoryIfNeeded ?? throw new ArgumentNullException(nameof(createDirectoryIfNeeded));
    }

    public Task Log(Exception exception, string message)
    {
        _createDirectoryIfNeeded.Create(JalmenexLogicFolderPath.LogsPath);
        return _writeToFileService.AppendAsync(
            new[] { $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}", exception.ToString() },
            Path.Combine(JalmenexLogicFolderPath.LogsPath, LogFileName));
    }
}
