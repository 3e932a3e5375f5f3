/*
 * Lets the presenter turn a password view's write action on or off.
 */
using Jalmenex.MessageBox;

namespace PasswordModule.ApplicationLayer
{
    public interface IPasswordControl
    {
        public bool CanWritePassword { get; set; }
    }
}
