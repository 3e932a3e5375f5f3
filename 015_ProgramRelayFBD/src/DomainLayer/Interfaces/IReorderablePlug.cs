/*
 * A plug that exposes its bounds and accepts a new index that is derived from its position.
 */
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    public interface IReorderablePlug
    {
        void SetIndexByPosition(int index);

        NRectangleF Bounds { get; }
    }
}
