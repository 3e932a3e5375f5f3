/*
 * Hands the builder facade to the visualization module and stores what its Compiling call returns
 * as the facade's visual root. The constructor rejects a null module, so Analyze needs no check.
 */
using System;
using Nevron.Diagram;
using Jalmenex.Compiling;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Interfaces;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer;

public sealed class AnalyzerManagerScreens : BaseAnalyzer
{
    private readonly IModuleVisualization _module;
    public AnalyzerManagerScreens(IModuleVisualization module)
    {
        _module = module ?? throw new ArgumentNullException(nameof(module)); ;
    }

    internal override void Analyze(Jalmenex.General.Interfaces.IBuilderFacade buildingFacade)
    {
        buildingFacade.SetVisualRoot(_module.Compiling(buildingFacade));
    }
}
