using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Обеспечивает изменение форматирования файлов шаблонов устройств
    /// </summary>
    internal interface IReformatDeviceTemplatesService
    {
        /// <summary>
        /// Вносит изменения в файлы устройств. Каждый файл - имеет расширение
        /// mom или moe, только при условии, что существует соответствующее xrelay
        /// файлы могут находиться во вложенных подкаталогах
        /// </summary>
        /// <returns>Массив файлов, для которых были правлены шаблоны. Или несуществующие файлы</returns>
        public Task<IEnumerable<string>> ConvertFiles(IEnumerable<string> fileNames);        
    }
}
