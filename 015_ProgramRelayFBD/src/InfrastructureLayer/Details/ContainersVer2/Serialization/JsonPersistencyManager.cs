using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.Details.Serialization;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.Serialization
{
    /// <summary>
    /// The project file of the JSON format (*.owle): a zip archive with the documents of the
    /// project in the entry "Project", its ST functions and function blocks in "StFunctions" and
    /// "StFunctionBlocks" and the screens of the visualization module in "Visualization", the same
    /// entries that an autosave backup holds. A project without ST code or screens has no such
    /// entries.
    /// </summary>
    internal sealed class JsonPersistencyManager
    {
        private const string ProjectEntryName = "Project";
        private const string StFunctionsEntryName = "StFunctions";
        private const string StFunctionBlocksEntryName = "StFunctionBlocks";
        private const string VisualizationEntryName = "Visualization";

        private readonly DrawingDocumentRepository _drawingDocumentRepository;
        private readonly IModuleVisualization _visualizationModule;
        private readonly IFunctionSerializer _functionSerializer;
        private readonly IFunctionBlockSerializer _functionBlockSerializer;

        public JsonPersistencyManager(DrawingDocumentRepository drawingDocumentRepository, IModuleVisualization visualizationModule,
            IFunctionSerializer functionSerializer, IFunctionBlockSerializer functionBlockSerializer)
        {
            _drawingDocumentRepository = drawingDocumentRepository ?? throw new ArgumentNullException(nameof(drawingDocumentRepository));
            _visualizationModule = visualizationModule;
            _functionSerializer = functionSerializer;
            _functionBlockSerializer = functionBlockSerializer;
        }

        /// <summary>
        /// A file without the documents of a project is no project of this format.
        /// </summary>
        public Task<string> LoadDrawingDocumentRepository(string fileName)
        {
            return Task.Run(() => ReadText(fileName, ProjectEntryName) ?? throw new ProjectInvalidException(Resources.CannotOpenFileDueFormat));
        }

        /// <summary>
        /// Null when the project has no ST functions.
        /// </summary>
        public Task<string> LoadStFunctions(string fileName)
        {
            return Task.Run(() => ReadText(fileName, StFunctionsEntryName));
        }

        /// <summary>
        /// Null when the project has no ST function blocks.
        /// </summary>
        public Task<string> LoadStFunctionBlocks(string fileName)
        {
            return Task.Run(() => ReadText(fileName, StFunctionBlocksEntryName));
        }

        /// <summary>
        /// Null when the project was saved without screens.
        /// </summary>
        public Task<byte[]> LoadVisualizationRepository(string fileName)
        {
            return Task.Run(() => Zipper.ExtractEntry(VisualizationEntryName, fileName));
        }

        /// <summary>
        /// The archive is written beside the file first and takes its place only when it is whole,
        /// so a failed save leaves the former file as it was.
        /// </summary>
        public async Task Save(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException(nameof(fileName));

            var builder = new ZipEntryBuilder()
                .AddEntry(ProjectEntryName, new MemoryStream(Encoding.UTF8.GetBytes(_drawingDocumentRepository.Serialize())), true);
            AddEntry(builder, StFunctionsEntryName, _functionSerializer?.Serialize().ToArray());
            AddEntry(builder, StFunctionBlocksEntryName, _functionBlockSerializer?.Serialize().ToArray());
            AddEntry(builder, VisualizationEntryName, _visualizationModule?.SerializeToJson()?.ToArray());

            var temporaryFileName = fileName + ".tmp";
            await Task.Run(() => Zipper.Compress(builder.GetResult(), temporaryFileName));
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            File.Move(temporaryFileName, fileName);
        }

        private static void AddEntry(ZipEntryBuilder builder, string entryName, byte[] content)
        {
            if (content != null && content.Length != 0)
            {
                builder.AddEntry(entryName, new MemoryStream(content), true);
            }
        }

        private static string ReadText(string fileName, string entryName)
        {
            var content = Zipper.ExtractEntry(entryName, fileName);
            return content == null ? null : Encoding.UTF8.GetString(content);
        }
    }
}
