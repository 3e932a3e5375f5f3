using System;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.OnlineResources;

namespace ProgramRelayFBD.ApplicationLayer.Importing
{
    /// <summary>
    /// Link of the import chain that takes the files of the styles of the screens (.style) into
    /// the visualization module of the project; other files go to the next link.
    /// </summary>
    public sealed class ImportVisualizationStyleFromFileProcessor : IImportComponentFromFileProcessor
    {
        private const string StyleFileExtension = ".style";

        private readonly Func<IModuleVisualization> _getModuleVisualization;
        private readonly IMetaDataReader _metaDataReader;
        private readonly IImportComponentFromFileProcessor _nextImportFromFileProcessor;

        /// <summary>
        /// The module is asked for at each import, since the project loads it after this link is
        /// made.
        /// </summary>
        public ImportVisualizationStyleFromFileProcessor(Func<IModuleVisualization> getModuleVisualization,
            IMetaDataReader metaDataReader,
            IImportComponentFromFileProcessor nextImportFromFileProcessor = null)
        {
            _getModuleVisualization = getModuleVisualization ?? throw new ArgumentNullException(nameof(getModuleVisualization));
            _metaDataReader = metaDataReader ?? throw new ArgumentNullException(nameof(metaDataReader));
            _nextImportFromFileProcessor = nextImportFromFileProcessor;
        }

        public async Task Import(ImportFromFileCommand command)
        {
            if (!string.Equals(command.FileExtension, StyleFileExtension, StringComparison.OrdinalIgnoreCase))
            {
                if (_nextImportFromFileProcessor != null)
                    await _nextImportFromFileProcessor.Import(command);

                return;
            }

            var moduleVisualization = _getModuleVisualization() ?? throw new VisualizationModuleNotLoadedException();

            // The description of the style is read first, so that a file that is no style is
            // refused before the module sees it.
            var metaData = await _metaDataReader.ReadFromZipStreamAsync(command.FileStream, ComponentTypesEnum.VisualizationStyle);
            if (command.FileStream.CanSeek)
                command.FileStream.Seek(0, System.IO.SeekOrigin.Begin);

            moduleVisualization.ImportStyle(command.FileStream);
            await DomainEvents.RaiseAsync(new VisualizationStyleAdded(metaData.UniqueId));
        }
    }
}
