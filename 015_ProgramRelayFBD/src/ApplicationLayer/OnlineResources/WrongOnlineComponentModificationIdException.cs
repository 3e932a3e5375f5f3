using System;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    /// <summary>
    /// Исключение для случая, когда идентификатор модификации компонента, загружаемого в проект, не совпадает с ожидаемым.
    /// </summary>
    public class WrongOnlineComponentModificationIdException : Exception
    {
        /// <summary>
        /// The device loader catches this and reports the library error rather than the
        /// missing-file error.
        /// </summary>
        public WrongOnlineComponentModificationIdException() : base()
        {
        }
    }
}
