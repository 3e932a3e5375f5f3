/*
 * Wraps the next open-project processor and turns on autosave for a project that opened
 * successfully. The inner handler runs first; only when it returns a non-null document are the
 * current autosave settings applied. A fresh project context and message service are taken from
 * the factories on each open, not at construction. An exception from the inner handler propagates,
 * so autosave is not applied after a failed open.
 */
using System;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    public sealed class AutosaveOnProjectOpenedCommandProcessor : IOpenProjectCommandProcessor<OpenProjectCommand>
    {
        private readonly IOpenProjectCommandProcessor<OpenProjectCommand> _next;
        private readonly IAutosaveActivationService _autosaveActivationService;
        private readonly Func<IProjectContext> _projectContextFactory;
        private readonly Func<IShowingMessage> _showingMessageFactory;

        public AutosaveOnProjectOpenedCommandProcessor(IOpenProjectCommandProcessor<OpenProjectCommand> next,
            IAutosaveActivationService autosaveActivationService, 
            Func<IProjectContext> projectContextFactory, 
            Func<IShowingMessage> showingMessageFactory)
        {
            _next = next;
            // The factories are stored uncalled here and invoked once per successful open in
            // Handle.
            _autosaveActivationService = autosaveActivationService ?? throw new ArgumentNullException(nameof(autosaveActivationService));
            _projectContextFactory = projectContextFactory ?? throw new ArgumentNullException(nameof(projectContextFactory));
            _showingMessageFactory = showingMessageFactory ?? throw new ArgumentNullException(nameof(showingMessageFactory));
        }

        public async Task<DrawingDocument> Handle(OpenProjectCommand command)
        {
            // The open must finish before autosave is applied, because the settings act on the
            // project context of the newly opened project.
            var result = await _next.Handle(command).WithAggregatedExceptions();

            // A null result means no document was opened, so the settings are skipped and null is
            // passed back unchanged.
            if (result != null)
                _autosaveActivationService.ApplyCurrentSettings(_projectContextFactory(), _showingMessageFactory());

            return result;
        }
    }
}
