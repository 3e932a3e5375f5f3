/*
 * Starts a new instance of the running executable, passing it a project file path when one is
 * given.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using System;
using Application = System.Windows.Forms.Application;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public sealed class RestartApplicationService
{
    private readonly IStartProcessService _startProcessService;

    public RestartApplicationService(IStartProcessService startProcessService)
    {
        _startProcessService = startProcessService ?? throw new ArgumentNullException(nameof(startProcessService));
    }

    public void Restart(string? projectFilePath)
    {
        // A null, empty or whitespace path starts the program with no arguments.
        if (string.IsNullOrWhiteSpace(projectFilePath))
        {
            _startProcessService.StartProcess(Application.ExecutablePath);
        }
        else
        {
            _startProcessService.StartProcess(Application.ExecutablePath, [projectFilePath]);
        }
    }
}
