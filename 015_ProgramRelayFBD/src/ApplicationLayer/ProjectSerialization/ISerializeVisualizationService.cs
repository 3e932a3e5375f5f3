/*
 * Contract for producing a JSON serialization as a sequence of bytes.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public interface ISerializeVisualizationService
{
    IEnumerable<byte> SerializeToJson();
}
