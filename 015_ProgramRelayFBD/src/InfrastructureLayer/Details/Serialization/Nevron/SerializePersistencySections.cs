/*
 * Writes a drawing document to a file as a set of persistence sections. The constructor only
 * stores the repositories and the command processor. Each save call builds a fresh SectionLoader
 * from them plus the caller's main view, copies the sections it returns into a new
 * NPersistentDocument, and hands that document to a PersistencyManager to write. A failed write
 * surfaces as an exception rather than as a return value.
 */
using System;
using System.Windows.Forms;
using CommandProcessor;
using Nevron.Diagram.Extensions;
using Nevron.Serialization;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.Serialization.Nevron;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Details.Serialization.Nevron
{
    public sealed class SerializePersistencySections : ISerializePersistencySections
    {
        /// <summary>
        /// These dependencies are held only to be passed on to the SectionLoader, and this class
        /// never calls them itself.
        /// </summary>
        private readonly IFunctionRepository                 _stFunctionRepository;
        private readonly IProjectSettingsModelRepository     _deviceAdjustmentOptionsRepo;
        private readonly ICommandProcessor                   _stContextProcessor;
        private readonly IDeviceTargetRepository             _deviceTargetRepo;
        private readonly IContainerTemplateRepository        _containerTemplateRepository;
        private readonly IMacroTemplateRepository            _macroTemplateRepo;
        private readonly IDrawingDocumentRepository          _drawingDocumentRepo;

        public SerializePersistencySections(
            IFunctionRepository             stFunctionRepository,
            IProjectSettingsModelRepository deviceAdjustmentOptionsRepo,
            ICommandProcessor stContextProcessor,
            IDeviceTargetRepository deviceTargetRepo,
            IContainerTemplateRepository    containerTemplateRepository,
            IMacroTemplateRepository        macroTemplateRepo,
            IDrawingDocumentRepository      drawingDocumentRepo)
        {
            _stFunctionRepository        = stFunctionRepository;
            _deviceAdjustmentOptionsRepo = deviceAdjustmentOptionsRepo;
            _stContextProcessor          = stContextProcessor;
            _deviceTargetRepo            = deviceTargetRepo;
            _containerTemplateRepository = containerTemplateRepository;
            _macroTemplateRepo           = macroTemplateRepo;
            _drawingDocumentRepo = drawingDocumentRepo;
        }

        /// <summary>
        /// Returns normally only when the manager reports success, and the format and filter are
        /// passed through unchanged to SaveToFile.
        /// </summary>
        public void SaveSectionsToFile(DrawingDocument drawingDocument, string filePath, PersistencyFormat format, INSerializationFilter filter, IFormView mainView)
        {
            // The view is checked before any section is built, because the SectionLoader is
            // constructed with it.
            if (mainView == null)
            {
                throw new ArgumentNullException("mainView");
            }

            // A new loader is created for each call rather than kept as a field.
            var sectionBuilder = new SectionLoader(mainView, _stFunctionRepository, _deviceAdjustmentOptionsRepo,  _deviceTargetRepo, 
                _stContextProcessor, _containerTemplateRepository, _macroTemplateRepo, _drawingDocumentRepo);

            var persistentDocument = new NPersistentDocument();

            // Sections are added in the order the loader yields them.
            foreach (var section in sectionBuilder.GetSectionsFromDocument(drawingDocument))
                persistentDocument.Sections.Add(section);

            PersistencyManager persistencyManager = new PersistencyManager();
            // The document is attached before SaveToFile, which is given only the path, format and
            // filter.
            persistencyManager.PersistentDocument = persistentDocument;

            // A false result is turned into an InvalidOperationException with a resource message.
            if (persistencyManager.SaveToFile(filePath, format, filter))
            {
                return;
            }
            throw new InvalidOperationException(Resources.String30);
        }
    }
}
