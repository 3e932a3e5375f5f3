/*
 * Declares the contract that turns Guid-keyed document store models into serialized data, either
 * as a string or written to a stream, and reads such a string back into a dictionary.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Nevron.Diagram;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization
{
    /// <summary>
    /// Сериализатор/десериализатор документа проекта во внутренний JSON формат
    /// <see cref="IDocumentModel"/>
    /// </summary>
    public interface IDocumentModelSerializer
    {
        string Serialize(IReadOnlyDictionary<Guid, BaseDocumentStoreModel> models);
        /// <summary>
        /// The caller supplies the stream and must await the returned task before reading or
        /// closing it.
        /// </summary>
        Task SerializeToStream(IReadOnlyDictionary<Guid, BaseDocumentStoreModel> models, Stream stream);
        Dictionary<Guid, BaseDocumentStoreModel> Deserialize(string serializedData);
    }
}
