/*
 * Accepts ST program element store models through Add, returns them by store model type through
 * Get<T>, and writes to or reads from a stream asynchronously.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST
{
    /// <summary>
    /// Сериализатор информации о программной структуре ST
    /// </summary>
    public interface IStProgramElementSerializer
    {
        void Add(IEnumerable<BaseProgramElementStoreModel> storeModels);
        IEnumerable<T> Get<T>() where T : BaseProgramElementStoreModel;
        Task SerializeToStream(Stream stream);
        Task DeserializeFromStream(Stream stream);
    }
}
