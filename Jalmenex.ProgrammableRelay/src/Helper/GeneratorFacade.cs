/*
 * Hands the parts that build a program the description of the target device; the constructor
 * throws on null, so the property always holds one.
 */
using System;

namespace Jalmenex.ProgrammableRelay.Helper
{
    public sealed class GeneratorFacade : IGeneratorFacade
    {
        public GeneratorFacade(DeviceDescription deviceDescription)
        {
            DeviceDescription = deviceDescription ?? throw new ArgumentNullException(nameof(deviceDescription));
        }

        public DeviceDescription DeviceDescription { get; }
    }
}
