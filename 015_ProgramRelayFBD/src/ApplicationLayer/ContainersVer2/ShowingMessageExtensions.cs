using System.Drawing;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

internal static class ShowingMessageExtensions
{
    /// <summary>
    /// Сообщение с кнопкой OK, если не заданы другие, и картинкой.
    /// </summary>
    public static DialogResult ShowMessage(this IShowingMessage messenger, string text, MessageBoxButtons buttons = MessageBoxButtons.OK, Image icon = null)
    {
        return messenger.ShowMessage(text, buttons, icon);
    }
}
