using Jalmenex.ExternalInterfaces.Interfaces;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Представляет событие возникающее при проверке элементов на соответствие текущей платформе<br></br>
    /// Возникает только в том случае если элемент не соответствует <see cref="IPlatform"/>
    /// </summary>
    public sealed class ElementNotCompatibleWithDeviceEvent : DomainEvent
    {
        /// <summary>
        /// The message is expected to be localized, since it is shown to the user as is. The
        /// element is the one that failed the platform check.
        /// </summary>
        internal ElementNotCompatibleWithDeviceEvent(Element element, string message)
        {
            Message = message;
            this.Element = element;
        }

        /// <summary>
        /// Возвращает выбранный <see cref="Element"/> объект
        /// </summary>
        public Element Element { get; }

        /// <summary>
        /// Локализованное строковое сообщение об ошибке
        /// </summary>
        public string Message { get; }
    }
}
