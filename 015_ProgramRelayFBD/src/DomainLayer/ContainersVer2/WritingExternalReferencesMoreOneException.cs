/*
 * Exception whose message is the WritingExternalReferencesMoreOne resource string, with the
 * protected constructor used when it is deserialized.
 */
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

[Serializable]
public class WritingExternalReferencesMoreOneException : Exception
{
    public WritingExternalReferencesMoreOneException()
        : base(Properties.Resources.WritingExternalReferencesMoreOne)
    {
    }

    protected WritingExternalReferencesMoreOneException(
        SerializationInfo serializationInfo,
        StreamingContext streamingContext) 
        : base(serializationInfo, streamingContext)
    {
    }
}
