/*
 * Holds one compatibility failure: the failing element, the element to show the user, the error
 * text and a component name.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.Services
{
    /// <summary>
    /// Контейнерный класс, хранящий ошибку совместимости для неподходящего элемента.
    /// </summary>
    internal sealed class UnsupportedElementInfo
    {
        internal Element Element { get; }

        /// <summary>
        /// For an element nested inside macros, this is the outermost macro on the document.
        /// Otherwise it is the element itself.
        /// </summary>
        internal Element VisibleElement { get; }

        internal string ErrorMessage { get; }

        internal string ComponentName { get; }

        internal UnsupportedElementInfo(
            Element element,
            Element visibleElement,
            string errorMessage,
            string componentName)
        {
            // Any null argument throws ArgumentNullException, so all four properties are never
            // null.
            Element = element ?? throw new ArgumentNullException(nameof(element));
            VisibleElement = visibleElement ?? throw new ArgumentNullException(nameof(visibleElement));
            ErrorMessage = errorMessage ?? throw new ArgumentNullException(nameof(errorMessage));
            ComponentName = componentName ?? throw new ArgumentNullException(nameof(componentName));
        }
    }
}
