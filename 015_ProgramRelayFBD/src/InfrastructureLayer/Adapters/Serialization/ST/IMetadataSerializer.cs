using System.Collections.Generic;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST
{
    /// <summary>
    /// Gathers metadata models of all types; Get returns those of the requested type.
    /// </summary>
    public interface IMetaDataSerializer
    {
        /// <summary>
        /// Добавляет метаданные элементов для сериализации
        /// </summary>
        void Add(IEnumerable<BaseMetaDataStoreModel> storeModels);
        /// <summary>
        /// Десериализует информацию о метаданных
        /// </summary>
        IEnumerable<T> Get<T>() where T : BaseMetaDataStoreModel;
    }
}
