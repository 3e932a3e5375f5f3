/*
 * Tests of project services: the recent-file list of ConfigApplication,
 * DeployMainDeviceTargetService choosing the device target by its dev value and raising
 * DeviceTargetWasDeployedEvent or refusing obsolete and unknown values,
 * UpdateDeviceFirmwareService deciding whether firmware is written before a user program, and
 * JsonPersistencyManager saving an empty drawing repository and reading its parts back. The
 * private in-memory classes at the end stand in for the target, obsolete-target and firmware
 * repositories and for the firmware writer, which records whether it prompted and wrote. Each test
 * builds its own instances.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.DeviceTargets;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;
using ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.Serialization;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class ProjectServicesTests
    {
        [Fact]
        public void RecentFilesKeepTheLastTenWithTheNewestFirstAndNoRepeat()
        {
            var config = new ConfigApplication();
            // Twelve files, project0 to project11; with ten kept, project0 and project1 drop out.
            for (var i = 0; i < 12; i++)
            {
                config.AddRecentFile(null, $"project{i}.owle");
            }
            // Differs from project5 only in case: after the twelve adds the list is project11 down
            // to project2, and this add must drop project5 and put PROJECT5 first, giving
            // PROJECT5, project11 … project6, project4, project3, project2, still ten.
            config.AddRecentFile(null, "PROJECT5.owle");

            // RecentFile is a non-generic collection, hence OfType.
            var files = config.RecentFile.OfType<string>().ToList();
            Assert.Equal(10, files.Count);
            Assert.Equal("PROJECT5.owle", files[0]);
            Assert.Equal("project11.owle", files[1]);
            Assert.DoesNotContain("project5.owle", files);
            Assert.DoesNotContain("project1.owle", files);
        }

        [Fact]
        public void DeployingTheMainDeviceTellsWhichDeviceTheProjectIsFor()
        {
            var target = new Target("pr200");
            var service = new DeployMainDeviceTargetService(new Targets(target), new ObsoleteTargets(null));
            IDeviceTarget deployed = null;

            // The handler is unregistered when the using block ends, so it does not outlive this
            // call.
            using (DomainEvents.RegisterHandler<DeviceTargetWasDeployedEvent>(ev => deployed = ev.Target))
            {
                service.DeployByDevValue("pr200");
            }

            Assert.True(target.IsDeployed);
            Assert.Same(target, deployed);
        }

        [Fact]
        public void ProjectOfADeviceNoLongerSupportedIsNotOpened()
        {
            // No supported target is known, and the obsolete repository knows only pr110.
            var service = new DeployMainDeviceTargetService(new Targets(), new ObsoleteTargets(new ObsoleteDeviceTargetInfo { DevValue = "pr110", Name = "PR110" }));

            // An obsolete dev value throws its own exception; a value known to neither repository
            // throws InvalidOperationException.
            Assert.Throws<OpenObsoleteDeviceProjectException>(() => service.DeployByDevValue("pr110"));
            Assert.Throws<InvalidOperationException>(() => service.DeployByDevValue("unknown"));
        }

        [Fact]
        public async Task BeforeAProgramIsWrittenTheFirmwareIsWrittenOnlyWhenTheDeviceRunsAnotherOneAndTheUserAgrees()
        {
            var description = new DeviceDescription { Name = "PR200" };
            // isActual is what ShouldNotWriteFirmware answers; agrees is the user's answer to the
            // prompt.
            var actual = new FirmwareWriter(isActual: true, agrees: true);
            var declined = new FirmwareWriter(isActual: false, agrees: false);
            var agreed = new FirmwareWriter(isActual: false, agrees: true);

            // Traced: actual → firmware already current, true with no prompt and no write;
            // declined → prompted, false, nothing written; agreed → prompted, written, true.
            Assert.True(await CreateService(actual).UpdateWhenWriteUserProgram(null, description, null));
            Assert.False(await CreateService(declined).UpdateWhenWriteUserProgram(null, description, null));
            Assert.True(await CreateService(agreed).UpdateWhenWriteUserProgram(null, description, null));

            Assert.Equal(new[] { false, false, true }, new[] { actual.Written, declined.Written, agreed.Written });
            // A current firmware must not even ask the user.
            Assert.False(actual.Prompted);
        }

        [Fact]
        public async Task ProjectFileHoldsTheDocumentsAndNoEntriesForWhatTheProjectLacks()
        {
            // Empty targets, visitors and processors make an empty project.
            var repository = new DrawingDocumentRepository(new Targets(), new ProjectSettingsModelRepository(),
                new VariableUniqueIdModificatorRepository(), new DocumentModelSerializer(Enumerable.Empty<IDocumentStoreModelVisitor>(), Enumerable.Empty<IDocumentStoreModelProcessor>()));
            // Only the drawing repository is given; the other sources are null, and the loads
            // below must find no entries for them.
            var persistencyManager = new JsonPersistencyManager(repository, null, null, null);
            var fileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".owle");
            try
            {
                // Saving twice onto the same path checks that a second save writes over an
                // existing file.
                await persistencyManager.Save(fileName);
                await persistencyManager.Save(fileName);

                // Compares the serialized form, since the loaded value is compared with the
                // repository's own serialization.
                Assert.Equal(repository.Serialize(), await persistencyManager.LoadDrawingDocumentRepository(fileName));
                Assert.Null(await persistencyManager.LoadStFunctions(fileName));
                Assert.Null(await persistencyManager.LoadStFunctionBlocks(fileName));
                Assert.Null(await persistencyManager.LoadVisualizationRepository(fileName));
            }
            finally
            {
                // Runs even when an assertion fails, so no temp file is left behind.
                System.IO.File.Delete(fileName);
            }
        }

        private static UpdateDeviceFirmwareService CreateService(IWriteFirmwareService writeFirmwareService)
        {
            // The firmware repository always offers version 1.2 with three bytes; the other
            // collaborators are null.
            return new UpdateDeviceFirmwareService(new Firmwares(), writeFirmwareService, null, null, null, null);
        }

        /// <summary>
        /// Keeps Deploy and CleanupDeployment in IsDeployed; its dev value also serves as its
        /// device name.
        /// </summary>
        private sealed class Target : IDeviceTarget
        {
            private readonly string _dev;

            public Target(string dev) => _dev = dev;

            public bool IsDeployed { get; private set; }
            public string DeviceName => _dev;
            public string GroupName => string.Empty;
            public Image Image => null;
            public string GetDevParameterValue() => _dev;
            public void Deploy() => IsDeployed = true;
            public void CleanupDeployment() => IsDeployed = false;
            public DeviceDescription GetDeviceDescription() => new DeviceDescription { Dev = _dev };
        }

        /// <summary>
        /// A list of targets; lookups return the first target whose dev value matches exactly, or
        /// null.
        /// </summary>
        private sealed class Targets : IDeviceTargetRepository
        {
            private readonly List<IDeviceTarget> _targets;

            public Targets(params IDeviceTarget[] targets) => _targets = targets.ToList();

            public void AddTarget(IDeviceTarget target) => _targets.Add(target);
            /// <summary>
            /// The macro target is the one whose dev value is "macro".
            /// </summary>
            public IDeviceTarget GetMacroTarget() => GetByDevValue("macro");
            public IDeviceTarget GetByDevValue(string devParameterValue) => _targets.FirstOrDefault(item => item.GetDevParameterValue() == devParameterValue);
            /// <summary>
            /// Returns every target, a macro one included if added.
            /// </summary>
            public IEnumerable<IDeviceTarget> GetAllButMacro() => _targets;
            public IEnumerable<IDeviceTarget> GetByGroupName(string groupName) => Enumerable.Empty<IDeviceTarget>();
        }

        private sealed class ObsoleteTargets : IObsoleteDeviceTargetRepository
        {
            private readonly ObsoleteDeviceTargetInfo _info;

            public ObsoleteTargets(ObsoleteDeviceTargetInfo info) => _info = info;

            /// <summary>
            /// Returns the one stored entry only when its DevValue equals the value asked for;
            /// otherwise, and when no entry is stored, null.
            /// </summary>
            public ObsoleteDeviceTargetInfo GetByDevValue(string devValue) => _info?.DevValue == devValue ? _info : null;
        }

        private sealed class Firmwares : IFirmwareRepository
        {
            public Firmware LoadByDeviceDescription(DeviceDescription description) => new Firmware(FirmwareVersion.FromString("1.2"), new byte[] { 1, 2, 3 });
            public FirmwareVersion LoadVersionOnlyByDeviceDescription(DeviceDescription description) => FirmwareVersion.FromString("1.2");
        }

        /// <summary>
        /// Both write methods set Written and succeed; the prompt sets Prompted and answers agrees.
        /// </summary>
        private sealed class FirmwareWriter : IWriteFirmwareService
        {
            private readonly bool _isActual;
            private readonly bool _agrees;

            public FirmwareWriter(bool isActual, bool agrees)
            {
                _isActual = isActual;
                _agrees = agrees;
            }

            public bool Prompted { get; private set; }
            public bool Written { get; private set; }

            public Task<bool> WriteFirmware(Firmware firmware, IMessageStreamOut messageStreamOut, IShowProgrammingViewService showProgrammingViewService, string text, IDevice device, string deviceName)
            {
                Written = true;
                return Task.FromResult(true);
            }

            public Task<bool> WriteFirmwareToDeadDevice(Firmware firmware, IMessageStreamOut messageStreamOut, IShowProgrammingViewService showProgrammingViewService, string text)
            {
                Written = true;
                return Task.FromResult(true);
            }

            public bool ShowPromptMessage(string deviceName, string version = null)
            {
                Prompted = true;
                return _agrees;
            }

            /// <summary>
            /// True means the device already runs the firmware, so nothing is to be written.
            /// </summary>
            public Task<bool> ShouldNotWriteFirmware(FirmwareVersion firmwareVersion, IDevice device, string deviceName) => Task.FromResult(_isActual);

            public Task CheckDeviceFirmware(IDevice device, string deviceName, FirmwareVersion firmwareVersion) => Task.CompletedTask;
        }
    }
}
