using System;

namespace Jalmenex.ProgrammableRelay.ContainersVer2
{
    /// <summary>
    /// A function block that a device runs and its number in the device.
    /// </summary>
    [Serializable]
    public class FbNumber
    {
        public FB FB { get; set; }

        public int Number { get; set; }
    }
}
