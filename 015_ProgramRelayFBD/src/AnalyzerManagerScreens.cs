using System;
using Jalmenex.General.Interfaces;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay.Interfaces;

namespace ProgramRelayFBD
{
	public sealed class AnalyzerManagerScreens : AnalyzerBase
	{
		readonly IModuleVisualization _module;

		/// <summary>
		/// Initializes a new instance of the <see cref="AnalyzerManagerScreens"/> class.
		/// </summary>
		/// <exception cref="ArgumentNullException">When <paramref name="module"/> is null reference.</exception>
		public AnalyzerManagerScreens(IModuleVisualization module)
		{
			_module = module ?? throw new ArgumentNullException(nameof(module));
		}

		/// <summary>
		/// Throws InvalidOperationException when the facade is not an IVisualBuilderFacade. The
		/// module compiles the screens from the same facade, and the result becomes the visual
		/// root.
		/// </summary>
		internal override void Analyze(IBuilderFacade buildingFacade)
		{
			var visualBuilder = buildingFacade as IVisualBuilderFacade;
            if (!(buildingFacade is IVisualBuilderFacade))
                throw new InvalidOperationException();
            visualBuilder.SetVisualRoot(_module.Compiling(buildingFacade));
        }
	}
}
