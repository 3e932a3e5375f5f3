/*
 * Separate updates of read and write debugging commands, each driven by its own request type.
 */
namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

public interface IDisplayedArrayElementsDebuggingService
{
    void UpdateReadDebuggingCommands(DisplayedArrayElementsReadRequest request);

    void UpdateWriteDebuggingCommands(DisplayedArrayElementsWriteRequest request);
}
