/*
 * Restores element store models from JSON by reading the integer Discriminator property and
 * choosing the matching concrete element type, and writes any element back by its runtime type.
 * Read buffers the whole object in a JsonDocument and maps the discriminator through one switch.
 * It then deserializes the object's raw text again as the chosen type, using the same options. A
 * missing Discriminator throws, but a value that no case names falls back to
 * NotDefinedElementStoreModel. So an element kind added to the enum but not to this switch loads
 * as that type without any error.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

public sealed class ElementConverter : JsonConverter<BaseElementStoreModel>
{
    /// <summary>
    /// The converter holds no state, so one instance can serve any number of reads and writes.
    /// </summary>
    internal ElementConverter()
    {
    }

    /// <summary>
    /// The result's type is fixed by the discriminator alone; other properties only fill in the
    /// chosen type.
    /// </summary>
    public override BaseElementStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // The reader must be on the object's opening brace; a null or array value is rejected
        // here.
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        using JsonDocument jsonDoc = JsonDocument.ParseValue(ref reader);
        // The property name is matched case-sensitively, and its absence is an error even though
        // unknown values are tolerated below.
        if (!jsonDoc.RootElement.TryGetProperty("Discriminator", out var discriminatorElement))
        {
            throw new JsonException();
        }

        Type type;

        // GetInt32 throws if the value is not an int-sized number; any int casts to the enum, so
        // the switch decides what is known.
        switch ((ElementDiscriminator) discriminatorElement.GetInt32())
        {
            // Enum member names do not always match type names: ElementVariable maps to the
            // reading type and ElementVarStore to the writing type.
            case ElementDiscriminator.ElementVariable:
                type = typeof(VariableReadingElementStoreModel);
                break;
            case ElementDiscriminator.InputDynamic:
                type = typeof(InputDynamicStoreModel);
                break;
            case ElementDiscriminator.OutputDynamic:
                type = typeof(OutputDynamicStoreModel);
                break;
            case ElementDiscriminator.ElementAnalogInput:
                type = typeof(ElementInputAnalogStoreModel);
                break;
            case ElementDiscriminator.ElementAnalogOutput:
                type = typeof(ElementOutputAnalogStoreModel);
                break;
            case ElementDiscriminator.ElementInput:
                type = typeof(ElementInputStoreModel);
                break;
            case ElementDiscriminator.ElementOutput:
                type = typeof(ElementOutputStoreModel);
                break;
            case ElementDiscriminator.ElementVarStore:
                type = typeof(VariableWritingElementStoreModel);
                break;
            case ElementDiscriminator.ElementBlink:
                type = typeof(ElementBlinkStoreModel);
                break;
            case ElementDiscriminator.ElementTof:
                type = typeof(ElementTofStoreModel);
                break;
            case ElementDiscriminator.ElementTp:
                type = typeof(ElementTpStoreModel);
                break;
            // Worked case: an object whose Discriminator equals ElementTon's value selects
            // ElementTonStoreModel, and that type is then filled from the full object text,
            // Discriminator included.
            case ElementDiscriminator.ElementTon:
                type = typeof(ElementTonStoreModel);
                break;
            case ElementDiscriminator.ElementRtrig:
                type = typeof(ElementRtrigStoreModel);
                break;
            case ElementDiscriminator.ElementFtrig:
                type = typeof(ElementFtrigStoreModel);
                break;
            case ElementDiscriminator.ElementRs:
                type = typeof(ElementRsStoreModel);
                break;
            case ElementDiscriminator.ElementSr:
                type = typeof(ElementSrStoreModel);
                break;
            case ElementDiscriminator.ElementDtrig:
                type = typeof(ElementDtrigStoreModel);
                break;
            case ElementDiscriminator.ElementLogic:
                type = typeof(ElementLogicStoreModel);
                break;
            case ElementDiscriminator.ElementAriphmetic:
                type = typeof(ElementAriphmeticStoreModel);
                break;
            case ElementDiscriminator.ElementBitFunction:
                type = typeof(ElementBitFunctionStoreModel);
                break;
            // Here the type name adds "Function", so a search by the enum name alone will not find
            // it.
            case ElementDiscriminator.ElementCompare:
                type = typeof(ElementCompareFunctionStoreModel);
                break;
            case ElementDiscriminator.ElementFSel:
                type = typeof(ElementFSelStoreModel);
                break;
            case ElementDiscriminator.ElementShift:
                type = typeof(ElementShiftStoreModel);
                break;
            case ElementDiscriminator.ElementConvertation:
                type = typeof(ElementConvertationStoreModel);
                break;
            case ElementDiscriminator.ElementCounterCt:
                type = typeof(ElementCounterCtStoreModel);
                break;
            case ElementDiscriminator.ElementCounterCtu:
                type = typeof(ElementCounterCtuStoreModel);
                break;
            case ElementDiscriminator.ElementClock:
                type = typeof(ElementClockStoreModel);
                break;
            case ElementDiscriminator.ElementClockWeek:
                type = typeof(ElementClockWeekStoreModel);
                break;
            case ElementDiscriminator.ElementConstant:
                type = typeof(ElementConstantStoreModel);
                break;
            case ElementDiscriminator.PidElement:
                type = typeof(PidElementStoreModel);
                break;
            case ElementDiscriminator.PidRegElement:
                type = typeof(PidRegElementStoreModel);
                break;
            case ElementDiscriminator.ElementLoadFb:
                type = typeof(ElementLoadFbStoreModel);
                break;
            // Network reading and writing elements map to NetworkVariable types, not to types
            // named after these members.
            case ElementDiscriminator.ElementNetReading:
                type = typeof(NetworkVariableReadingElementStoreModel);
                break;
            case ElementDiscriminator.ElementNetWriting:
                type = typeof(NetworkVariableWritingElementStoreModel);
                break;
            case ElementDiscriminator.ModuleInputElement:
                type = typeof(ModuleInputElementStoreModel);
                break;
            case ElementDiscriminator.ModuleOutputElement:
                type = typeof(ModuleOutputElementStoreModel);
                break;
            case ElementDiscriminator.ElementMacro:
                type = typeof(ElementMacroStoreModel);
                break;
            case ElementDiscriminator.MacroInput:
                type = typeof(MacroInputStoreModel);
                break;
            case ElementDiscriminator.MacroOutput:
                type = typeof(MacroOutputStoreModel);
                break;
            case ElementDiscriminator.StFunctionElement:
                type = typeof(StFunctionElementStoreModel);
                break;
            case ElementDiscriminator.StFunctionBlockElement:
                type = typeof(StFunctionBlockElementStoreModel);
                break;
            // Any int not listed above, including values the enum does not define, loads as
            // NotDefinedElementStoreModel instead of failing the whole document.
            default:
                type = typeof(NotDefinedElementStoreModel);
                break;
        }

        // Deserializing as the concrete type rather than the base type keeps the default
        // CanConvert from choosing this converter again.
        return (BaseElementStoreModel) JsonSerializer.Deserialize(jsonDoc.RootElement.GetRawText(), type, options);
    }

    public override void Write(Utf8JsonWriter writer, BaseElementStoreModel value, JsonSerializerOptions options)
    {
        // The cast to object makes the serializer write the runtime type's properties and skip
        // this converter, so no recursion occurs.
        JsonSerializer.Serialize(writer, (object)value, options);
    }
}
