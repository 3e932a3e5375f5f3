namespace Jalmenex.ProgrammableRelay.Factories
{
    /// <summary>
    /// Components of a generator of a device whose settings are not kept in containers.
    /// </summary>
    public sealed class DefaultGeneratorParametersFactory : GeneratorComponentsFactory
    {
        public DefaultGeneratorParametersFactory(DeviceDescription deviceDescription)
            : base(deviceDescription, null)
        {
        }
    }
}
