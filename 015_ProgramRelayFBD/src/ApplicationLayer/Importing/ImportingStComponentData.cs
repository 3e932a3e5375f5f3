/*
 * Wraps the serialized bytes of one ST component for clipboard transfer; marked serializable for
 * that purpose.
 */
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.Importing
{
    [Serializable]
    public sealed class ImportingStComponentData
    {
        public ImportingStComponentData(IReadOnlyCollection<byte> data)
        {
            Data = data;
        }

        public IReadOnlyCollection<byte> Data { get; }
    }
}
