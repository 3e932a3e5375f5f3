/*
 * Runs one compiler step and forwards the variable changes it produces. A domain event handler is
 * registered only for the step's duration. It maps each change to its watch variable and pushes it
 * to the watch panel. Standard values of variables with external references are also collected.
 * After the step, StepWasRunEvent is published, followed by one batched VariableValueChangedEvent
 * when anything was collected.
 */
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFbd.Messages.Events.Simulator;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

internal sealed class RunCompilerStepService
{
    private readonly ISimulationVariableRepository _variableRepository;
    private readonly CommandProcessor.IEventAggregator _eventAggregator;
    private readonly IWatchPanelPresenter _watchPanelPresenter;
    private readonly ISpecification<BaseVariableInfo> _variableSpecification;

    public RunCompilerStepService(ISimulationVariableRepository variableRepository, CommandProcessor.IEventAggregator eventAggregator, IWatchPanelPresenter watchPanelPresenter)
    {
        _variableRepository = variableRepository;
        _eventAggregator = eventAggregator;
        _watchPanelPresenter = watchPanelPresenter;
        
        _variableSpecification = new VariableWithAnyExternalReferences();
    }

    public async Task Run(ISimulationModeCompiler compiler, Jalmenex.Compiling.ProgramItem programItem, CancellationToken token)
    {
        var values = new List<(Guid VariableId, object Value)>();
        
        using var variableValueChanged = DomainEvents.RegisterHandler<Jalmenex.ProgrammableRelay.VariableValueChangedEvent>(ev =>
        {
            // Changes to variables the repository cannot map are ignored.
            var variable = _variableRepository.GetByRealVariable(ev.Variable, null);

            if (variable == null)
            {
                return;
            }

            // Array values update only array variables and are never collected for the batched
            // event.
            if (ev.Value is VariableValueAsArray variableValueAsArray)
            {
                if (variable is IArrayInputOutputVariableInfo)
                {
                    _watchPanelPresenter.UpdateArrayVariableValue(variable, variableValueAsArray.Value);
                }

                return;
            }

            _watchPanelPresenter.UpdateStandardVariableValue(variable, ev.Value);

            if (_variableSpecification.IsSatisfied(variable))
            {
                values.Add((variable.UniqueId, ev.Value));
            }
        });

        // If the step throws, the handler is still disposed but neither event is published.
        await compiler.StepRunning(programItem, token).WithAggregatedExceptions();

        _eventAggregator.Publish(new StepWasRunEvent());
        
        if (values.Count > 0)
        {
            _eventAggregator.Publish(new ProgramRelayFbd.Messages.Events.Simulator.VariableValueChangedEvent(values.Select(item => new VariableValue(item.Value, item.VariableId))));
        }
    }
}
