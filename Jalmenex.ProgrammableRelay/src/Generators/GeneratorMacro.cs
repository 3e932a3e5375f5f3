using System.Collections.Generic;
using Jalmenex.ProgrammableRelay.Factories;
using Jalmenex.ProgrammableRelay.Helper;
using Jalmenex.ProgrammableRelay.WithoutContainers;

namespace Jalmenex.ProgrammableRelay.Generators
{
    /// <summary>
    /// Generator of a macro: its programs do not reach the inputs and outputs of the device and
    /// keep their variables in the RAM.
    /// </summary>
    public sealed class GeneratorMacro : Generator
    {
        private readonly IDetermineStorageByReferences _determineStorage;

        public GeneratorMacro(GeneratorComponentsFactory components, IGeneratorFacade generatorFacade, ManagerRam memoryManager,
            IDetermineStorageByReferences determineStorage)
            : base(components, memoryManager, generatorFacade)
        {
            _determineStorage = determineStorage;
        }

        public override void Initialize()
        {
            CreateProgram();
        }

        protected override StorageType ResolveStorage(StorageType storageType, IEnumerable<BaseReferenceToVariableDescriptor> references)
        {
            return _determineStorage?.Determine(storageType, references) ?? storageType;
        }
    }
}
