/*
 * Builds the WinForms views the presenter shows: a host control, plus a change-password view, a
 * new-password view or a retry view, each tied to the presenter passed in.
 */
using PasswordModule.ApplicationLayer;
using PasswordModule.PresentationLayer;

namespace PasswordModule.DomainLayer
{
    internal class PasswordControlFactory : IPasswordControlFactory
    {
        #region Implementation of IPasswordControlFactory

        public IPasswordHostControl CreateHostControl(PasswordPresenter presenter)
        {
            return new PasswordHostControl(presenter);
        }

        public IPasswordControl CreatePasswordControl(PasswordPresenter presenter, bool isDevicePasswordProtected)
        {
            // A device that already has a password gets the change/reset view; any other device
            // gets the view for writing a new password.
            return isDevicePasswordProtected ? new ChangePasswordView(presenter) : new NewPasswordControl(presenter);
        }

        public IPasswordControl CreateRetryControl(PasswordPresenter presenter)
        {
            return new RetryPasswordCheckControl(presenter);
        }

        #endregion
    }
}
