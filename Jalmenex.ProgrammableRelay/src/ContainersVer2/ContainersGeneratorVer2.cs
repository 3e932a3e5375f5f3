using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay.Factories;
using Jalmenex.ProgrammableRelay.Helper;

namespace Jalmenex.ProgrammableRelay.ContainersVer2
{
    /// <summary>
    /// Generator of a device whose settings are kept in containers: besides the inputs and outputs
    /// of the device it makes those of each extension module, at the position of the module on the
    /// bus (its slot plus one).
    /// </summary>
    public sealed class ContainersGeneratorVer2 : Generator
    {
        private readonly IReadOnlyList<(DeviceDescription Description, IDeviceModuleInfo Module)> _modules;

        public ContainersGeneratorVer2(GeneratorComponentsFactory components, BaseMemoryManager memoryManager,
            IGeneratorFacade generatorFacade, IEnumerable<(DeviceDescription, IDeviceModuleInfo)> modules = null,
            IUserInterfaceFacade userInterfaceFacade = null)
            : base(components, memoryManager, generatorFacade)
        {
            _modules = (modules ?? Enumerable.Empty<(DeviceDescription, IDeviceModuleInfo)>()).ToList();
            UserInterfaceFacade = userInterfaceFacade;
        }

        /// <summary>
        /// The open project, for the checksum of the program and the memory of the visualization;
        /// null when the program is built without one.
        /// </summary>
        public IUserInterfaceFacade UserInterfaceFacade { get; }

        /// <summary>
        /// A variable that the relay reads from or writes to a device it polls is temporal: the node
        /// of the master Modbus container that the compile adds for it carries its value.
        /// </summary>
        public override StorageType DetermineInputRemoteVariableStorage() => StorageType.Temporal;

        public override void Initialize()
        {
            base.Initialize();
            foreach (var (description, module) in _modules)
            {
                CreateInputsOutputs((int)module.SlotNumber + 1, description);
            }
        }
    }
}
