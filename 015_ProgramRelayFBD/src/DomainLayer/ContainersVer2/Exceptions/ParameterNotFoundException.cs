using System;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions
{
    /// <summary>
    /// Исключение для случая, когда в контейнере параметр с заданным UniqueModificator не надется
    /// </summary>
    public class ParameterNotFoundException : Exception
    {
        #region Constructor

        public ParameterNotFoundException()
        { }

        /// <summary>
        /// The container name is kept separately from the message; the parameterless form leaves it
        /// null.
        /// </summary>
        public ParameterNotFoundException(string message, string containerName)
            :base(message)
        {
            ContainerName = containerName;
        }
        #endregion

        #region public property

        /// <summary>
        /// Имя контейнера на котором произошла ошибка
        /// </summary>
        public String ContainerName { get; }

        #endregion
    }
}
