using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization
{
    /// <summary>
    /// Сериализатор данных преобразования идентификаторов переменных
    /// </summary>
    public interface IUniqueIdModificatorSerializer
    {
        /// <summary>
        /// Получает данные для сериализации
        /// </summary>
        IEnumerable<VariableUniqueIdModificatorStoreModel> Get();
    }
}
