/*
 * Gives one object through which ST function and function block elements are initialized and
 * stepped during simulation. Each method forwards to the simulation service for that element kind.
 * The Initialize methods also pass along the matching build service held here, so callers give
 * only the element, the program and the compiled program network repository.
 */
using System;
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.ST.Simulation;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST.Simulation
{
    public sealed class StComponentSimulator
    {
        private readonly SimulateFunctionElementService _simulateFunctionElement;
        private readonly SimulateFunctionBlockElementService _simulateFunctionBlockElement;
        private readonly IBuildFunctionElementService _buildFunctionElementService;
        private readonly IBuildFunctionBlockElementService _buildFunctionBlockElementService;

        public StComponentSimulator(
            SimulateFunctionElementService simulateFunctionElement,
            SimulateFunctionBlockElementService simulateFunctionBlockElement,
            IBuildFunctionElementService buildFunctionElementService,
            IBuildFunctionBlockElementService buildFunctionBlockElementService)
        {
            // Only the two simulation services are checked here; a null one throws
            // ArgumentNullException at construction rather than at the first step.
            _simulateFunctionElement = simulateFunctionElement ?? throw new ArgumentNullException(nameof(simulateFunctionElement));
            _simulateFunctionBlockElement = simulateFunctionBlockElement ?? throw new ArgumentNullException(nameof(simulateFunctionBlockElement));
            _buildFunctionElementService = buildFunctionElementService;
            _buildFunctionBlockElementService = buildFunctionBlockElementService;
        }

        /// <summary>
        /// The overload is chosen at compile time by element type: StFunctionElement goes to the
        /// function simulation service and StFunctionBlockElement to the function block one.
        /// </summary>
        public void RunStep(StFunctionElement element, ProgramCode program)
        {
            _simulateFunctionElement.RunStep(element, program);
        }

        public void RunStep(StFunctionBlockElement element, ProgramCode program)
        {
            _simulateFunctionBlockElement.RunStep(element, program);
        }

        /// <summary>
        /// The repository is passed straight through; this class keeps no reference to it after the
        /// call.
        /// </summary>
        public void InitializeFunctionElement(StFunctionElement element, ProgramCode program, ICompiledProgramNetworkRepository compiledFunctionRepo)
        {
            _simulateFunctionElement.Initialize(element, program, compiledFunctionRepo, _buildFunctionElementService);
        }

        public void InitializeFunctionBlockElement(StFunctionBlockElement element, ProgramCode program, ICompiledProgramNetworkRepository compiledFunctionRepo)
        {
            _simulateFunctionBlockElement.Initialize(element, program, compiledFunctionRepo, _buildFunctionBlockElementService);
        }
    }
}
