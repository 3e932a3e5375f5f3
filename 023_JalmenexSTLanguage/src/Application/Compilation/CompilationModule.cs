using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguage.Application.Simulation;
using Jalmenex.STLanguage.Domain.Compilation;
using Jalmenex.STLanguage.Domain.Simulation;
using Jalmenex.STLanguage.Infrastructure.Adapters;
using Jalmenex.STLanguage.Infrastructure.Adapters.Simulation;
using StParser.Statements;

namespace Jalmenex.STLanguage.Application.Compilation
{
    /// <summary>
    /// The code of a whole program: every function and function block of the units is given a
    /// network in the order the units come, and those of the units without errors are compiled.
    /// A call to a network that was not compiled fails when it is simulated.
    /// </summary>
    public sealed class CompilationModule : ICompilationModule
    {
        private readonly Dictionary<string, PCodeNetwork> _networksBySourceFile = new Dictionary<string, PCodeNetwork>();
        private readonly Dictionary<int, string> _networkNames = new Dictionary<int, string>();
        private readonly CompiledProgramCode _code;

        /// <summary>
        /// Throws CompilationException when a unit without errors still cannot be turned into code.
        /// </summary>
        public CompilationModule(IEnumerable<CompilationUnit> units)
        {
            var allUnits = units.ToArray();
            var networks = new ProgramNetworkRepository(allUnits);

            foreach (var unit in allUnits.Where(item => item.Errors.Count == 0))
            {
                foreach (var root in unit.AST.RootNodes.Where(item => item.InnerNode is FunctionStatement || item.InnerNode is FunctionBlockStatement))
                {
                    var network = UnitCompiler.Compile(unit.SourceFileId, root, unit.GetEnvironment(root), networks);
                    _networksBySourceFile[unit.SourceFileId] = network;
                    _networkNames[network.ProgramNetwork.Number] = ProgramNetworkRepository.kl((IStatement)root.InnerNode);
                }
            }

            _code = new CompiledProgramCode(_networksBySourceFile.Values);
        }

        /// <summary>
        /// In the order of their numbers.
        /// </summary>
        public IReadOnlyCollection<PCodeNetwork> Networks => _networksBySourceFile.Values.OrderBy(item => item.ProgramNetwork.Number).ToArray();

        /// <summary>
        /// Null when the file has no compiled network.
        /// </summary>
        public PCodeNetwork GetNetwork(string sourceFileId) =>
            _networksBySourceFile.TryGetValue(sourceFileId, out var network) ? network : null;

        /// <summary>
        /// The stack is the function's result slot and its inputs as the caller lays them out; the
        /// result comes back as 4 bytes.
        /// </summary>
        public byte[] SimulateFunction(string sourceFileId, byte[] stack, uint currentTime, DateTime currentDateTime)
        {
            var simulator = new Simulator(_code, _networkNames, new SimulationVariablesRepository());
            return simulator.SimulateFunction(NetworkNumber(sourceFileId), stack, currentTime, currentDateTime);
        }

        public void SimulateFunctionBlock(string sourceFileId, ISimulationVariableRepository simulationVariableRepo, int functionBlockInstanceId, uint currentTime, DateTime currentDateTime)
        {
            var simulator = new Simulator(_code, _networkNames, simulationVariableRepo);
            simulator.SimulateFunctionBlock(NetworkNumber(sourceFileId), functionBlockInstanceId, currentTime, currentDateTime);
        }

        /// <summary>
        /// 0, which no network has, for a file that was not compiled, so that the simulator reports
        /// it.
        /// </summary>
        private int NetworkNumber(string sourceFileId) => GetNetwork(sourceFileId)?.ProgramNetwork.Number ?? 0;
    }
}
