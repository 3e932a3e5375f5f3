/*
 * Runs analysis on each master Modbus entry that a builder facade supplies. The facade must be
 * both an IMasterModbusCollection and an ISeries200BuilderFacade.
 */
using System;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Interfaces;

namespace ProgramRelayFBD
{
	sealed class AnalyzerMasterModbus : AnalyzerBase
	{
		internal override void Analyze(IBuilderFacade buildingFacade)
		{
			var masterMData = buildingFacade as IMasterModbusCollection;
            if (!(buildingFacade is IMasterModbusCollection))
                throw new InvalidOperationException();
		    // Both casts must succeed. If either fails, InvalidOperationException is thrown before
		    // any entry is analyzed.
		    var masterModbusCollectionAware = buildingFacade as Jalmenex.ProgrammableRelay.Interfaces.ISeries200BuilderFacade;
		    if (masterModbusCollectionAware == null)
		        throw new InvalidOperationException();
		    foreach (var value in masterMData.GetMasterModbusCollection())
		    {
		        value.Analyze(masterModbusCollectionAware);
		    }
        }
	}
}
