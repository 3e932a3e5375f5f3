/*
 * Base for analyzers that each run against a shared builder facade during compilation.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
	using Jalmenex.General.Interfaces;

	public abstract class AnalyzerBase
	{
		internal abstract void Analyze(IBuilderFacade builderFacade);
	}
}
