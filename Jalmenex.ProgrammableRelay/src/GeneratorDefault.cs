using System.Collections.Generic;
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

        /// <param name="createInputsOutputs">False for a generator whose programs do not reach the
        /// inputs and outputs of the device.</param>
        public GeneratorDefault(GeneratorComponentsFactory components, IGeneratorFacade generatorFacade,
            IDetermineStorageByReferences determineStorage, InstanceMapBuilder instanceMapBuilder, bool createInputsOutputs)
            : this(components, new DynamicMemoryManager(components.DeviceDescription), generatorFacade, determineStorage, instanceMapBuilder,
                createInputsOutputs)
        {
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
        }

        public override void Initialize()
        {
            if (_createInputsOutputs)
            {
                base.Initialize();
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
