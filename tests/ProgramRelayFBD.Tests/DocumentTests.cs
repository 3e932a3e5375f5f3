/*
 * Tests how the document layer assembles function blocks from snapshots, suspends undo history
 * during unrecorded actions, and merges program rebuild requests made while compiling is paused.
 * CountingUpdateService replaces the document's update service so that the number of rebuild
 * requests reaching it can be counted.
 */
using System;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Nevron.Dom;
using ProgramRelayFBD.DomainLayer.ST;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class DocumentTests
    {
        [Fact]
        public void FunctionBlockFromSnapshotPutsVariablesAndInstancesInTheirPlaces()
        {
            // The variables come with index array {1} and the instances with {0}, so the merged
            // Variables list is expected as timer at 0 and counter at 1. The arrays therefore give
            // positions, not list order.
            var snapshot = new FunctionBlockSnapshot(Guid.NewGuid(),
                Array.Empty<FunctionBlockInputSnapshot>(), Array.Empty<FunctionBlockOutputSnapshot>(),
                "FB1", null, false, "", Guid.NewGuid(),
                new[] { new FunctionalBlockVariableSnapshot(new VariableSnapshot("counter", StorageType.Private, VariableType.UInt), null, Array.Empty<DomainLayer.ST.ArrayRange>()) },
                new[] { 1 },
                new[] { new VariableAsFbInstanceSnapshot(new VariableSnapshot("timer", StorageType.Private, VariableType.FunctionalBlock), "TON") },
                new[] { 0 },
                Guid.NewGuid(), Array.Empty<Guid>(), null);

            var block = new FunctionBlock(snapshot);

            Assert.Equal(new[] { "timer", "counter" }, block.Variables.Select(item => item.Name));
            Assert.IsType<VariableAsFbInstance>(block.Variables[0]);
            Assert.IsType<FunctionalBlockVariable>(block.Variables[1]);
        }

        [Fact]
        public void UnrecordedActionRunsWithHistoryPausedAndResumesIt()
        {
            var document = new DrawingDocument(new DeviceDescription());
            var history = (HistoryManager)document.GetServiceOfType(typeof(HistoryManager));
            // Starting from Stopped means the later Paused check proves the action actually ran.
            var statusInside = ServiceStatus.Stopped;

            // History must be Paused inside the action and back to Running after it.
            document.RunUnrecordedAction(() => statusInside = history.Status);

            Assert.Equal(ServiceStatus.Paused, statusInside);
            Assert.Equal(ServiceStatus.Running, history.Status);
        }

        [Fact]
        public async System.Threading.Tasks.Task RebuildsAskedForWhileCompilingIsPausedBecomeOne()
        {
            var document = new DrawingDocument(new DeviceDescription());
            var program = new CountingUpdateService();
            document.SetUpdateProgramService(program);

            // Two requests made inside the pause reach the service zero times. Once the pause
            // ends, they arrive as exactly one request.
            await document.PauseCompilingServiceAsync(() =>
            {
                document.SetNeedUpdateProgram();
                document.SetNeedUpdateProgram();
                Assert.Equal(0, program.Requests);
                return System.Threading.Tasks.Task.FromResult(true);
            });

            Assert.Equal(1, program.Requests);
        }

        private sealed class CountingUpdateService : IUpdateUserProgramService
        {
            public int Requests { get; private set; }

            public void SetNeedUpdateProgram() => Requests++;

            public System.Threading.Tasks.Task CancelUpdateProgram() => System.Threading.Tasks.Task.FromResult(true);
        }
    }
}
