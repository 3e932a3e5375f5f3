namespace Jalmenex.General.Interfaces
{
    /// <summary>
    /// A variable of the program compiled for the device.
    /// </summary>
    public interface IRealVariable
    {
        /// <summary>
        /// Index of the variable in the program.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Address of the variable in its memory.
        /// </summary>
        int Address { get; }

        /// <summary>
        /// The value in the simulation.
        /// </summary>
        object ValueSimulator { get; }

        /// <summary>
        /// Sets the value in the simulation and tells those who watch the variable.
        /// </summary>
        void SetSimulationValue(object value);
    }
}
