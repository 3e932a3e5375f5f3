/*
 * Runs one simulation step for a function block instance and reports every stored variable
 * afterwards. Incoming values are first written into the simulation variable repository, each
 * tagged with the type its function block declares. The compilation module then simulates against
 * that same repository, and the repository's full contents are read back into a
 * SimulateFunctionBlockResponce. The store, simulate and read order matters: values stored after
 * the simulation would not affect it.
 */
using System;
using System.Linq;
using Jalmenex.STLanguage.Application.Compilation;
using Jalmenex.STLanguage.Domain.Compilation;
using Jalmenex.STLanguage.Domain.Simulation;
using StParser.Types;

namespace Jalmenex.STEditor.ApplicationLayer.Simulation
{
	internal class SimulateFunctionBlockService
	{
		private readonly ICompilationModule _compilationModule;
		private readonly ISimulationVariableRepository _simulationVariableRepo;
		private readonly IUnitRepository _unitRepository;

		public SimulateFunctionBlockService(
			ISimulationVariableRepository simulationVariableRepo,
			ICompilationModule compilationModule,
			IUnitRepository unitRepository)
		{
			_simulationVariableRepo = simulationVariableRepo;
			_compilationModule = compilationModule;
			_unitRepository = unitRepository;
		}

		public SimulateFunctionBlockResponce Simulate(SimulateFunctionBlockRequest request)
		{
			// An unknown source file or variable index throws InvalidOperationException; items
			// stored earlier in the loop stay in the repository and no simulation runs.
			foreach (var item in request.Variables)
			{
				var fb = _unitRepository.LoadFunctionBlockBySourceFileId(item.SourceFileId) ??
				         throw new InvalidOperationException();
				var variable = fb.FindVariableByIndex(item.VariableIndex) ??
				               throw new InvalidOperationException();

				// The type comes from the function block, not the request, so the repository holds
				// the declared type.
				_simulationVariableRepo.Store(new SimulationVariable(
					item.VariableIndex, item.FunctionBlockId, item.Value, variable.Type, item.ElementTypeSize,
					item.SourceFileId));
			}

			_compilationModule.SimulateFunctionBlock(
				request.SourceFileId,
				_simulationVariableRepo,
				request.FunctionBlockInstanceId,
				request.CurrentTime,
				request.CurrentDateTime);

			// Materialised once so the five projections below read the same snapshot in the same
			// order.
			var variables = _simulationVariableRepo.LoadAll().ToArray();

			return new SimulateFunctionBlockResponce(
				variables.Select(item => item.Identificator.VariableIndex),
				variables.Select(item => item.Identificator.FbInstanceId),
				variables.Select(item => item.Value),
				variables.Select(item =>
				{
					var type = item.Type;
					// For an array only its element type is sized, e.g. an array of REAL reports
					// the size of one REAL.
					if (type is ArrayType arrayType)
						type = arrayType.ElementType;

					return StType.SizeOf(type);
				}),
				variables.Select(item => item.SourceFileId));
		}
	}
}
