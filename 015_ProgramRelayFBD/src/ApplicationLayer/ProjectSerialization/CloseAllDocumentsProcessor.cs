/*
 * Asks the main view to close every open document before the rest of the open-project chain runs.
 * If the view reports that not all documents were closed, the open is abandoned with
 * OperationCanceledException and the next processor is never called.
 */
using System;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    public sealed class CloseAllDocumentsProcessor : IOpenProjectCommandProcessor<OpenProjectCommand>
    {
        private readonly IOpenProjectCommandProcessor<OpenProjectCommand> _next;
        private readonly ISerializationView _mainView;

        public CloseAllDocumentsProcessor(ISerializationView mainView, IOpenProjectCommandProcessor<OpenProjectCommand> next)
        {
            _next = next;
            _mainView = mainView;
        }

        public async Task<DrawingDocument> Handle(OpenProjectCommand command)
        {
            // A false result (for example, the user keeps a document open) cancels the whole open.
            if (!await _mainView.CloseAllDocuments().WithAggregatedExceptions())
                throw new OperationCanceledException();

            return await _next.Handle(command);
        }
    }
}
