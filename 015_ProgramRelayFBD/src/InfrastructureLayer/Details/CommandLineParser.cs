using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

/// <summary>
/// The command line that the program is started with: the project file to open (the first argument
/// that is no switch) and the switches -hide (start minimised), -testupdate and -testbanners (read
/// updates and banners from their test addresses), -info (show the info line) and -pipe &lt;name&gt;
/// (serve the named pipe).
/// </summary>
public sealed class CommandLineParser
{
    private const string HideSwitch = "-hide";
    private const string TestUpdateSwitch = "-testupdate";
    private const string TestBannersSwitch = "-testbanners";
    private const string InfoLineSwitch = "-info";
    private const string PipeLineSwitch = "-pipe";

    private readonly string[] _switches;
    private readonly string _pipeName;

    public CommandLineParser(string[] args)
    {
        var arguments = args ?? Array.Empty<string>();
        for (var index = 0; index < arguments.Length; index++)
        {
            var argument = arguments[index];
            if (string.Equals(argument, PipeLineSwitch, StringComparison.OrdinalIgnoreCase) && index + 1 < arguments.Length)
            {
                _pipeName = arguments[++index];
            }
            else if (!argument.StartsWith("-", StringComparison.Ordinal) && FileName == null)
            {
                FileName = argument;
            }
        }

        _switches = arguments.Where(argument => argument.StartsWith("-", StringComparison.Ordinal)).ToArray();
    }

    /// <summary>
    /// The project file named on the command line, or null.
    /// </summary>
    public string FileName { get; }

    public bool IsHide() => HasSwitch(HideSwitch);

    public bool IsTestUpdate() => HasSwitch(TestUpdateSwitch);

    public bool IsTestBanners() => HasSwitch(TestBannersSwitch);

    /// <summary>
    /// Opens the project file named on the command line, if there is one.
    /// </summary>
    public void AddOpenFileCommand(Func<Task> openFile)
    {
        if (FileName != null)
        {
            Post(openFile);
        }
    }

    public void AddInfoLineCommand(Func<Task> showInfoLine)
    {
        if (HasSwitch(InfoLineSwitch))
        {
            Post(showInfoLine);
        }
    }

    public void AddPipeLineCommand(Action<string> createPipe)
    {
        if (_pipeName != null)
        {
            Post(() =>
            {
                createPipe(_pipeName);
                return Task.CompletedTask;
            });
        }
    }

    /// <summary>
    /// The command is posted to the thread of the window that adds it, so it runs once that
    /// window's message loop has started, after the window is shown, in the order the commands
    /// were added.
    /// </summary>
    private static void Post(Func<Task> command)
    {
        SynchronizationContext.Current.Post(async _ => await command(), null);
    }

    private bool HasSwitch(string name) =>
        _switches.Any(argument => string.Equals(argument, name, StringComparison.OrdinalIgnoreCase));
}
