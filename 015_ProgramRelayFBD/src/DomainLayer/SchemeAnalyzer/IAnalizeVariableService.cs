/*
 * Analyses one variable against program code and compiled data and returns building elements. The
 * cancellation token lets the caller request that the analysis stop.
 */
using System.Collections.Generic;
using System.Threading;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer;

public interface IAnalizeVariableService
{
    IEnumerable<IBuildingElement> Analize(
        BaseVariableInfo variableInfo,
        ProgramCode program,
        DataCompiler data,
        CancellationToken cancellationToken);
}
