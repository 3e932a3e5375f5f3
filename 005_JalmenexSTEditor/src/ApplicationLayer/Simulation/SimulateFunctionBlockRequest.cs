/*
 * Carries the inputs for one function block simulation step: the variable values to store
 * beforehand, plus the source file, instance id and the two clock readings that
 * SimulateFunctionBlockService passes on unchanged to the compilation module.
 */
using System;
using System.Collections.Generic;
using STContext.Messages;

namespace Jalmenex.STEditor.ApplicationLayer.Simulation
{
	public sealed class SimulateFunctionBlockRequest
	{
		public SimulateFunctionBlockRequest(IReadOnlyList<SimulationVariable> variables, string sourceFileId, int functionBlockInstanceId, uint currentTime, DateTime currentDateTime)
		{
			Variables = variables;
			SourceFileId = sourceFileId;
			FunctionBlockInstanceId = functionBlockInstanceId;
			CurrentTime = currentTime;
			CurrentDateTime = currentDateTime;
		}

		/// <summary>
		/// Each item is looked up and stored by the service before the simulation runs, so every
		/// item must name a loaded function block and one of its variables.
		/// </summary>
		public IReadOnlyList<SimulationVariable> Variables { get; }
		public string SourceFileId { get; }
		public int FunctionBlockInstanceId { get; }
		public uint CurrentTime { get; }
		public DateTime CurrentDateTime { get; }
	}
}
