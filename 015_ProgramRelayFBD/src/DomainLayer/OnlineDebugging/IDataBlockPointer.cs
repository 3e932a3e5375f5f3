using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    /// <summary>
    /// Интерфейс для получения среза массива данных, находящегося в отдельном блоке
    /// </summary>
    public interface IDataBlockPointer
    {
        /// <summary>
        /// Получить данные
        /// </summary>
        /// <param name="data">Массив данных всех блоков</param>
        /// <returns>Данные</returns>
        IEnumerable<byte> GetData(IEnumerable<byte> data);
    }
}
