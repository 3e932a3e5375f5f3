using System;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions
{
    /// <summary>
    /// Исключение для случая, когда для параметра изменилось значение входа или выхода
    /// </summary>
    public class ParameterAsInputOrOutputChangedException : Exception
    {
        #region Constructor

        public ParameterAsInputOrOutputChangedException()
        { }

        /// <summary>
        /// The container name is stored so the caller can show where the error happened; the
        /// parameterless form leaves it null.
        /// </summary>
        public ParameterAsInputOrOutputChangedException(string message, string containerName)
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
