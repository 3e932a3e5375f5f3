namespace ProgramRelayFBD
{
    using System.Collections.Generic;

    /// <summary>
    /// Supplies the parameter list and checks it before the configuration is used.
    /// </summary>
    public interface IConfigurationParameters
    {
        IEnumerable<Parameter> GetConfigurationParameters();
        void ValidateParameters();
    }
}
