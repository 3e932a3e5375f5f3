/*
 * Gives an element no pointer reaction. One shared instance sets the element's style to a clone
 * with the default cursor and attaches itself as the element's service. It ignores double clicks
 * and mouse-down events.
 */
#nullable enable

using Nevron.Diagram;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public sealed class EmptyMouseActionService : IElementMouseActionService
    {
        #region Constructors

        private EmptyMouseActionService()
        {
        }

        #endregion Constructors

        #region Properties

        public static IElementMouseActionService Instance { get; } = new EmptyMouseActionService();

        #endregion Properties

        #region Methods

        public void InitializeElement(Element element)
        {
            var fakeStyle = (NStyle)element.Style.Clone();
            // A style without an interactivity style gets a new one, so the default cursor is set
            // in both cases.
            if (fakeStyle.InteractivityStyle == null)
            {
                fakeStyle.InteractivityStyle = new NInteractivityStyle { Cursor = { Type = CursorType.Default } };
            }
            else
            {
                fakeStyle.InteractivityStyle.Cursor.Type = CursorType.Default;
            }
            element.Style = fakeStyle;
            element.MouseActionService = this;
        }

        public void HandleDoubleClick(Element element, INView drawingView)
        {
        }

        public void HandleMouseDown(NMouseEventArgs args)
        {
        }

        #endregion Methods
    }
}
