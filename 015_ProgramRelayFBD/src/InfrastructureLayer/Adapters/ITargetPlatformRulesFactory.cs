/*
 * Builds, asynchronously, an executor of the rules for a transition from one device description to
 * another, handing it the view, the visualization module, its loader and a message service.
 */
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface ITargetPlatformRulesFactory
    {
        public Task<IChangeTargetPlatformRulesExecutor> CreateRulesExecutorByPlatformTransition(DeviceDescription from, DeviceDescription to,
            IFormView view, IModuleVisualization moduleVisualization, ILoadVisualizationModuleService loadVisualizationModuleService,
            IShowingMessage showingMessage);
    }
}
