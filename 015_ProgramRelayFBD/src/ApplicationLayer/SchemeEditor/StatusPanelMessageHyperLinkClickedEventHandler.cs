/*
 * Turns a click on a hyperlink in a status-panel compiler message into a command. The args carry
 * the error data and the clicked URL; the handler asks the error data for the HyperLinkCommand
 * matching that URL and awaits the async processor.
 */
using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

internal class StatusPanelMessageHyperLinkClickedArgs
{
    public CompilerErrorData ErrorData { get; }
    public string Url { get; }
    public StatusPanelMessageHyperLinkClickedArgs(CompilerErrorData errorData, string url)
    {
        ErrorData = errorData;
        Url = url;
    }
}

internal class StatusPanelMessageHyperLinkClickedEventHandler
{
    private readonly ICommandAsyncProcessor<HyperLinkCommand> _hyperLinkCommandProcessor;

    public StatusPanelMessageHyperLinkClickedEventHandler(ICommandAsyncProcessor<HyperLinkCommand> hyperLinkCommandProcessor)
    {
        _hyperLinkCommandProcessor = hyperLinkCommandProcessor;
    }

    public async Task Handle(StatusPanelMessageHyperLinkClickedArgs ev)
    {
        var hyperLinkCommand = ev.ErrorData.GetHyperLinkCommand(ev.Url);
        // CancellationToken.None means the caller cannot cancel the command once processing
        // starts.
        await _hyperLinkCommandProcessor.Handle(hyperLinkCommand, CancellationToken.None);
    }
}
