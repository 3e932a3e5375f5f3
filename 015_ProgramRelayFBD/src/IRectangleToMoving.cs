/*
 * Supplies the rectangle used when moving an element.
 */
using Nevron.GraphicsCore;

namespace ProgramRelayFBD
{
    internal interface IRectangleToMoving
    {
        NRectangleF GetRectangle();
    }
}
