/*
 * Generator factory that builds a ContainersGeneratorVer2 for a device description. It passes in a
 * parameters factory and a DynamicMemoryManager, both built from that same description, together
 * with the generator facade given at construction.
 */
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Factories;
using Jalmenex.ProgrammableRelay.Generators;
using Jalmenex.ProgrammableRelay.Helper;
using System;

namespace ProgramRelayFBD
{
    internal sealed class ContainersGeneratorVer2Factory : GeneratorBaseFactory
    {
        private readonly IGeneratorFacade _generatorFacade;

        public ContainersGeneratorVer2Factory(IGeneratorFacade generatorFacade)
        {
            // A null facade is rejected here, so the failure shows up when the factory is made
            // rather than later inside Create.
            _generatorFacade = generatorFacade ?? throw new ArgumentNullException(nameof(generatorFacade));
        }

        protected override Generator Create(DeviceDescription deviceDescription)
        {
            return new ContainersGeneratorVer2(new CompositeGeneratorParametersFactory(deviceDescription),
                new DynamicMemoryManager(deviceDescription),
                _generatorFacade);
        }
    }
}
