using System;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Alignment of values in the memories of the device, as the memory manager places them.
    /// </summary>
    public static class Bingo
    {
        /// <summary>
        /// Bytes to skip at <paramref name="offset"/> so that a value of <paramref name="size"/>
        /// bytes starts aligned: to its own size, but not past <paramref name="alignment"/>.
        /// </summary>
        public static int GetPadding(int offset, int size, int alignment)
        {
            var valueAlignment = Math.Max(1, Math.Min(size, alignment));
            return (valueAlignment - offset % valueAlignment) % valueAlignment;
        }
    }
}
