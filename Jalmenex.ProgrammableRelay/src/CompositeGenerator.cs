using Jalmenex.ProgrammableRelay.Factories;
using Jalmenex.ProgrammableRelay.Helper;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Generator of a device whose program is its logic and the structures of the device around
    /// it: the logic is built by a generator of its own, in the same memory.
    /// </summary>
    public abstract class CompositeGenerator : Generator
    {
        protected CompositeGenerator(GeneratorComponentsFactory components, BaseMemoryManager memoryManager, IGeneratorFacade generatorFacade)
            : base(components, memoryManager, generatorFacade)
        {
            GeneratorLogic = new GeneratorDefault(new DefaultGeneratorParametersFactory(components.DeviceDescription), memoryManager,
                generatorFacade, new DetermineVariableStorageByReferences(), new InstanceMapBuilder(), true);
        }

        /// <summary>
        /// Generator of the logic.
        /// </summary>
        public GeneratorDefault GeneratorLogic { get; }

        public override void Initialize()
        {
            GeneratorLogic.Initialize();
        }
    }
}
