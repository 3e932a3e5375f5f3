/*
 * Exception with the standard constructors, including the serialization constructor that the
 * Serializable attribute uses when an instance is deserialized.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

[Serializable]
public class ProjectJsonConverterException : Exception
{
    public ProjectJsonConverterException() { }
    public ProjectJsonConverterException(string message) : base(message) { }
    public ProjectJsonConverterException(string message, Exception inner) : base(message, inner) { }
    protected ProjectJsonConverterException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
}
