using System;

namespace Jalmenex.ProgrammableRelay.Factories
{
    /// <summary>
    /// What a generator is built from: the description of the device and the maker of its
    /// variables.
    /// </summary>
    public abstract class GeneratorComponentsFactory
    {
        protected GeneratorComponentsFactory(DeviceDescription deviceDescription, VariableFactory variableFactory)
        {
            DeviceDescription = deviceDescription ?? throw new ArgumentNullException(nameof(deviceDescription));
            VariableFactory = variableFactory ?? new VariableFactory();
        }

        public DeviceDescription DeviceDescription { get; }

        public VariableFactory VariableFactory { get; }
    }
}
