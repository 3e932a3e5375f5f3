/*
 * An exception with only an empty constructor and a message constructor, so it cannot wrap an
 * inner exception as its cause.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions
{
    /// <summary>
    /// Исключение, когда описание контейнера не найдено.
    /// </summary>
    public class ContainerDescriptionNotFoundException : Exception
    {
        #region Конструкторы

        public ContainerDescriptionNotFoundException()
        { }

        public ContainerDescriptionNotFoundException(string message)
            :base(message)
        { }

        #endregion
    }
}
