/*
 * Manages device passwords: it checks a candidate password against the device, keeps one password
 * per device serial number in a repository, and asks the user through a dialog when the stored one
 * is rejected. Setting, changing and resetting all go through ChangePasswordAsync. That method
 * first verifies the old password on the device, then writes the new one to the device, and saves
 * it to the repository only after the write completes. A cancelled dialog surfaces as
 * OperationCanceledException, so nothing is stored in that case.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public sealed class CheckDevicePasswordService : ICheckDevicePasswordService
    {
        private readonly IDevicesPasswordRepository _devicesPasswordRepository;
        private readonly IDevicesPasswordFactory _devicesPasswordFactory;
        public CheckDevicePasswordService(
            IDevicesPasswordRepository devicesPasswordRepository,
            IDevicesPasswordFactory devicesPasswordFactory)
        {
            _devicesPasswordRepository = devicesPasswordRepository;
            _devicesPasswordFactory = devicesPasswordFactory;
        }

        /// <summary>
        /// The device does the comparison itself; the service only forwards the password and token
        /// and keeps no password state of its own.
        /// </summary>
        public Task<bool> CheckDevicePassword(
            string password,
            IDevice device,
            CancellationToken token)
        {
            return device.IsPasswordMatch(
                password,
                token);
        }

        public async Task<string> GetPasswordFromRepositoryIfExistOrFromUser(
            IDevice device,
            IWin32Window owner,
            CancellationToken token)
        {
            // A missing entry becomes an empty string, so a device with no stored password is
            // still tried. For example, with no entry, "" is checked, and if the device accepts
            // it, "" is returned without showing a dialog.
            var existedPassword = _devicesPasswordRepository.LoadPasswordBySerialNumber(device.SerialNumber) ?? string.Empty;
            var isPasswordMatch = await CheckDevicePassword(
                existedPassword,
                device,
                token).WithAggregatedExceptions();
            if (isPasswordMatch)
            {
                return existedPassword;
            }

            // A bold heading and the message body, separated by one blank line, are shown in the
            // password dialog.
            var matchErrorMessage = ProgramRelayFBD.Properties.Resources.WrongPasswordBold
                + Environment.NewLine + Environment.NewLine
                + ProgramRelayFBD.Properties.Resources.WrongPassword;
            // If the user cancels the dialog, an OperationCanceledException is thrown here, so the
            // repository keeps its previous entry.
            var newPassword = CreateNewPassword(
                matchErrorMessage,
                owner);
            _devicesPasswordRepository.StorePassword(
                device.SerialNumber,
                newPassword);
            return newPassword;
        }

        /// <summary>
        /// The old password passed on is empty, so this succeeds only while the device accepts an
        /// empty password; otherwise ChangePasswordAsync throws CryptographicException.
        /// </summary>
        public async Task SetNewPassword(
            string password,
            Device device,
            CancellationToken token = default)
        {
            await ChangePasswordAsync(
                string.Empty,
                password,
                device,
                token);
        }

        public async Task ChangePassword(
            string newPassword,
            string oldPassword,
            Device device,
            CancellationToken token = default)
        {
            await ChangePasswordAsync(
                oldPassword,
                newPassword,
                device,
                token);
        }

        /// <summary>
        /// The given password must match the device; the device and the repository then both end up
        /// with an empty password.
        /// </summary>
        public async Task ResetPassword(
            string password,
            Device device,
            CancellationToken token = default)
        {
            await ChangePasswordAsync(
                password,
                string.Empty,
                device,
                token);
        }

        /// <summary>
        /// The entered password is stored under the serial number without being checked on the
        /// device; cancelling throws before anything is stored.
        /// </summary>
        public void CreateNewPassword(
            Device device,
            string matchErrorMessage,
            IWin32Window owner)
        {
            _devicesPasswordRepository.StorePassword(
                device.SerialNumber,
                CreateNewPassword(
                    matchErrorMessage,
                    owner));
        }

        /// <summary>
        /// The password stored for the device; empty when none is stored.
        /// </summary>
        public string GetDevicePassword(Device device)
        {
            return _devicesPasswordRepository.LoadPasswordBySerialNumber(device.SerialNumber) ?? string.Empty;
        }

        /// <summary>
        /// Only the repository entry is written; the device is not contacted.
        /// </summary>
        public void SetDevicePassword(Device device, string password)
        {
            _devicesPasswordRepository.StorePassword(device.SerialNumber, password);
        }

        /// <summary>
        /// Same check as the other overload, with the arguments in a different order.
        /// </summary>
        public Task<bool> CheckDevicePassword(Device device, string password, CancellationToken token)
        {
            return CheckDevicePassword(password, device, token);
        }

        /// <summary>
        /// Asks the user for the password; cancelling throws OperationCanceledException.
        /// </summary>
        public string CreateNewPassword(IWin32Window owner, string matchErrorMessage)
        {
            return CreateNewPassword(matchErrorMessage, owner);
        }

        private string CreateNewPassword(
            string matchErrorMessage,
            IWin32Window owner)
        {
            // The using declaration disposes the form on every path, including the cancel path
            // that throws.
            using var passwordForm = _devicesPasswordFactory.CreatePasswordMatchForm(matchErrorMessage);
            if (passwordForm.ShowPasswordDialog(owner) != DialogResult.OK)
            {
                throw new OperationCanceledException();
            }

            return passwordForm.UserPassword;
        }

        private async Task ChangePasswordAsync(
            string oldPassword,
            string newPassword,
            Device device,
            CancellationToken token = default)
        {
            // On a mismatch a CryptographicException is thrown before any write, so the device and
            // the repository both stay unchanged.
            var isPswdMatch = await CheckDevicePassword(
                oldPassword,
                device,
                token);
            if (!isPswdMatch)
            {
                throw new CryptographicException();
            }
            // Code page 1251 encodes each character of the new password as a single byte for the
            // stream.
            var encoding = Encoding.GetEncoding(1251);
            byte[] pswrdBytes = encoding.GetBytes(newPassword);
            var pswdStream = new MemoryStream(pswrdBytes);
            try
            {
                // The repository is updated only if this write returns without throwing, so a
                // failed write leaves the old stored password in place.
                await device.WriteFileByModbus(
                    pswdStream,
                    16,
                    null,
                    oldPassword,
                    token);
                _devicesPasswordRepository.StorePassword(
                    device.SerialNumber,
                    newPassword);
            }
            finally
            {
                // The stream is disposed whether the write or the store succeeds or throws.
                pswdStream?.Dispose();
            }
        }
    }
}
