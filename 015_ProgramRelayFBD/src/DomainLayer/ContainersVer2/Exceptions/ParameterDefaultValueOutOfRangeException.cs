using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions
{
    /// <summary>
    /// Исключение для случая, когда значение по умолчанию для параметра вне диапазона
    /// </summary>
    public class ParameterDefaultValueOutOfRangeException : Exception
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, so InvalidParametersNames can be
        /// null.
        /// </summary>
        private readonly string[] _parametersNames;

        public ParameterDefaultValueOutOfRangeException()
        { }

        /// <summary>
        /// The names are copied into an array once, so later changes to the source sequence are not
        /// seen.
        /// </summary>
        public ParameterDefaultValueOutOfRangeException(IEnumerable<string> invalidParametersNames)
        {
            _parametersNames = invalidParametersNames.ToArray();
        }

        public string[] InvalidParametersNames => _parametersNames;
    }
}
