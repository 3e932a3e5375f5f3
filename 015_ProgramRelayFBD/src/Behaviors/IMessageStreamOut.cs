namespace ProgramRelayFBD.Behaviors
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Error output; IsPrompt reports whether messages are shown interactively.
    /// </summary>
    public interface IMessageStreamOut
    {
        bool IsPrompt { get; }

        void ShowErrorMessage(IWin32Window owner, string content, string title, Image image);
    }
}
