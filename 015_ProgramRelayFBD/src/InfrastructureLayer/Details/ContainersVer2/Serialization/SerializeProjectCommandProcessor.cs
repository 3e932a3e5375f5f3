using System;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.Details.ContainersVer2.Serialization
{
    /// <summary>
    /// Link of the save chain that writes the project file of the JSON format: the rest of the
    /// chain stores the project into the repository of the documents first, then the documents,
    /// the functions and function blocks of ST and the screens of the visualization go to the
    /// file, as DeserializeProjectCommandProcessor reads them.
    /// </summary>
    internal sealed class SerializeProjectCommandProcessor : ISaveProjectCommandProcessor
    {
        private readonly DrawingDocumentRepository _drawingDocumentRepository;
        private readonly ISerializationView _mainView;
        private readonly IFunctionSerializer _stFunctionSerializer;
        private readonly IFunctionBlockSerializer _stFunctionBlockSerializer;
        private readonly IFunctionBlockMetaDataSerializer _stFunctionBlockMetaDataSerializer;
        private readonly ISaveProjectCommandProcessor _next;

        public SerializeProjectCommandProcessor(DrawingDocumentRepository drawingDocumentRepository,
            ISerializationView mainView,
            IFunctionSerializer stFunctionSerializer,
            IFunctionBlockSerializer stFunctionBlockSerializer,
            IFunctionBlockMetaDataSerializer stFunctionBlockMetaDataSerializer,
            ISaveProjectCommandProcessor next)
        {
            _drawingDocumentRepository = drawingDocumentRepository ?? throw new ArgumentNullException(nameof(drawingDocumentRepository));
            _mainView = mainView ?? throw new ArgumentNullException(nameof(mainView));
            _stFunctionSerializer = stFunctionSerializer;
            _stFunctionBlockSerializer = stFunctionBlockSerializer;
            _stFunctionBlockMetaDataSerializer = stFunctionBlockMetaDataSerializer;
            _next = next ?? throw new ArgumentNullException(nameof(next));
        }

        public async Task Handle(SaveProjectCommand command)
        {
            await _next.Handle(command).WithAggregatedExceptions();
            if (command.Format != StorageFormat.Json)
            {
                return;
            }

            var persistencyManager = new JsonPersistencyManager(
                _drawingDocumentRepository,
                _mainView.Presenter.VisualizationModule, _stFunctionSerializer,
                _stFunctionBlockSerializer);
            await persistencyManager.Save(command.Project.FileName).WithAggregatedExceptions();
        }
    }
}
