/*
 * Handles simulator commands as one link in a chain of command processors. Commands are dispatched
 * by runtime type to a When overload, and unknown types become UnhandledCommandException. Updating
 * a variable needs the DrawingSimulationService of the open project's main diagram view, obtained
 * from that view's service provider. The toolbar commands pass the command's id, and for adding
 * also its description and image, to the toolbar service together with the form view.
 */
using System;
using CommandProcessor;
using ProgramRelayFbd.Messages;
using ProgramRelayFbd.Messages.Commands.Simulator;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    internal sealed class SimulationCommandProcessor : BaseCommandProcessor
    {
        private readonly UpdateSimulationVariableService _updateSimulationVariable;
        private readonly IFormView _formView;
        private readonly ISimulationToolbarCommandService _simulationToolbarCommandService;

        public SimulationCommandProcessor(UpdateSimulationVariableService updateSimulationVariable,
            ISimulationToolbarCommandService simulationToolbarCommandService,
            IFormView formView,
            BaseCommandProcessor next = null) : base(next)
        {
            _updateSimulationVariable = updateSimulationVariable;
            _formView = formView;
            _simulationToolbarCommandService = simulationToolbarCommandService;
        }

        protected override CommandResult HandleCommand(Command command)
        {
            try
            {
                // The cast to dynamic picks the When overload for the command's runtime type; a
                // type with no overload makes the binder throw.
                return When((dynamic)command);
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                // The binder error is replaced with UnhandledCommandException, which carries the
                // command.
                throw new UnhandledCommandException(command);
            }
        }

        private CommandResult When(UpdateSimulationVariableCommand command)
        {
            // This is null when no project document is open.
            var nevronView = _formView.GetProjectDocument()?.GetMainView();
            // With no main view, or no DrawingSimulationService registered on it, the chain yields
            // null and an InvalidOperationException is thrown. In that case no variable is
            // updated.
            var drawingSimulation = (DrawingSimulationService)((INServiceProvider)nevronView)?.GetServiceOfType(typeof(DrawingSimulationService)) ?? throw new InvalidOperationException();

            // The new value is applied through the variable's unique id, using the simulation
            // service of the current drawing.
            _updateSimulationVariable.UpdateByVariableInfo(command.VariableUniqueId, command.NewValue, drawingSimulation);

            return SuccessfulResult.Instance;
        }

        private CommandResult When(AddSimulationToolbarButtonCommand command)
        {
            // The form view is passed so the service can place the button on this form's
            // simulation toolbar.
            _simulationToolbarCommandService.AddToSimulationToolbar(command.CommandUniqueid, command.Description, command.Image, _formView);
            return SuccessfulResult.Instance;
        }

        private CommandResult When(RemoveSimulationToolbarButtonCommand command)
        {
            // The button is identified only by the command id given when it was added.
            _simulationToolbarCommandService.RemoveFromSimulationToolbar(command.CommandUniqueId, _formView);
            return SuccessfulResult.Instance;
        }
    }
}
