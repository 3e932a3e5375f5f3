/*
 * Creates the views the presenter shows: a password view shaped by the device's protection state,
 * the frame that hosts it, and a retry view.
 */
using PasswordModule.ApplicationLayer;

namespace PasswordModule.ApplicationLayer
{
    public interface IPasswordControlFactory
    {
        IPasswordControl CreatePasswordControl(PasswordPresenter presenter, bool isDevicePasswordProtected);

        IPasswordHostControl CreateHostControl(PasswordPresenter presenter);

        IPasswordControl CreateRetryControl(PasswordPresenter presenter);
    }
}
