/*
 * Stores a variable's id, owner id, comment and default value, and turns a JSON array default
 * value back into an array of strings on load.
 */
using System.Text.Json;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public class VariableStoreModel
{
	public Guid UniqueId { get; init; }
	public Guid OwnerUniqueId { get; init; }
	public string Comment { get; init; }
	/// <summary>
	/// Typed as object, so after System.Text.Json deserialization it may hold a JsonElement rather
	/// than the original type.
	/// </summary>
	public object DefaultValue { get; init; }

	internal static VariableStoreModel From(VariableSnapshot snapshot) =>
		new() {
			      UniqueId = snapshot.UniqueId, DefaultValue = snapshot.DefaultValue, Comment = snapshot.Comment,
			      OwnerUniqueId = snapshot.OwnerUniqueId
		      };

	public VariableSnapshot CreateVariableSnapshot()
	{
		// Turns one array item into a string. Numbers are read as double and formatted with the
		// current culture, so 5 becomes "5". true and false become "True" and "False". Strings
		// stay as they are, JSON null stays null, and objects or nested arrays throw
		// NotSupportedException.
		string GetElementValue(JsonElement element) => element.ValueKind switch {
			                                               JsonValueKind.Number => (object)element.GetDouble(),
			                                               JsonValueKind.String => element.GetString(),
			                                               JsonValueKind.True => true,
			                                               JsonValueKind.False => false,
			                                               JsonValueKind.Null => null,
			                                               _ => throw new NotSupportedException()
		                                               } is var value ? value?.ToString() : null;

		// Only a JsonElement of kind Array is converted, giving a string array. Any other value,
		// including a scalar JsonElement, is passed through unchanged.
		return new(
			UniqueId, OwnerUniqueId, Comment, DefaultValue is JsonElement jsonElement &&
			                                  jsonElement.ValueKind == JsonValueKind.Array
				                                  ? jsonElement.EnumerateArray().Select(GetElementValue).ToArray()
				                                  : DefaultValue);
	}
}
