using Jalmenex.ExternalInterfaces.BoundaryObjects;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Module of a communication interface that takes a slot of the device.
    /// </summary>
    public interface IInterfaceModule : IModule, IModelFactory
    {
        /// <summary>
        /// The model and the container that shows it; one member for each that IModule and
        /// IModelFactory both declare, so that calls on an interface module are not ambiguous.
        /// </summary>
        new IModelInfo CreateModel(DeviceInfo deviceInfo);

        new INodeContainer CreateNodeContainer(IModelInfo model);

        bool CanAdd { get; }

        bool CanRemove { get; }

        bool ShouldAddByDefault { get; }

        bool HasFixedSlotNumber { get; }

        uint FixedSlotNumber { get; }

        /// <summary>
        /// Adds the interface that a new project has by default.
        /// </summary>
        void CreateDefaultInterface();
    }
}
