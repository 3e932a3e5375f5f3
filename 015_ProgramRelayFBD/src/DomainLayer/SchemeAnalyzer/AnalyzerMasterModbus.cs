/*
 * Runs Analyze on every Modbus master entry the facade lists, passing each entry the same facade
 * as an ISeries200BuilderFacade. If the facade lacks either interface, InvalidOperationException
 * is thrown before any entry is touched.
 */
using System;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Interfaces;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer;

internal sealed class AnalyzerMasterModbus:BaseAnalyzer
{
    internal override void Analyze(IBuilderFacade buildingFacade)
    {
        if (buildingFacade is not IMasterModbusCollection masterModbusCollection)
            throw new InvalidOperationException();
        if (buildingFacade is not ISeries200BuilderFacade series200BuilderFacade)
            throw new InvalidOperationException();
        foreach (var masterInfo in masterModbusCollection.GetMasterModbusCollection())
        {
            masterInfo.Analyze(series200BuilderFacade);
        }
    }
}
