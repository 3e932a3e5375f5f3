/*
 * Wraps the serialized ST functions in a snapshot entry named "StFunctions". The entry is flagged
 * empty when the serializer returns no bytes.
 */
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings
{
    public sealed class StFunctionsSnapshotEntryProvider : IStFunctionsSnapshotEntryProvider
    {
        private readonly IFunctionSerializer _functionSerializer;

        public StFunctionsSnapshotEntryProvider(IFunctionSerializer functionSerializer)
        {
            _functionSerializer = functionSerializer ?? throw new ArgumentNullException(nameof(functionSerializer));
        }

        public ProjectSnapshotEntry GetEntry()
        {
            // Serialize is called again on every request. An empty result is only recorded in the
            // flag, and the entry is still returned.
            var data = _functionSerializer.Serialize();

            return new ProjectSnapshotEntry(
                "StFunctions",
                data,
                data.IsEmpty);
        }
    }
}
