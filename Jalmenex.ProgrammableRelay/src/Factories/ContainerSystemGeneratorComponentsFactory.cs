namespace Jalmenex.ProgrammableRelay.Factories
{
    /// <summary>
    /// Components of a generator of a device whose settings are kept in containers; without a
    /// maker of variables the plain one is used.
    /// </summary>
    public sealed class ContainerSystemGeneratorComponentsFactory : GeneratorComponentsFactory
    {
        public ContainerSystemGeneratorComponentsFactory(DeviceDescription deviceDescription, VariableFactory variableFactory)
            : base(deviceDescription, variableFactory)
        {
        }
    }
}
