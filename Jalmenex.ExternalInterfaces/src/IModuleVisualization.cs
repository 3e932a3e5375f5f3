using System.Collections.Generic;
using System.IO;
using CommandProcessor;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;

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

        /// <summary>
        /// Restores the screens from the data of a project of the first format.
        /// </summary>
        void Deserialize(IEnumerable<byte> data);

        /// <summary>
        /// Rebuilds the screens for the display of the given device; the temporary files go to
        /// the given folder.
        /// </summary>
        void UpdateByDisplayDescriptor(DeviceDescription deviceDescription, string temporaryPath);

        /// <summary>
        /// The references among the given ones that the screens hold.
        /// </summary>
        IEnumerable<BaseReferenceToVariableDescriptor> SelectVisualizationReferencesFrom(IEnumerable<BaseReferenceToVariableDescriptor> references);

        /// <summary>
        /// The commands of the module for the host's menu; the module's panels dock in the given
        /// manager.
        /// </summary>
        IEnumerable<NCommand> GetCommands(NDockManager dockManager);

        /// <summary>
        /// Adds to the screens the style of a style file (a zip archive with the description of
        /// the style as one of its entries).
        /// </summary>
        void ImportStyle(Stream styleStream);

        void ReleaseResources();

        void ReleaseVisualizationResources();

        /// <summary>
        /// Loads again the resources of the screens for the device that the project is now made
        /// for.
        /// </summary>
        void ReloadVisualizationResources();

        /// <summary>
        /// Builds the screens manager of a new project; the first screen is the home page when
        /// the device says so.
        /// </summary>
        void InitializeScreensManager(bool isFirstScreenHomePage);

        /// <summary>
        /// The screens manager is locked while the program is debugged on the device.
        /// </summary>
        void DisableScreenManager();

        void EnableScreenManager();

        /// <summary>
        /// The size in the device's memory that the screens take with the given visualization and
        /// constant data.
        /// </summary>
        int GetAllocatedSize(ICollection<byte> visualizationData, ICollection<byte> constantData);
    }
}
