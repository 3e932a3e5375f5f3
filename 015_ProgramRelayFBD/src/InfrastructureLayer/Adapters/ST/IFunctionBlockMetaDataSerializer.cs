/*
 * Handles function block metadata in two ways: asynchronous stream writing of one block's metadata
 * by Guid and reading a stream back, or synchronous exchange through an IMetaDataSerializer.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
    public interface IFunctionBlockMetaDataSerializer
    {
        public Task SerializeToStream(Stream stream, Guid functionBlockUId, ExtensionProgramElementMetaData metaData);
        public Task DeserializeFromStream(Stream stream);
        void Serialize(IMetaDataSerializer serializer);
        void Deserialize(IMetaDataSerializer serializer);
    }
}
