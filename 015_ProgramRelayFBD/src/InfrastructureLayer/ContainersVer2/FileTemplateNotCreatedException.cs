using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    /// <inheritdoc />
    [Serializable]
    public class FileTemplateNotCreatedException : Exception
    {
        /// <inheritdoc />
        public FileTemplateNotCreatedException()
        {
        }

        /// <inheritdoc />
        protected FileTemplateNotCreatedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
