using CommandProcessor;
using ProgramRelayFbd.Messages.Commands.ST;
using ProgramRelayFBD.ApplicationLayer.ST.Simulation;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
    /// <summary>
    /// The logic processor that the ST module is handed: it answers what the module asks of the
    /// program, the switch of an editor opened during the simulation to simulation mode.
    /// </summary>
    internal sealed class StLogicCommandProcessor : BaseCommandProcessor
    {
        private readonly ISwitchToSimulationModeService _switchToSimulationModeService;

        public StLogicCommandProcessor(ISwitchToSimulationModeService switchToSimulationModeService)
        {
            _switchToSimulationModeService = switchToSimulationModeService;
        }

        protected override CommandResult HandleCommand(Command command)
        {
            switch (command)
            {
                case SwitchFunctionToSimulationModeCommand switchFunction:
                    _switchToSimulationModeService.SwitchFunctionToSimulationMode(switchFunction.FunctionId);
                    return SuccessfulResult.Instance;
                case SwitchFbToSimulationModeCommand switchFunctionBlock:
                    _switchToSimulationModeService.SwitchFunctionBlockToSimulationMode(switchFunctionBlock.FunctionBlockId);
                    return SuccessfulResult.Instance;
                default:
                    throw new UnhandledCommandException(command);
            }
        }
    }
}
