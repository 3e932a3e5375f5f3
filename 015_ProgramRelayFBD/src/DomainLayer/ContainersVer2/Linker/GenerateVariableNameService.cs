using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Linker
{
    /// <summary>
    /// сервис по генерации имён переменных контейнера
    /// </summary>
    public sealed class GenerateVariableNameService : IGenerateVariableNameService
    {
        private readonly ContainersSection _containersSection;

        public GenerateVariableNameService(ContainersSection containersSection)
        {
            _containersSection = containersSection;
        }

        #region Implementation of IGenerateVariableNameService

        /// <summary>
        /// получить имя переменной по имени контейнера
        /// </summary>
        /// <param name="containerName">имя контейнера</param>
        /// <returns></returns>
        public string GetVariableNameByContainerName(string containerName)
        {
            string variableName = _containersSection.GetVariableNameByContainerName(containerName);

            // A null result means no name is stored yet, so one is generated and saved; later
            // calls for the same container return the stored name unchanged.
            if (variableName == null)
            {
                // пытаемся сгенерить имя.
                variableName = GetVariableName(containerName);

                _containersSection.SetVariableName(variableName, containerName);
            }

            return variableName;
        }

        /// <summary>
        /// генерирует имя переменной по имени контейнера
        /// </summary>
        /// <param name="containerName"></param>
        /// <returns></returns>
        private static string GetVariableName(string containerName)
        {
            // An empty container name gives an empty variable name, and that empty name is still
            // stored by the caller.
            if (containerName.Length == 0)
            {
                return string.Empty;
            }

            // замена '$' на '_'
            if (containerName.Contains('$'.ToString()))
            {
                containerName = containerName.Replace('$', '_');
            }

            // Example: "Timer$1 out" becomes "timer_1_out": '$' and spaces turn into '_' and only
            // the first letter is lowered.
            var data = containerName.ToCharArray();

            // первый символ имени переменной в нижнем регистре
            if (char.IsUpper(data[0]))
            {
                data[0] = char.ToLowerInvariant(data[0]);
            }

            return new string(data).Replace(' ', '_');
        }

        #endregion
    }
}
