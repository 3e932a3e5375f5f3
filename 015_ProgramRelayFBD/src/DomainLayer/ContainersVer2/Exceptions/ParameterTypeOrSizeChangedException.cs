using System;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions
{
    /// <summary>
    /// Исключение для случая, когда для параметра изменился тип или размер
    /// </summary>
    public class ParameterTypeOrSizeChangedException : Exception
    {
        #region Constructor

        public ParameterTypeOrSizeChangedException()
        { }

        /// <summary>
        /// The container name is kept separately from the message; the parameterless form leaves it
        /// null.
        /// </summary>
        public ParameterTypeOrSizeChangedException(string message, string containerName)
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
