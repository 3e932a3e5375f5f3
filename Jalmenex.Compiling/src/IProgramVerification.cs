namespace Jalmenex.Compiling
{
    /// <summary>
    /// Tells whether the program that a device holds is this program.
    /// </summary>
    public interface IProgramVerification
    {
        /// <summary>
        /// True when the checksum that the device gives for its program is the checksum of this
        /// program.
        /// </summary>
        bool CheckProgramByHash(uint hash);
    }
}
