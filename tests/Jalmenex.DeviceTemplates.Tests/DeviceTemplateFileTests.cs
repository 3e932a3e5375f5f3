/*
 * Round-trips device templates through DeviceTemplateSerializer. A template store model and its
 * metadata are added, serialized, written to a file or a memory stream, and read back by the file
 * reader, the serializer or DeviceMetaDataReader. Each test instance creates its own temporary
 * folder in the constructor and deletes it with its contents in Dispose, so tests do not share
 * files. The metadata reader tests also check the chain of readers: a component type the reader
 * does not handle is passed to the next reader, and the call fails when there is none.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.DeviceTemplates.DomainLayer;
using Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters;
using Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters.Serialization;
using Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters.StoreModels;
using Jalmenex.DeviceTemplates.InfrastructureLayer.Details;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using Xunit;

namespace Jalmenex.DeviceTemplates.Tests
{
    public sealed class DeviceTemplateFileTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID in the folder name keeps the folders of different test instances apart.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dvtpe-" + Guid.NewGuid().ToString("N"));

        public DeviceTemplateFileTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Builds one device with a single Float32 variable and fills its stored fields with
        /// non-default values. A field dropped by the serializer then shows up as a mismatch on
        /// reading.
        /// </summary>
        private static DeviceStoreModel CreateTemplate()
        {
            var deviceId = Guid.NewGuid();
            var template = new DeviceTemplateStoreModel
            {
                Version = 2,
                UniqueId = deviceId,
                Address = 17,
                Rs485Mode = 1,
                IsElderByteForward = true,
                Polling = 250,
                TimeOut = 300,
                Attempts = 3,
                Comment = "Насос",
                IpAddress = new byte[] { 192, 168, 0, 5 },
                Port = 502,
                VariableNamesPrefix = "P_",
                VariableNamesPostfix = "_1",
                VariableModels = new[]
                {
                    new VariableStoreModel
                    {
                        UniqueId = Guid.NewGuid(), Name = "Pressure", DataType = (int)VariableType.Float32,
                        Register = 40, RegisterCount = 2, ReadFunction = 3, Comment = "bar",
                        OwnerDeviceId = deviceId, WritedVariableToChanged = true
                    }
                }
            };

            // The metadata shares the template's UniqueId and lists one variable that mirrors the
            // template's Pressure variable. CreationDateTime is left unset, and the reading tests
            // rely on that.
            var metaData = new DeviceMetaData
            {
                Name = "Pump",
                UniqueId = deviceId,
                ModificationId = Guid.NewGuid(),
                GroupName = "Pumps",
                Author = "Ivanov",
                Description = "Pump controller",
                ModificationDateTime = new DateTime(2024, 3, 1, 12, 30, 0, DateTimeKind.Utc),
            };
            metaData.Tags.Add("pump");
            metaData.Variables.Add(new DeviceMetaDataVariable("Pressure", VariableType.Float32, 40, "bar"));

            // The metadata is stored as a snapshot converted into its store model.
            return new DeviceStoreModel(template, DeviceMetaDataStoreModel.From(metaData.CreateSnapshot()));
        }

        [Fact]
        public async Task TemplateWrittenToFile_ReadsBackWithTheSameTemplateAndMetaData()
        {
            var stored = CreateTemplate();
            var writer = new DeviceTemplateSerializer();
            writer.Add(stored);
            var fileName = Path.Combine(_folder, "pump.dvtpe");

            // Writing and reading go through a real file in the test folder. The reader's result
            // is materialized as an array and passed to Deserialize.
            await new WriteDataToFileService().Write(writer.Serialize(), fileName);
            var reader = new DeviceTemplateSerializer();
            reader.Deserialize((await new ReadDeviceTemplateFromFileService().Read(new[] { fileName })).ToArray());

            // Exactly one template must come back from the file.
            var read = Assert.Single(reader.LoadAll());
            Assert.Equal(stored.Template.UniqueId, read.Template.UniqueId);
            Assert.Equal(17u, read.Template.Address);
            Assert.Equal(new byte[] { 192, 168, 0, 5 }, read.Template.IpAddress);
            Assert.Equal("Насос", read.Template.Comment);
            Assert.Equal("P_", read.Template.VariableNamesPrefix);
            var variable = Assert.Single(read.Template.VariableModels);
            Assert.Equal("Pressure", variable.Name);
            Assert.Equal(2, variable.RegisterCount);
            Assert.True(variable.WritedVariableToChanged);

            Assert.Equal("Pump", read.MetaData.Name);
            Assert.Equal(stored.MetaData.ModificationId, read.MetaData.ModificationId);
            Assert.Equal(new[] { "pump" }, read.MetaData.Tags);
            // The creation time was never set, so it reads back as null in the store model. The
            // modification time keeps its value.
            Assert.Null(read.MetaData.CreationDateTime);
            Assert.Equal(stored.MetaData.ModificationDateTime, read.MetaData.ModificationDateTime);
            Assert.Equal((int)VariableType.Float32, Assert.Single(read.MetaData.VariableMetaDataModels).DataType);
        }

        [Fact]
        public async Task MetaDataReader_ReadsTheMetaDataOfATemplate()
        {
            var serializer = new DeviceTemplateSerializer();
            serializer.Add(CreateTemplate());
            // ReadFromZipStreamAsync reads straight from the serializer's output bytes.
            using var stream = new MemoryStream(serializer.Serialize().ToArray());

            // For the Device component type, the reader returns a DeviceMetaData built from the
            // stored metadata.
            var metaData = Assert.IsType<DeviceMetaData>(
                await new DeviceMetaDataReader().ReadFromZipStreamAsync(stream, ComponentTypesEnum.Device));

            Assert.Equal("Pump", metaData.Name);
            Assert.Equal("Pumps", metaData.GroupName);
            Assert.Equal(ComponentTypesEnum.Device, metaData.Type);
            // The modification time comes back as UTC. The unset creation time is
            // default(DateTime) in the domain object rather than null. An image is supplied even
            // though the template set none.
            Assert.Equal(DateTimeKind.Utc, metaData.ModificationDateTime.Kind);
            Assert.Equal(default, metaData.CreationDateTime);
            Assert.NotNull(metaData.Image);
            var variable = Assert.Single(metaData.Variables);
            Assert.Equal(VariableType.Float32, variable.VariableDataType);
            Assert.Equal(40u, variable.VariableRegister);
        }

        [Fact]
        public async Task MetaDataReader_HandsOtherComponentsOn_AndRefusesThemWithoutANextReader()
        {
            var serializer = new DeviceTemplateSerializer();
            serializer.Add(CreateTemplate());
            using var stream = new MemoryStream(serializer.Serialize().ToArray());
            var next = new RecordingReader();

            // Macro is not handled by the device reader, so the request goes to the next reader,
            // which records the type it was given.
            await new DeviceMetaDataReader(next).ReadFromZipStreamAsync(stream, ComponentTypesEnum.Macro);

            Assert.Equal(ComponentTypesEnum.Macro, next.Requested);
            // With no next reader, the same Macro request throws InvalidOperationException.
            await Assert.ThrowsAsync<InvalidOperationException>(
                () => new DeviceMetaDataReader().ReadFromZipStreamAsync(stream, ComponentTypesEnum.Macro));
        }

        [Fact]
        public async Task FileThatIsNotATemplate_IsRefused()
        {
            var fileName = Path.Combine(_folder, "notes.dvtpe");
            // A JSON file with the template extension but not in the template format must make
            // Read throw InvalidOperationException.
            File.WriteAllText(fileName, "{ \"Version\": 2 }");

            await Assert.ThrowsAsync<InvalidOperationException>(
                () => new ReadDeviceTemplateFromFileService().Read(new[] { fileName }));
        }

        private sealed class RecordingReader : Jalmenex.ExternalInterfaces.Interfaces.IMetaDataReader
        {
            public ComponentTypesEnum Requested { get; private set; }

            public Task<ComponentMetaDataBase> ReadFromZipStreamAsync(Stream stream, ComponentTypesEnum componentType)
            {
                Requested = componentType;
                return Task.FromResult<ComponentMetaDataBase>(null);
            }

            public Task<ComponentMetaDataBase> ReadFromStreamAsync(Stream stream, ComponentTypesEnum componentType)
            {
                Requested = componentType;
                return Task.FromResult<ComponentMetaDataBase>(null);
            }
        }
    }
}
