using System.IO;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Presenters;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    /// <summary>
    /// Link of the open-project chain that shows the progress of reading the project in a form
    /// while the rest of the chain opens it.
    /// </summary>
    public sealed class OpenProjectWithProgressCommandProcessor : IOpenProjectCommandProcessor<OpenProjectCommand>
    {
        private readonly IShowProgressForm _showProgressForm;
        private readonly IOpenProjectCommandProcessor<OpenProjectCommand> _next;

        public OpenProjectWithProgressCommandProcessor(IShowProgressForm showProgressForm, IOpenProjectCommandProcessor<OpenProjectCommand> next)
        {
            _showProgressForm = showProgressForm;
            _next = next;
        }

        public Task<DrawingDocument> Handle(OpenProjectCommand command)
        {
            // The chain reports to the model of the form instead of the command's own presenter.
            var progress = new ProgressViewModel();
            command.ProgressPresenter = progress;
            return _showProgressForm.Show(progress, Path.GetFileName(command.FileName), () => _next.Handle(command));
        }
    }
}
