/*
 * Device password operations: change, set, reset and check a password, or get one from the stored
 * passwords or by asking the user through a dialog owned by the given window.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface ICheckDevicePasswordService
    {
        Task ChangePassword(string newPassword, string oldPassword, Device device, CancellationToken token = default);
        Task SetNewPassword(string password, Device device, CancellationToken token = default);
        Task ResetPassword(string password, Device device, CancellationToken token = default);
        /// <summary>
        /// Unlike the other members, this token has no default and must be passed.
        /// </summary>
        Task<bool> CheckDevicePassword(string password, IDevice device, CancellationToken token);
        Task<string> GetPasswordFromRepositoryIfExistOrFromUser(IDevice device, IWin32Window owner,
            CancellationToken token = default);
    }
}
