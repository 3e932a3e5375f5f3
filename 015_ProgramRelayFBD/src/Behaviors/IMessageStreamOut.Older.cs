namespace ProgramRelayFBD.Behaviors
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Error output that shows the message in a box of the owner window.
    /// </summary>
    public partial interface IMessageStreamOut
    {
        void ShowErrorMessage(IWin32Window owner, string content, string title, Image image);
    }
}
