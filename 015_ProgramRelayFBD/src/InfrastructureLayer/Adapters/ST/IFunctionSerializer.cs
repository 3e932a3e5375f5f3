/*
 * Has the same shape as IFunctionBlockSerializer, but for ST functions: bytes out, string in,
 * selective writing by Guid, and adding as new from an ST program element serializer.
 */
using System;
using System.Collections.Generic;
using DomainTemplates;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
    public interface IFunctionSerializer
    {
        public SerializeOnlyResult SerializeOnly(IEnumerable<Guid> functions, IStProgramElementSerializer serializer);
        void AddAsNewFrom(IStProgramElementSerializer serializer, IEventDispatcher eventDispatcher);
        ReadOnlyMemory<byte> Serialize();
        public void Deserialize(string data);
    }
}
