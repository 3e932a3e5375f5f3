using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Services
{
    /// <summary>
    /// Проверяет элементы документа на совместимость с устройством.
    /// </summary>
    /// <remarks>
    /// Рекурсивно обходит документ и все вложенные макросы.
    /// Возвращает элементы, которые реализуют <see cref="IExclusiveElement"/>
    /// и не совместимы с текущим устройством.
    /// <para>
    /// Процесс выполняет:
    /// <list type="bullet">
    /// <item><description>Проверяет совместимость каждого элемента с устройством по <see cref="DeviceDescription"/></description></item>
    /// <item><description>Рекурсивно проверяет элементы в документах всех макросов</description></item>
    /// <item><description>Собирает все несовместимые элементы в список <see cref="UnsupportedElementInfo"/></description></item>
    /// </list>
    /// </para>
    /// </remarks>
    internal sealed class UnsupportedElementCompatibilityService
    {
        /// <summary>
        /// Находит элементы, несовместимые с текущим устройством.
        /// </summary>
        /// <param name="document">Активный документ для проверки.</param>
        /// <param name="deviceDescription">Описание текущего устройства или подключения.</param>
        /// <returns>Коллекция несовместимых элементов.</returns>
        /// <exception cref="ArgumentNullException">
        /// Выбрасывается, если <paramref name="document"/> равен <c>null</c>, или если <paramref name="deviceDescription"/> равен <c>null</c>.
        /// </exception>
        internal IReadOnlyList<UnsupportedElementInfo> FindInDocument(DrawingDocument document, DeviceDescription deviceDescription)
        {
            // Both arguments are checked here because Collect assumes them non-null.
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            if (deviceDescription == null)
                throw new ArgumentNullException(nameof(deviceDescription));

            var result = new List<UnsupportedElementInfo>();
            // A null root macro marks the top level: elements found there are their own visible
            // element.
            Collect(
                document.ActiveLayer.Nodes.OfType<Element>(),
                deviceDescription,
                null,
                result
            );

            return result;
        }

        /// <summary>
        /// Walks a set of elements and, depth-first, the document of every nested macro, appending
        /// each element whose device check fails.
        /// </summary>
        private static void Collect(
            IEnumerable<Element> elements,
            DeviceDescription deviceDescription,
            ProgramRelayFBD.Macroes.ElementMacro visibleRootMacro,
            ICollection<UnsupportedElementInfo> result)
        {
            foreach (var element in elements)
            {
                // Only IExclusiveElement elements are checked; all others count as supported.
                if (element is IExclusiveElement exclusive &&
                    !exclusive.CheckCompatibility(deviceDescription, out var errorMessage))
                {
                    // For an element inside macros the visible element is the outermost macro on
                    // the top-level diagram, so the user is shown a block they can actually
                    // select.
                    result.Add(new UnsupportedElementInfo(
                        element,
                        visibleRootMacro ?? element,
                        errorMessage,
                        element.Title
                    ));
                }

                // The macro itself is checked before its content, so an incompatible macro is
                // listed ahead of its inner elements.
                if (element is ProgramRelayFBD.Macroes.ElementMacro macro &&
                    macro.MacroDocument is ProgramRelayFBD.Macroes.Macro innerMacroDoc)
                {
                    // The root macro is fixed at the first level of nesting; deeper macros keep
                    // pointing to that same outer block.
                    Collect(
                        innerMacroDoc.GetActiveLayerNodes().OfType<Element>(),
                        deviceDescription,
                        visibleRootMacro ?? macro,
                        result
                    );
                }
            }
        }
    }
}
