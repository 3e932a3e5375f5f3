/*
 * Wraps another message output. Each message is passed on between pausing and resuming the main
 * view's hello window, so that window is held for the whole write. IsPrompt always reports true,
 * whatever the wrapped output reports.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public sealed class ShowErrorMessageWithHidingHelloWindow : IMessageStreamOut
{
    private readonly IMessageStreamOut _messageStreamOut;
    private readonly ISerializationView _mainView;

    public ShowErrorMessageWithHidingHelloWindow(IMessageStreamOut messageStreamOut, ISerializationView mainView)
    {
        _messageStreamOut = messageStreamOut;
        _mainView = mainView;
    }

    public bool IsPrompt => true;

    public void WriteMessage(string message)
    {
        _mainView.PauseHelloWindow();
        _messageStreamOut.WriteMessage(message);
        _mainView.ResumeHelloWindow();
    }
}
