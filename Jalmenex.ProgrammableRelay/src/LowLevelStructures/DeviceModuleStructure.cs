using System;
using System.Text;
using Jalmenex.ProgrammableRelay.Helper;

namespace Jalmenex.ProgrammableRelay.LowLevelStructures
{
    /// <summary>
    /// What the device is told of an extension module: its address on the bus, the function by
    /// which it is reached, the version it must have and its name in the code page of the device.
    /// </summary>
    public sealed class DeviceModuleStructure
    {
        public DeviceModuleStructure(IDeviceModuleModel model, IGeneratorFacade generatorFacade, Encoding encoding, CompositeGenerator generator)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            if (generatorFacade == null)
            {
                throw new ArgumentNullException(nameof(generatorFacade));
            }

            if (generator == null)
            {
                throw new ArgumentNullException(nameof(generator));
            }

            NameValue = (encoding ?? throw new ArgumentNullException(nameof(encoding))).GetBytes(model.Name ?? string.Empty);
        }

        public uint Address { get; set; }

        public int Function { get; set; }

        public byte[] VerValue { get; set; }

        public byte[] NameValue { get; }
    }
}
