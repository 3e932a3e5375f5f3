/*
 * Matches the function block metadata contract, but for ST functions: asynchronous stream writing
 * and reading, plus exchange through an IMetaDataSerializer.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
    public interface IFunctionMetaDataSerializer
    {
        /// <summary>
        /// Here the stream-writing method is named SerializeMetaDataToStream instead of
        /// SerializeToStream.
        /// </summary>
        public Task SerializeMetaDataToStream(Stream stream, Guid functionUniqueId, ExtensionProgramElementMetaData metaData);
        public Task DeserializeFromStream(Stream stream);
        void Serialize(IMetaDataSerializer serializer);
        void Deserialize(IMetaDataSerializer serializer);
    }
}
