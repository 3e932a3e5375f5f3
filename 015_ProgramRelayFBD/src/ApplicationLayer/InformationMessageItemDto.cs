/*
 * Mirrors the fields of InformationMessageItem for System.Text.Json; a missing property makes
 * deserialization throw, though an explicit null is accepted for the strings.
 */
using System.Text.Json.Serialization;

namespace ProgramRelayFBD.ApplicationLayer;

public class InformationMessageItemDto
{
    [JsonRequired]
    public Guid Uid { get; init; }

    [JsonRequired]
    public int Order { get; init; }

    [JsonRequired]
    public string? Message { get; init; }

    [JsonRequired]
    public string? NameLink { get; init; }

    [JsonRequired]
    public string? Link { get; init; }

    [JsonRequired]
    public int MessageTime { get; init; }
}
