/*
 * Exception with no message of its own, plus the protected constructor used during serialization.
 */
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

[Serializable]
public class FileTemplateNotCreatedException : Exception
{
    public FileTemplateNotCreatedException()
    {
    }

    protected FileTemplateNotCreatedException(SerializationInfo info, StreamingContext context) 
        : base(info, context)
    {
    }
}
