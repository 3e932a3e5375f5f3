/*
 * A data-free domain event whose type is its entire message; its only member is the empty public
 * constructor.
 */
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events
{
    /// <summary>
    /// Сохранены уникальные модификаторы привязанных переменных
    /// </summary>
    public class VariableUniqueIdModificatorStoredEvent : DomainEvent
    {
        #region Constructors

        public VariableUniqueIdModificatorStoredEvent()
        { }

        #endregion
    }
}
