/*
 * Base type for analyzers, each acting on an IBuilderFacade through Analyze.
 */
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer;

public abstract class BaseAnalyzer
{
    protected BaseAnalyzer() { }

    internal abstract void Analyze(IBuilderFacade builderFacade);
}
