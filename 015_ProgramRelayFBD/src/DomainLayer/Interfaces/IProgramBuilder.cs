using System.Collections.Generic;
using Jalmenex.DeviceContainersVer2;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    /// <summary>
    /// Предоставляет интерфейс для программ, создающих программу для ПР 
    /// </summary>
    public interface IProgramBuilder
    {
        /// <summary>
        /// Возвращает описание интерфейсов связей устройства
        /// </summary>
        /// <returns></returns>
        IEnumerable<DescriptionItem> GetLinkDescriptors();

        /// <summary>
        /// Переменные устройства
        /// </summary>
        /// <returns></returns>
        IEnumerable<DescriptionItem> GetLogicDescriptors();
    }
}
