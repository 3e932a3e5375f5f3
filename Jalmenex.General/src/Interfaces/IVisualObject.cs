using System.IO;

namespace Jalmenex.General.Interfaces
{
    /// <summary>
    /// Object of the device display built into the program.
    /// </summary>
    public interface IVisualObject
    {
        /// <summary>
        /// Writes the object, with the objects that it holds, in the form that the device reads.
        /// </summary>
        void BuildToMemory(Stream stream);
    }
}
