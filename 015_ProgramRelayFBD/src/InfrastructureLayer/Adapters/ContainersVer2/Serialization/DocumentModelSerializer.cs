/*
 * Turns a Guid-keyed dictionary of document store models into indented JSON and back, using one
 * shared options object whose converters handle the polymorphic store types. Serializing writes
 * the dictionary as given. Deserializing parses the text, then runs every injected processor over
 * the whole dictionary. Only after that does each visitor visit each model, so visitors see the
 * already processed result.
 */
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.AdjustProcessors;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;

public class DocumentModelSerializer : IDocumentModelSerializer
{
	private readonly IDocumentStoreModelProcessor[] _processors;
	private readonly IDocumentStoreModelVisitor[] _visitors;
    
	private readonly JsonSerializerOptions _settings = new()
	{
		WriteIndented = true,
		Encoder = JavaScriptEncoder.Create(new TextEncoderSettings(UnicodeRanges.All)),
		Converters =
		{
			new DocumentConverter(new AesCoder()),
			new ElementConverter(),
			new PrimitiveConverter(),
			new VariableInfoConverter(),
			new ObjectToInferredTypesConverter(),
			new ConnectorConverter(),
			new DeviceInterfaceConverter(),
			new Adapters.Serialization.JsonConverters.ImageConverter(),
			new ProjectSettingConverter(),
			new DeviceDifferencesConverter(),
			new ExternalVariableReferenceConverter(),
			new MacroPropertyConverter(),
			new MacroInputConverter(),
			new MacroOutputConverter()
		}
	};

	public DocumentModelSerializer(IEnumerable<IDocumentStoreModelVisitor> visitors, IEnumerable<IDocumentStoreModelProcessor> processors)
	{
		// Both sequences are copied into arrays once, so the injected enumerables are read only at
		// construction and their order stays fixed.
		_processors = processors.ToArray();
		_visitors = visitors.ToArray();
	}

	public string Serialize(IReadOnlyDictionary<Guid, BaseDocumentStoreModel> models)
	{
		return JsonSerializer.Serialize(models, _settings);
	}

	public Task SerializeToStream(IReadOnlyDictionary<Guid, BaseDocumentStoreModel> models, Stream stream)
	{
		return JsonSerializer.SerializeAsync(stream, models, _settings);
	}

	public Dictionary<Guid, BaseDocumentStoreModel> Deserialize(string serializedData)
	{
		var models = JsonSerializer.Deserialize<Dictionary<Guid, BaseDocumentStoreModel>>(serializedData, _settings);
		// Processors run on the whole dictionary before any visitor runs, so visitors always work
		// on processed models.
		ApplyProcessors(models);
		ApplyVisitors(models);
		return models;
	}

	private void ApplyProcessors(Dictionary<Guid, BaseDocumentStoreModel> models)
	{
		foreach (var processor in _processors)
			processor.Process(models);
	}

	private void ApplyVisitors(Dictionary<Guid, BaseDocumentStoreModel> models)
	{
		// The outer loop is over models, so every visitor handles one model before the next model
		// is visited.
		foreach (var model in models.Values)
		foreach (var visitor in _visitors)
			visitor.Visit(model);
	}
}
