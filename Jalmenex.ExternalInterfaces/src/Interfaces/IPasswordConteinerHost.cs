using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Host of the password module: reads and writes the password of the device.
    /// </summary>
    public interface IPasswordConteinerHost : IModuleHost
    {
        DialogResult ShowMessage(string text, MessageBoxButtons buttons = MessageBoxButtons.OK, Image icon = null);

        Task SetNewPassword(string newPassword);

        /// <summary>
        /// Removes the password; the current one must be given.
        /// </summary>
        Task ResetPassword(string oldPassword);

        /// <summary>
        /// Throws CryptographicException when the old password is wrong.
        /// </summary>
        Task ChangePassword(string oldPassword, string newPassword);

        Task<bool> IsNotPasswordProtected(CancellationToken token);
    }
}
