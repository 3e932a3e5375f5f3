/*
 * Moves variable identifier conversion records both ways: GetStoreModels yields them for storing,
 * and Deserialize reads them from an IUniqueIdModificatorSerializer, whose Get returns the same
 * record type.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization
{
    /// <summary>
    /// Сериализатор данных преобразования идентификаторов переменных
    /// </summary>
    public interface IVariableUniqueIdModificatorSerializer
    {
        IEnumerable<VariableUniqueIdModificatorStoreModel> GetStoreModels();
        void Deserialize(IUniqueIdModificatorSerializer serializer);
    }
}
