/*
 * Contract for a text message sink that also reports a prompt flag.
 */
namespace ProgramRelayFBD.Behaviors
{
    public partial interface IMessageStreamOut
    {
        bool IsPrompt { get; }

        void WriteMessage(string message);
    }
}
