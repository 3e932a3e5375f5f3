/*
 * Tests whether a pin shape lies fully inside the scheme view's visible client rectangle, which is
 * captured at construction and recaptured only by Reset.
 */
using Jalmenex.Compiling.OnlineDebugging;
using System.Drawing;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    public sealed class VisibleWindowSpecification : IVisibleElementSpecification
    {
        private readonly IOnlineDebuggingSchemeView _schemeView;
        private Rectangle _clientRectangle;

        public VisibleWindowSpecification(IOnlineDebuggingSchemeView schemeView)
        {
            _schemeView = schemeView;
            _clientRectangle = schemeView.GetVisibleClientRectangle();
        }

        public void Reset()
        {
            _clientRectangle = _schemeView.GetVisibleClientRectangle();
        }

        /// <summary>
        /// Contains requires the whole bounds to be inside, so a partly visible shape fails until
        /// Reset captures a rectangle that covers it.
        /// </summary>
        public bool IsSatisfied(IOnlineDebugPinShape simulationElementShape) => _clientRectangle.Contains(simulationElementShape.GetBounds());
    }
}
