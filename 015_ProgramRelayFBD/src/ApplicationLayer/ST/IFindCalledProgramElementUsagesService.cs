/*
 * Declares four usage searches over a project DrawingDocument, each returning UsageData items. Two
 * take a Function and two take a FunctionBlock, and in each pair one variant is named for
 * observation.
 */
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
    public interface IFindCalledProgramElementUsagesService
    {
        IEnumerable<UsageData> FindByFunction(Function function, DrawingDocument projectDocument);

        IEnumerable<UsageData> FindByFunctionBlock(FunctionBlock functionBlock, DrawingDocument projectDocument);

        IEnumerable<UsageData> FindFunctionUsageForObservation(Function function, DrawingDocument projectDocument);

        IEnumerable<UsageData> FindFunctionBlockUsageForObservation(FunctionBlock functionBlock, DrawingDocument projectDocument);
    }
}
