using System.Collections.Generic;
using CommandProcessor;
using Jalmenex.General.Interfaces;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Visualization module: the screens of the device display, loaded by class name from its own
    /// library.
    /// </summary>
    public interface IModuleVisualization
    {
        void Initialize(IMainFrameFacade mainFrameFacade, IHostContract host, IEventAggregator eventAggregator);

        /// <summary>
        /// Builds the screens into the program and returns their root object.
        /// </summary>
        IVisualObject Compiling(IBuilderFacade builderFacade);

        IEnumerable<byte> SerializeToJson();

        /// <summary>
        /// Restores the screens from what SerializeToJson wrote; throws InvalidOperationException
        /// when a library that they need is missing.
        /// </summary>
        void DeserializeFromJson(IEnumerable<byte> data);

        void ReleaseResources();

        void ReleaseVisualizationResources();
    }
}
