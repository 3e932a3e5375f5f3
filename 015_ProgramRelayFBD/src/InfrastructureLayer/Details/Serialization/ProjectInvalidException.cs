using System;

namespace ProgramRelayFBD.InfrastructureLayer.Details.Serialization
{
    /// <summary>
    /// A saved project file that cannot be read back.
    /// </summary>
    [Serializable]
    public class ProjectInvalidException : Exception
    {
        public ProjectInvalidException(string message)
            : base(message)
        { }
    }
}
