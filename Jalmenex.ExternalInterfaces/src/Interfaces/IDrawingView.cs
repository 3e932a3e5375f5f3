using Nevron.Diagram;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// View of a diagram document.
    /// </summary>
    public interface IDrawingView
    {
        NDrawingDocument Document { get; }

        bool IsEnabledSimulator { get; }

        bool IsCanCopy { get; }

        bool IsCanPaste { get; }
    }
}
