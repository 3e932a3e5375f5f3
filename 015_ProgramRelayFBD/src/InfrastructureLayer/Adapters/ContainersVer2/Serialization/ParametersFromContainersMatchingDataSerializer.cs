/*
 * Keeps a JSON string given at construction and, on each Get, parses it with default
 * System.Text.Json options into a transitions document, returning its list of container change
 * groups.
 */
using System.Text.Json;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;

public class ParametersFromContainersMatchingDataSerializer : IParametersFromContainersMatchingDataSerializer
{
	private readonly string _serializedData;

	public ParametersFromContainersMatchingDataSerializer(string serializedData)
	{
		_serializedData = serializedData;
	}

	/// <summary>
	/// The string is parsed again on every call, and default options are case-sensitive, so the
	/// JSON property names must match the store model exactly.
	/// </summary>
	public IEnumerable<ParametersFromContainersMatchingStoreModel> Get() =>
		JsonSerializer.Deserialize<ParameterTransitionsDataStoreModel>(_serializedData, (JsonSerializerOptions?)null)!.ContainersChanges;
}
