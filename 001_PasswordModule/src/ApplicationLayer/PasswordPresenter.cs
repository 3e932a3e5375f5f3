/*
 * Drives the password settings page: it checks whether the connected device is protected, shows
 * the matching password view, and runs create, reset and change requests through the host.
 * CheckDevicePassword has to succeed before any write, because its call to UpdateControl creates
 * the view that WritePassword disables during a request. Device failures become host messages,
 * re-enabled views or a retry view rather than exceptions for the caller.
 */
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Jalmenex.MessageBox;
using PasswordModule.Properties;
using System.Security.Cryptography;

namespace PasswordModule.ApplicationLayer
{
    public class PasswordPresenter : INodeContainer
    {
        private IPasswordControl _passwordControl;
        private readonly IPasswordHostControl _passwordHostControl;
        private readonly IPasswordConteinerHost _passwordConteinerHost;
        private readonly IModelInfo _model;
        private readonly IPasswordControlFactory _controlFactory;
        private readonly TreeNodeEx _treeNode;

        public PasswordPresenter(IPasswordConteinerHost passwordConteinerHost,
                                 IModelInfo model,
                                 IPasswordControlFactory controlFactory)
        {
            _passwordConteinerHost = passwordConteinerHost ?? throw new ArgumentNullException(nameof(passwordConteinerHost));
            _model = model ?? throw new ArgumentNullException(nameof(model));
            _controlFactory = controlFactory ?? throw new ArgumentNullException(nameof(controlFactory));
            _treeNode = new(this, Enumerable.Empty<NCommand>()) { Text = Resources.Password };
            // The host frame is created once and kept for the presenter's lifetime; only the view
            // inside it is swapped.
            _passwordHostControl = _controlFactory.CreateHostControl(this);
        }

        public Control TopControl
        {
            get
            {
                return new Label { Text = Resources.PasswordUsageDescription, Height = 40 };
            }
        }
        /// <summary>
        /// The factory's host control must be a Control, otherwise this cast throws
        /// InvalidCastException.
        /// </summary>
        public Control Content => (Control)_passwordHostControl;

        internal async Task WritePassword(string newPassword)
        {
            await WritePassword(newPassword, Resources.PasswordCreated, async () =>
            {
                await _passwordConteinerHost.SetNewPassword(newPassword);
            });
        }

        internal async Task ResetPassword(string oldPassword)
        {
            // An empty new password makes the shared routine rebuild the view as unprotected after
            // a successful reset.
            await WritePassword(string.Empty, Resources.PasswordReset, async () =>
            {
                await _passwordConteinerHost.ResetPassword(oldPassword);
            });
        }

        internal async Task ChangePassword(string newPassword, string? oldPassword)
        {
            await WritePassword(newPassword, Resources.PasswordChanged, async () =>
            {
                // The ! operator only suppresses the nullable warning; the value passed on is
                // unchanged.
                await _passwordConteinerHost.ChangePassword(oldPassword!, newPassword);
            });
        }

        /// <summary>
        /// The shared write path disables writing, runs the host call, then rebuilds the view from
        /// whether newPassword is non-empty and shows a success notification. For example,
        /// ResetPassword passes an empty string, so UpdateControl(false) runs.
        /// </summary>
        private async Task WritePassword(string newPassword, string successMessage, Func<Task> changePasswordAction)
        {
            try
            {
                // Writing stays blocked while the request runs; every failure branch except
                // disposal turns it back on.
                _passwordControl!.CanWritePassword = false;
                await changePasswordAction();
                UpdateControl(!string.IsNullOrEmpty(newPassword));
                _passwordConteinerHost.ShowNotification(Resources.WritePasswordTitle, successMessage, JalmenexSystemImages.Information);
            }
            catch (ObjectDisposedException)
            {
                // ignored
            }
            catch (CryptographicException)
            {
                // A CryptographicException from the host is reported as a wrong old password.
                _passwordConteinerHost.ShowMessage(Resources.OldPasswordIncorrectBold + Environment.NewLine + Environment.NewLine +
                                                   Resources.OldPasswordIncorrectDescription, icon: JalmenexSystemImages.Exclamation);
                _passwordControl.CanWritePassword = true;
            }
            catch (DeviceOfflineException)
            {
                _passwordConteinerHost.ShowMessage(Resources.PasswordWriteFailedBold + Environment.NewLine + Environment.NewLine +
                                                   Resources.CheckDeviceConnection, icon: JalmenexSystemImages.Exclamation);
                _passwordControl.CanWritePassword = true;

            }
            catch (Exception ex)
            {
                // Any other failure is shown with its own message as an error.
                _passwordConteinerHost.ShowMessage(ex.Message, icon: JalmenexSystemImages.Error);
                _passwordControl.CanWritePassword = true;
            }
        }

        internal async Task CheckDevicePassword(CancellationToken token)
        {

            try
            {
                // The host reports the opposite condition, so the result is inverted to get the
                // protected flag.
                var isPasswordProtected = !await _passwordConteinerHost.IsNotPasswordProtected(token);
                UpdateControl(isPasswordProtected);
            }
            catch (ObjectDisposedException)
            {
                // A disposed connection or an offline device leads to a retry view without a
                // message.
                _passwordHostControl.SetControl(_controlFactory.CreateRetryControl(this));
            }
            catch (DeviceOfflineException)
            {
                _passwordHostControl.SetControl(_controlFactory.CreateRetryControl(this));
            }
            catch (Exception ex)
            {
                // Unexpected failures are shown first, and then the retry view replaces the
                // content.
                _passwordConteinerHost.ShowMessage(ex.Message, icon: JalmenexSystemImages.Exclamation);
                _passwordHostControl.SetControl(_controlFactory.CreateRetryControl(this));
            }
        }

        public void Dispose()
        {
            // Only the host frame is disposed here; the tree node is not.
            Content.Dispose();
        }

        public IModelInfo GetModelInfo()
        {
            return _model;
        }

        public NTreeNode GetTreeNode()
        {
            return _treeNode;
        }

        public void UpdateModelFromParameters(out string error)
        {
            error = string.Empty;
        }

        public void UpdateTreeNodeText()
        {
        }

        public ValidationResult ValidateData()
        {
            return Jalmenex.ExternalInterfaces.ValidationResult.Success;
        }

        private void UpdateControl(bool isDevicePasswordProtected)
        {
            // Each call builds a new view instead of updating the old one, and its write action
            // starts disabled.
            _passwordControl = _controlFactory.CreatePasswordControl(this, isDevicePasswordProtected);
            _passwordHostControl.SetControl(_passwordControl);
            _passwordControl.CanWritePassword = false;
        }
    }
}
