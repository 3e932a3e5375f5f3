using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Помимо всего прочего представляет элемент который был сохранен
    /// в версии приложения, являющейся ниже чем 3.3.165.0 
    /// </summary>
    /// <remarks>
    /// В версии <see cref="Version.Parse"/>(3.3.165.0) был изменен механизм 
    /// сохранения сетевых переменных чтения. Если к примеру какой-либо элемент 
    /// был сохранен в версии более ранней чем та что я сейчас указал, нужно 
    /// выполнить логику замены заголовка, содержимого элемента 
    /// в соответствии с новым механизмом
    /// </remarks>
    public sealed class OldElementNetReadingDiscoveredEvent : DomainEvent
    {
        /// <summary>
        /// The version is stored in the element layout format. Subscribers compare it with the
        /// version that changed how network read variables are saved, and rewrite the title and
        /// content of older elements.
        /// </summary>
        public OldElementNetReadingDiscoveredEvent(int elementVersion, ElementNetReading element)
        {
            ElementVersion = elementVersion;
            this.Element = element;
        }

        /// <summary>
        /// Представляет версию элемента в формате <see cref="ElementLayoutData.ElementVersion"/>
        /// </summary>
        public int ElementVersion { get; }

        /// <summary>
        /// Представляет элемент, ссылающийся на сетевую переменную
        /// </summary>
        public ElementNetReading Element { get; }
    }
}
