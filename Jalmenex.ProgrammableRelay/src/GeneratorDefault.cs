using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay.Factories;
using Jalmenex.ProgrammableRelay.Helper;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Generator of a device whose settings are not kept in containers: each variable goes to the
    /// memory of its kind, chosen by what links to it, and the instances of function blocks are
    /// laid out in the RAM.
    /// </summary>
    public class GeneratorDefault : Generator
    {
        private readonly IDetermineStorageByReferences _determineStorage;
        private readonly InstanceMapBuilder _instanceMapBuilder;
        private readonly bool _createInputsOutputs;
        private readonly IReadOnlyList<(DeviceDescription Description, uint SlotNumber)> _modules;

        /// <param name="createInputsOutputs">False for a generator whose programs do not reach the
        /// inputs and outputs of the device.</param>
        /// <param name="modules">The extension modules of the device, whose inputs and outputs stand
        /// at the position of the module on the bus (its slot plus one).</param>
        public GeneratorDefault(GeneratorComponentsFactory components, IGeneratorFacade generatorFacade,
            IDetermineStorageByReferences determineStorage, InstanceMapBuilder instanceMapBuilder, bool createInputsOutputs,
            IEnumerable<(DeviceDescription, uint)> modules = null)
            : this(components, new DynamicMemoryManager(components.DeviceDescription), generatorFacade, determineStorage, instanceMapBuilder,
                createInputsOutputs)
        {
            _modules = modules?.ToList() ?? _modules;
        }

        /// <summary>
        /// A generator that places its variables in a memory it shares with another.
        /// </summary>
        internal GeneratorDefault(GeneratorComponentsFactory components, BaseMemoryManager memoryManager, IGeneratorFacade generatorFacade,
            IDetermineStorageByReferences determineStorage, InstanceMapBuilder instanceMapBuilder, bool createInputsOutputs)
            : base(components, memoryManager, generatorFacade)
        {
            _determineStorage = determineStorage;
            _instanceMapBuilder = instanceMapBuilder;
            _createInputsOutputs = createInputsOutputs;
            _modules = new List<(DeviceDescription, uint)>();
        }

        public override void Initialize()
        {
            if (_createInputsOutputs)
            {
                base.Initialize();
                foreach (var (description, slotNumber) in _modules)
                {
                    CreateInputsOutputs((int)slotNumber + 1, description);
                }
            }
        }

        protected override StorageType ResolveStorage(StorageType storageType, IEnumerable<BaseReferenceToVariableDescriptor> references)
        {
            return _determineStorage.Determine(storageType, references);
        }

        protected override void OnInstanceCreated(FunctionalBlockInstance instance)
        {
            _instanceMapBuilder.Place(instance, MemoryManager);
        }
    }
}
