using System.Drawing;

namespace Jalmenex.Compiling.OnlineDebugging
{
    /// <summary>
    /// The shape of a pin of the scheme that shows its value while the program is debugged online.
    /// </summary>
    public interface IOnlineDebugPinShape : IOnlineDebugElementShape
    {
        /// <summary>
        /// Shows again the values that arrive, once the value that the user enters is written.
        /// </summary>
        void UnfreezeChangeValue();

        void SetBackgroundColor(Color color);

        Rectangle GetBounds();
    }
}
