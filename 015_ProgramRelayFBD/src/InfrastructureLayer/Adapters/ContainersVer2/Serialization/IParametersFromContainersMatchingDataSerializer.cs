/*
 * Provides stored parameter-matching records as a sequence;
 * IParametersFromContainersMatchingSerializer.Deserialize takes this interface as its data source.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization
{
    public interface IParametersFromContainersMatchingDataSerializer
    {
        /// <summary>
        /// Получает кэш сопоставления параметров
        /// </summary>
        IEnumerable<ParametersFromContainersMatchingStoreModel> Get();
    }
}
