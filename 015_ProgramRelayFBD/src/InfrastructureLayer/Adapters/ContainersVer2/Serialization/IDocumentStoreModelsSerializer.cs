/*
 * Exposes one call that yields document store models keyed by their Guid.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization
{
    public interface IDocumentStoreModelsSerializer
    {
        Dictionary<Guid, BaseDocumentStoreModel> GetStoreModels();
    }
}
