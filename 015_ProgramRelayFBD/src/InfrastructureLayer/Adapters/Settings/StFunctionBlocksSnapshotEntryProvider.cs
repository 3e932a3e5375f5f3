/*
 * Wraps the serialized ST function blocks in a snapshot entry named "StFunctionBlocks". The entry
 * is flagged empty when the serializer returns no bytes.
 */
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings
{
    public sealed class StFunctionBlocksSnapshotEntryProvider : IStFunctionBlocksSnapshotEntryProvider
    {
        private readonly IFunctionBlockSerializer _functionBlockSerializer;

        public StFunctionBlocksSnapshotEntryProvider(IFunctionBlockSerializer functionBlockSerializer)
        {
            _functionBlockSerializer = functionBlockSerializer ?? throw new ArgumentNullException(nameof(functionBlockSerializer));
        }

        public ProjectSnapshotEntry GetEntry()
        {
            // Serialize is called again on every request. An empty result is only recorded in the
            // flag, and the entry is still returned.
            var data = _functionBlockSerializer.Serialize();

            return new ProjectSnapshotEntry(
                "StFunctionBlocks",
                data,
                data.IsEmpty);
        }
    }
}
