namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Memory that the relay's own blocks keep between cycles when the simulation runs them.
    /// </summary>
    public static class Native
    {
        /// <summary>
        /// The PID regulator keeps its integral, its last error and the time of its last cycle in
        /// seconds as floats, and whether it has run since it was enabled as an integer.
        /// </summary>
        private const int PidRegInstanceSize = 4 * sizeof(float);

        public static int GetSimulatePidRegInstanceSize() => PidRegInstanceSize;
    }
}
