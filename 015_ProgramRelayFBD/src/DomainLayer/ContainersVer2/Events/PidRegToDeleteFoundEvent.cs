/*
 * A marker domain event with no data; subscribers react to its type alone.
 */
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events
{
    /// <summary>
    /// найден pid-регулятор для удаления
    /// </summary>
    public class PidRegToDeleteFoundEvent : DomainEvent
    {
        #region Constructors

        public PidRegToDeleteFoundEvent()
        { }

        #endregion
    }
}
