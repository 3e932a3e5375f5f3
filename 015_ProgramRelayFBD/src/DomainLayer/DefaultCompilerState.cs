/*
 * Compiler state that does nothing at build start or finish and builds each element by calling its
 * Build with itself as the synchronization context; Post ignores the action without running it.
 */
using System;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer
{
	public class DefaultCompilerState : ICompilerState, ISynchronizationContext
	{
		public void HandleStartBuilding()
		{
		}

		public void HandleBuildElement(IBuildingElement element, ProgramCode program, Jalmenex.Compiling.ICompiler containerErrors)
		{
			element.Build(program, containerErrors, this);
		}

		public void HandleFinishBuilding()
		{
		}

		public void Post(Action action)
		{
		}
	}
}
