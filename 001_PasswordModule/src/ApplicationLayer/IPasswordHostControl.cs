/*
 * Holds one password view at a time, which the presenter replaces through SetControl.
 */
using System.Windows.Forms;

namespace PasswordModule.ApplicationLayer
{
    public interface IPasswordHostControl
    {
        void SetControl(IPasswordControl control);
    }
}
