/*
 * Defines the base for analyzers that each process a builder facade.
 */
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD
{
	public abstract class AnalyzerBase
	{
		internal abstract void Analyze(IBuilderFacade builderFacade);
	}
}
