/*
 * Serializes function blocks to bytes and reads them back from a string. It can also write only
 * the blocks chosen by Guid into an ST program element serializer, and add blocks from one as new,
 * using an event dispatcher.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
    public interface IFunctionBlockSerializer
    {
        ReadOnlyMemory<byte> Serialize();
        public void Deserialize(string data);
        public SerializeOnlyResult SerializeOnly(IEnumerable<Guid> programElements, IStProgramElementSerializer serializer);
        void AddAsNewFrom(IStProgramElementSerializer serializer, IEventDispatcher eventDispatcher);
    }
}
